// Stand-in for Xamarin.CommunityToolkit TouchEffect (no touch screen here): the attached command
// properties are kept on the view, and a set Command/CommandParameter is mirrored into a
// TapGestureRecognizer of the view so a tap (the host's "tap N") runs it. The long-press command
// stays readable with view.GetValue(TouchEffect.LongPressCommandProperty); the host's "hold N" runs it.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null, propertyChanged: SyncTap);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.CreateAttached("CommandParameter", typeof(object), typeof(TouchEffect), null, propertyChanged: SyncTap);

        public static readonly BindableProperty LongPressCommandProperty =
            BindableProperty.CreateAttached("LongPressCommand", typeof(ICommand), typeof(TouchEffect), null);

        public static readonly BindableProperty LongPressCommandParameterProperty =
            BindableProperty.CreateAttached("LongPressCommandParameter", typeof(object), typeof(TouchEffect), null);

        public static readonly BindableProperty NativeAnimationProperty =
            BindableProperty.CreateAttached("NativeAnimation", typeof(bool), typeof(TouchEffect), false);

        // The recognizer this effect added to a view.
        static readonly BindableProperty TapProperty =
            BindableProperty.CreateAttached("TouchTap", typeof(TapGestureRecognizer), typeof(TouchEffect), null);

        static void SyncTap(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view))
                return;
            var tap = (TapGestureRecognizer)view.GetValue(TapProperty);
            if (tap == null)
            {
                tap = new TapGestureRecognizer();
                view.SetValue(TapProperty, tap);
                view.GestureRecognizers.Add(tap);
            }
            tap.Command = (ICommand)view.GetValue(CommandProperty);
            tap.CommandParameter = view.GetValue(CommandParameterProperty);
        }
    }
}
