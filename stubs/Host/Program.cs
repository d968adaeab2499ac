// Stand-in for the Android head (the phone): starts CynoTix.App on a Forms platform of its own and
// shows the pages as text. Commands, one a line on stdin (typed or piped): show, tap N [HH:mm],
// hold N [HH:mm], type N TEXT, pick N INDEX, toggle N, date N yyyy-MM-dd, time N HH:mm,
// range N FROM TO, draw N X,Y X,Y..., back, wait SECONDS, quit (see Commands.cs).
// A dialog takes the next line as its answer. The app's data live in $CYNOTIX_DATA.
using System;

namespace CynoTix.Host
{
    public static class Program
    {
        public static void Main()
        {
            HostPlatform.Init();
            var host = new PhoneHost();
            host.PageAppeared += page => Console.WriteLine("[shows " + page.GetType().Name + "]");
            host.Start();
            Console.Write(host.Render());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (Console.IsInputRedirected)
                    Console.WriteLine("> " + line);
                string message = host.Execute(line);
                if (message.Length > 0)
                    Console.WriteLine(message);
                if (host.Quit)
                    return;
                Console.Write(host.Render());
            }
            host.EndInput();
            Console.Write(host.Render());
        }
    }
}
