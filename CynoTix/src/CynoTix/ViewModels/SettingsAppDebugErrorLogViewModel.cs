/*
 * Shows the error text from Globals.Logger and offers two actions: sending it to the server and
 * clearing it. Send builds a compact JSON body with "type" set to "error" and "text" holding the
 * log text, and posts it to AppconfigLog/LogError with the logged user's id as subjectsLogId. Both
 * commands show a loading dialog, report the outcome with a three-second toast and hide the dialog
 * in a finally block, so it closes on success and on failure.
 */
using System;
using System.Net.Http;
using System.Windows.Input;
using CynoTix.assets.resources;
using BelriTro.Helpers;
using BelriTro.Services.Cloud;
using BelriTro.ViewModels;
using IxreLio.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    public class SettingsAppDebugErrorLogViewModel : BaseViewModel
    {
        private string _errorLogContent;
        public string ErrorLogContent
        {
            get { return _errorLogContent; }
            set => SetProperty(ref _errorLogContent, value);
        }

        public override void OnAppearing()
        {
            ReadErrorLog();
        }

        public void ReadErrorLog()
        {
            ErrorLogContent = Globals.Logger.GetErrorText();
        }

        public ICommand SendLogCommand
        {
            get
            {
                return new Command(async () =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                    try
                    {
                        var auth_user = await Subjectslog.FindLoggedUser();
                        // With no logged user, auth_user?.Id yields null and the subjectsLogId
                        // value is empty instead of throwing.
                        string endpoint = "AppconfigLog/LogError?subjectsLogId=" + auth_user?.Id;
                        var body = new JObject{
                            { "type", "error" },
                            { "text", Globals.Logger.GetErrorText() }
                        };

                        // The text is read again from the logger, not taken from ErrorLogContent,
                        // so it is the content at the moment of sending.
                        await CloudController.CloudRequest<ApiResult>(endpoint,
                            HttpMethod.Post, body.ToString(Formatting.None), null);

                        await Application.Current.MainPage.DisplayToastAsync("Invio completato con successo", 3000);
                    }
                    catch (Exception e)
                    {
                        await Application.Current.MainPage.DisplayToastAsync("Errore invio log", 3000);
                    }
                    finally
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    }
                });

            }
        }

        public ICommand ClearLogCommand
        {
            get
            {
                return new Command(async () =>
                {
                    Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                    try
                    {
                        Globals.Logger.CleanErrorLog();
                        // Re-reading after CleanErrorLog makes the view show what GetErrorText
                        // returns now instead of the old text.
                        ReadErrorLog();
                        await Application.Current.MainPage.DisplayToastAsync("Cancellazione log completata con successo", 3000);
                    }
                    catch (Exception e)
                    {
                        await Application.Current.MainPage.DisplayToastAsync("Errore cancellazione log", 3000);
                    }
                    finally
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    }
                });

            }
        }
    }
}
