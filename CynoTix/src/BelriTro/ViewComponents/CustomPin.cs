/*
 * Map pin with an added Name string and Url string.
 */
using Xamarin.Forms.Maps;

namespace BelriTro.ViewComponents
{
    public class CustomPin : Pin
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
