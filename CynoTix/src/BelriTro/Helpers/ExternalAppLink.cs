/*
 * Opens other apps through the Xamarin.Essentials Launcher for map directions by platform, mail
 * drafts, web pages, phone calls and files.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelriTro.Helpers
{
    class ExternalAppLink
    {
        /// <summary>
        /// Uses Apple Maps on iOS, Google Maps on Android and Bing Maps on UWP; any other platform
        /// returns without launching. The address is URI-escaped for iOS and Android but added as
        /// is for UWP.
        /// </summary>
        public static async Task OpenDirectionsLink(string address)
        {
            string launcherUrl = string.Empty;

            if (Device.RuntimePlatform == "iOS")
            {
                launcherUrl = "http://maps.apple.com/?daddr=" + Uri.EscapeDataString(address);
            }
            else if (Device.RuntimePlatform == "Android")
            {
                launcherUrl = "http://maps.google.com/?daddr=" + Uri.EscapeDataString(address);
            }
            else if (Device.RuntimePlatform == "UWP")
            {
                launcherUrl = "bingmaps:?rtp=adr." + address;
            }
            else
            {
                return;
            }

            await Launcher.OpenAsync(launcherUrl);
        }

        /// <summary>
        /// Subject and body go through Uri.EscapeDataString so spaces and ampersands can't break
        /// the mailto query. The address is inserted unescaped.
        /// </summary>
        public static async Task OpenEmailLink(string email, string subject = "", string body = "")
        {
            await Launcher.OpenAsync("mailto:" + email + "?subject=" + Uri.EscapeDataString(subject) + "&body=" + Uri.EscapeDataString(body));
        }

        public static async Task OpenBrowserLink(string url)
        {
            await Launcher.OpenAsync(url);
        }

        public static async Task OpenTelephoneLink(string phoneNumber)
        {
            await Xamarin.Essentials.Launcher.OpenAsync("tel:" + phoneNumber);
        }

        public static async Task OpenFileLink(string filePath)
        {
            await Xamarin.Essentials.Launcher.OpenAsync(new OpenFileRequest
            {
                File = new ReadOnlyFile(filePath)
            });
        }
    }
}
