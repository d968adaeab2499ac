// Stand-in for Acr.UserDialogs (not served by NuGet here): dialogs go through Xamarin.Forms'
// own Page.DisplayAlert on the page in view, so the host answers them as a platform does.
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType { Black }

    public class ConfirmConfig
    {
        public string Message { get; set; }
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);
        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<bool> ConfirmAsync(ConfirmConfig config);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new FormsUserDialogs();
    }

    public class FormsUserDialogs : IUserDialogs
    {
        // Loading state, for the host to show; there is no spinner.
        public bool IsLoading { get; private set; }
        public string LoadingTitle { get; private set; }

        static Page CurrentPage()
        {
            Page page = Application.Current?.MainPage;
            while (page != null)
            {
                var modal = page.Navigation.ModalStack.LastOrDefault();
                if (modal != null && modal != page) { page = modal; continue; }
                if (page is NavigationPage nav && nav.CurrentPage != null) { page = nav.CurrentPage; continue; }
                if (page is FlyoutPage flyout && flyout.Detail != null) { page = flyout.Detail; continue; }
                if (page is TabbedPage tabs && tabs.CurrentPage != null) { page = tabs.CurrentPage; continue; }
                break;
            }
            return page;
        }

        static Task<bool> Show(string title, string message, string accept, string cancel)
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                Page page = CurrentPage();
                if (page == null)
                {
                    Console.WriteLine("[dialog, no page] " + title + ": " + message);
                    return false;
                }
                if (accept == null)
                {
                    await page.DisplayAlert(title, message, cancel);
                    return true;
                }
                return await page.DisplayAlert(title, message, accept, cancel);
            });
        }

        public void Alert(string message, string title = null, string okText = null) => _ = AlertAsync(message, title, okText);

        public Task AlertAsync(string message, string title = null, string okText = null) => Show(title, message, null, okText ?? "OK");

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
            => Show(title, message, okText ?? "OK", cancelText ?? "Cancel");

        public Task<bool> ConfirmAsync(ConfirmConfig config) => ConfirmAsync(config.Message);

        /// <summary>
        /// The mask type is ignored in this stub, which only records the loading state; in
        /// Acr.UserDialogs it sets how the loading dialog masks the screen behind it.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            LoadingTitle = title;
            IsLoading = true;
        }

        public void HideLoading()
        {
            IsLoading = false;
            LoadingTitle = null;
        }
    }
}
