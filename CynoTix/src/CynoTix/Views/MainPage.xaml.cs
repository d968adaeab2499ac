/*
 * Home screen that builds its service tiles, bottom action bar and video-call buttons from the
 * global app configuration, and sends taps to in-app pages, browser links or outgoing video calls.
 * On each appearance it notifies the view model and consumes any pending global redirect once,
 * resetting it before acting. OnPropertyChanged rebuilds the tiles, action bar and call buttons
 * when "Services" changes, refreshes the battery icon on "BatteryLevel", and opens device settings
 * on "NavigateSettingsDevice". The call buttons fan out from a central button, and
 * _callButtonsVisibles records whether that fan is open so each call handler can close it
 * afterwards.
 */
using BelriTro.Helpers;
using CynoTix.assets.resources;
using CynoTix.Services.AppConfig;
using CynoTix.Services.Device;
using CynoTix.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BelriTro.Services;
using Acr.UserDialogs;
using IxreLio.Models;
using Xamarin.Forms;
using System.ComponentModel;
using BelriTro.Services.Messaging;

namespace CynoTix.Views
{
    [DesignTimeVisible(true)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// True only after the open animation in ShowCallButtonOptions has finished, and false
        /// after the close animation has finished. Handlers pass its negation to toggle the fan.
        /// </summary>
        bool _callButtonsVisibles = false;
        public MainPage(string sourcePage)
        {
            // The next line casts BindingContext to MainViewModel, so the markup loaded here must
            // supply a context of that type. A null context makes the property assignment throw.
            InitializeComponent();

            ((MainViewModel)BindingContext).SourcePage = sourcePage;
        }


        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (BindingContext != null)
            {
                ((MainViewModel)BindingContext).OnAppearing();
            }

            //Redirigir a página inicial?
            string externalDest = "none";
            // VideoCall maps to "notificationOpenCall" and ScheduledMeasure to "measures". Every
            // other value leaves "none", which Redirect treats as a no-op.
            switch (Globals.AppRedirect)
            {
                case Globals.AppPageRedirect.VideoCall:
                    externalDest = "notificationOpenCall";
                    break;

                case Globals.AppPageRedirect.ScheduledMeasure:
                    externalDest = "measures";
                    break;
            }

            // The redirect is cleared before acting, so returning to this page from the pushed
            // destination does not trigger it again.
            Globals.AppRedirect = Globals.AppPageRedirect.None;
            // Not awaited. Redirect catches and reports its own exceptions, so OnAppearing returns
            // before the navigation finishes.
            Redirect(externalDest);
        }

        protected override void OnDisappearing()
        {
            ((MainViewModel)BindingContext).OnDisappearing();
        }

        #region "Buttons action bar"

        /// <summary>
        /// Builds one action-bar cell: a FontAwesome icon above an upper-cased name in a
        /// StackLayout. It is placed in row 0, column col of GrdActionBar, and a tap on it runs
        /// Navigate for the service.
        /// </summary>
        private void InitActionBarButton(AppsServices service, int col)
        {
            Label btnIco = new Label
            {
                StyleClass = new List<string> { "FontAwesome" },
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Text = service.Icon,
                FontSize = 20,
                HeightRequest = 20,
                WidthRequest = 30,
                Margin = 0,
            };
            // A dynamic resource rather than a fixed colour, so the icon follows later changes to
            // the "PrimaryTextColor" resource.
            btnIco.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");

            Label btnLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                FontSize = 12,
                TextColor = Color.White,
                LineBreakMode = LineBreakMode.NoWrap,
                Margin = 0,
                Text = service.Name1 == null ? "" : service.Name1.ToUpper()
            };

            StackLayout stckButton = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Spacing = 2
            };
            // The lambda calls Navigate without awaiting it. Navigate handles its own exceptions
            // and the loading indicator.
            stckButton.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => Navigate(service))
            });

            stckButton.Children.Add(btnIco);
            stckButton.Children.Add(btnLabel);

            GrdActionBar.Children.Add(stckButton, col, 0);
        }

        /// <summary>
        /// The column counter advances for every configured entry, including entries with no Action
        /// that produce no cell, so those leave gaps. Column 2 is always skipped as the centre
        /// cell. For example, four entries with actions land in columns 0, 1, 3 and 4.
        /// </summary>
        private void InitActionBar()
        {
            GrdActionBar.Children.Clear();
            int col = 0;
            foreach (AppsServices service in Globals.AppConfig.ActionBar.Values)
            {
                if (!string.IsNullOrEmpty(service.Action))
                {
                    InitActionBarButton(service, col);
                }
                col++;
                //Celda central
                if(col == 2)  col++;
            }

            // The bar is shown as soon as any entry was enumerated, even if none of them had an
            // action.
            GrdActionBar.IsVisible = col > 0;
        }
        /// <summary>
        /// Each call button follows its own service flag. The surrounding frame is hidden only when
        /// all three flags are off.
        /// </summary>
        private void InitVideoCallButtons()
        {
            bool isMed = Globals.AppConfig.IsServiceEnabled("call_medic");
            bool isSupport = Globals.AppConfig.IsServiceEnabled("call_support");
            bool isEmergency = Globals.AppConfig.IsServiceEnabled("call_emergency");
            CmdCallDoc.IsVisible = isMed;
            CmdCallCentrale.IsVisible = isSupport;
            CmdCallUser.IsVisible = isEmergency;
            CallButtonFrame.IsVisible = isMed || isSupport || isEmergency;
        }

        #endregion

        #region "Buttons"

        /// <summary>
        /// Rebuilds the main tiles from scratch. Only services whose Action is "view" or "link" get
        /// a tile. Screens up to 320 wide get smaller sizes: icon 40 instead of 50, text 14 instead
        /// of 16, and a 130 instead of 150 square frame.
        /// </summary>
        private void InitButtons()
        {
            double deviceWidth = DeviceInfo.GetDeviceWidth();
            cntMainButtons.Children.Clear();
            foreach (AppsServices service in Globals.AppConfig.Services.Values)
            {
                if (service.Action != "view" && service.Action != "link")
                    continue;

                Label icoMenu = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = service.Icon,
                    FontSize = deviceWidth <= 320 ? 40 : 50,
                };
                // A configured "Color" is used only when the key exists, is not a JSON null and is
                // not empty. Otherwise the colour comes from the per-service resource
                // "ServiceColor_" followed by the service Id.
                if (service.Config.ContainsKey("Color") && service.Config["Color"].Type != Newtonsoft.Json.Linq.JTokenType.Null && !string.IsNullOrEmpty(service.Config.Value<string>("Color")))
                {
                    icoMenu.TextColor = Xamarin.Forms.Color.FromHex(service.Config.Value<string>("Color"));
                }
                else
                {
                    icoMenu.SetDynamicResource(Label.TextColorProperty, "ServiceColor_" + service.Id);
                }
                icoMenu.StyleClass = new List<string> { "FontAwesome" };


                // The localized title is looked up by service Id and falls back to Name1. If both
                // are null the label is empty.
                string menutext = Languages.ResourceManager.GetString("services_title_" + service.Id, Languages.Culture);
                if (menutext == null) menutext = service.Name1;
                Label menuLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    FontSize = deviceWidth <= 320 ? 14 : 16,
                    Text = menutext == null ? "" : menutext.ToUpper()
                };
                menuLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");



                StackLayout cntButton = new StackLayout {
                    Padding = 0,
                    Spacing=10,
                    VerticalOptions = LayoutOptions.Center
                };

                cntButton.Children.Add(icoMenu);
                cntButton.Children.Add(menuLabel);

                // Resources["homeRoundedFrame"] reads this page's own resource dictionary, so that
                // style must be defined there or the indexer throws.
                Frame cntFrame = new Frame
                {
                    Style = (Style)Resources["homeRoundedFrame"],
                    Content = cntButton,
                    Padding = 0,
                    WidthRequest = deviceWidth <= 320 ? 130 : 150,
                    HeightRequest = deviceWidth <= 320 ? 130 : 150,
                };

                cntFrame.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new Command(async () => Navigate(service))
                });

                cntMainButtons.Children.Add(cntFrame);
            }
        }
        #endregion

        #region "Navegación y acciones"

        /// <summary>
        /// Shows the loading indicator first. Every path except a successful page push hides it
        /// again, including the catch block. A null Action throws on Equals and ends in that catch.
        /// </summary>
        private async Task Navigate(AppsServices service)
        {
            try
            {
                Acr.UserDialogs.UserDialogs.Instance.ShowLoading();
                if (service.Action.Equals("view"))
                {
                    //Página de la app mobile
                    Type pageType = Type.GetType("CynoTix.Views." + service.Object);
                    // Only a type in the CynoTix.Views namespace that derives from Page is
                    // pushed. It needs a public parameterless constructor for
                    // Activator.CreateInstance. An unknown name pushes nothing.
                    if (pageType != null && pageType.IsSubclassOf(typeof(Page)))
                    {
                        // Type.GetType with a namespace-qualified but not assembly-qualified name
                        // searches only the calling assembly and the core library. After the push
                        // the indicator is left showing here.
                        await Navigation.PushAsync((Page)Activator.CreateInstance(pageType));
                    }
                    else
                    {
                        Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                    }
                }
                else if (service.Action.Equals("link"))
                {
                    // Object is used as the browser URL for "link" services, and the indicator is
                    // hidden only after the open call completes.
                    await ExternalAppLink.OpenBrowserLink(service.Object);
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
                else
                {

                    Acr.UserDialogs.UserDialogs.Instance.Alert(Languages.no_action_associated_with_the_command, null);
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e, "");
                Acr.UserDialogs.UserDialogs.Instance.HideLoading();
            }
        }

        /// <summary>
        /// "measures" shows the loading indicator, waits 100 ms, then pushes a new MeasuresPage.
        /// "call" and "notificationOpenCall" both start a video call to a User destination with no
        /// explicit target. Any unknown name throws and is passed to Globals.ManageException.
        /// </summary>
        private async Task Redirect(string destination)
        {
            try
            {
                Page destPage = null;
                switch (destination)
                {
                    case "measures":

                        //Mostrar toast de carga
                        Acr.UserDialogs.UserDialogs.Instance.ShowLoading();

                        await Task.Delay(100);
                        destPage = new MeasuresPage(null);
                        break;

                    case "call":
                        await StartVideoCall(VideoCallDestType.User);
                        break;

                    case "notificationOpenCall":
                        await StartVideoCall(VideoCallDestType.User);
                        break;

                    case "none":
                        break;

                    default:
                        throw new Exception("Navigation page " + destination + " not found");

                }
                if (destPage != null)
                {
                    await Navigation.PushAsync(destPage);
                }
            }
            catch(Exception e)
            {
                Globals.ManageException(e);
            }
        }

        #endregion


        /// <summary>
        /// The switch compares the double for exact equality, so only whole levels 0 to 5 get a
        /// battery glyph. Levels 4 and 5 share one glyph. A fractional or out-of-range value such
        /// as 2.5 or 6 gets the default glyph.
        /// </summary>
        private string GetBatteryIcon(double batteryLevel)
        {
            switch (batteryLevel)
            {
                case 5: return "\uF240";
                case 4: return "\uF240";
                case 3: return "\uF241";
                case 2: return "\uF242";
                case 1: return "\uF243";
                case 0: return "\uE0B0";
                default: return "\uF059";
            }
        }
        private void UpdateBatteryLevelIco()
        {
            // The label is updated inside BeginInvokeOnMainThread, so this method can be called
            // from any thread.
            Device.BeginInvokeOnMainThread(() => {

                double? level = ((MainViewModel)BindingContext).BatteryLevel;
                if(!level.HasValue)
                {
                    IcoBattery.IsVisible = false;
                    return;
                }
                IcoBattery.IsVisible = true;
                IcoBattery.Text = GetBatteryIcon(level.Value);
                // Colour rule: below 2 (0, 1 or 1.5) uses "DangerColor", exactly 5 uses
                // "InfoColor", and anything else uses "SecondaryTextColor". A missing level hides
                // the icon.
                if (level.Value < 2)
                {
                    IcoBattery.SetDynamicResource(Label.TextColorProperty, "DangerColor");
                }
                else if (level.Value == 5)
                {
                    IcoBattery.SetDynamicResource(Label.TextColorProperty, "InfoColor");
                }
                else
                {
                    IcoBattery.SetDynamicResource(Label.TextColorProperty, "SecondaryTextColor");
                }
            });
        }

        private async void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A "Services" change rebuilds all three service-driven areas in this order. Each
            // rebuild clears its container first, so repeated notifications do not duplicate
            // controls.
            if (e.PropertyName.Equals("Services"))
            {
                InitButtons();
                InitActionBar();
                InitVideoCallButtons();
            }

            else if (e.PropertyName.Equals("BatteryLevel"))
            {
                UpdateBatteryLevelIco();
            }
            else if (e.PropertyName.Equals("NavigateSettingsDevice"))
            {
                // Pushed on the main thread, and the returned task is not awaited.
                Device.BeginInvokeOnMainThread(() => { Navigation.PushAsync(new SettingsDevicesPage()); });
                
            }
        }

        #region "Buttons action"

        /// <summary>
        /// Resolves the logged user, then asks Globals.SignalR to start the call with that user's
        /// Id as the caller. A null VideoCallInfo shows an alert and no page is pushed. Otherwise a
        /// VideoCallPage opens as an outgoing call.
        /// </summary>
        private async Task StartVideoCall(VideoCallDestType destType, string dest = null)
        {
            Subjectslog subject = await Subjectslog.FindLoggedUser();
            VideoCallInfo info = await Globals.SignalR.StartVideoCall(destType, dest, VideoCallDestType.User, subject.Id);
            if (info == null)
            {
                await UserDialogs.Instance.AlertAsync(Languages.unable_to_start_video_call);
                return;
            }

            await Navigation.PushAsync(new VideoCallPage(SignalREventType.OutgoingVideoCall, info));
        }

        private async void CallDoc(object sender, EventArgs e)
        {
            // Reads the "Doctor" bio parameter of the logged subject. Without it an alert is shown
            // instead of a call, and in both cases the call fan is toggled afterwards.
            string primaryDoctor = ((MainViewModel)BindingContext).LoggedSubjectslog.GetBioParam<string>("Doctor");
            if (primaryDoctor == null)
            {
                await UserDialogs.Instance.AlertAsync(Languages.primary_care_doctor_not_set_set_your_primary_care_doctor_to_make_the_video_call);
            }
            else
            {
                await StartVideoCall(VideoCallDestType.Doctor, primaryDoctor);
            }

            ShowCallButtonOptions(!_callButtonsVisibles);
        }

        private async void CallUser(object sender, EventArgs e)
        {
            // A null value from GetReference shows an alert instead of starting the call.
            string emergencyNumber = ((MainViewModel)BindingContext).LoggedSubjectslog.GetReference(912);

            if (emergencyNumber == null)
            {
                await UserDialogs.Instance.AlertAsync(Languages.emergency_number_not_set_set_the_emergency_number_to_make_the_video_call);
            }
            else
            {
                await StartVideoCall(VideoCallDestType.User, emergencyNumber);
            }
            ShowCallButtonOptions(!_callButtonsVisibles);
        }

        private async void CallCentrale(object sender, EventArgs e)
        {
            // The support call needs no destination value. The fan is toggled only after
            // StartVideoCall returns.
            await StartVideoCall(VideoCallDestType.Support);
            ShowCallButtonOptions(!_callButtonsVisibles);
        }

        private void CmdCall_Clicked(object sender, EventArgs e)
        {
            ShowCallButtonOptions(!_callButtonsVisibles);
        }
        /// <summary>
        /// Opening shows the overlay, sets each button's visibility from its service flag, and then
        /// animates the buttons outward over 200 ms in parallel. Closing animates them back to the
        /// origin and only then hides the overlay and all three buttons.
        /// </summary>
        private async void ShowCallButtonOptions(bool toShow)
        {
            if (toShow)
            {
                CallBtnOverlay.IsVisible = true;
                bool isMed = Globals.AppConfig.IsServiceEnabled("call_medic");
                bool isSupport = Globals.AppConfig.IsServiceEnabled("call_support");
                bool isEmergency = Globals.AppConfig.IsServiceEnabled("call_emergency");
                CmdCallDoc.IsVisible = isMed;
                CmdCallCentrale.IsVisible = isSupport;
                CmdCallUser.IsVisible = isEmergency;

                string hand = await Globals.AppConfig.GetValue<string>("hand");
                // A "hand" value of "sx" mirrors the side buttons. With "sx", Centrale moves to
                // (55, -50) and User to (-55, -50). Otherwise the offsets are swapped, and Doc
                // always rises straight up 90.
                int incx = hand != null && hand.ToString() == "sx" ? 55 : -55;
                await Task.WhenAll(
                    CmdCallCentrale.TranslateTo(incx, -50, 200),
                    CmdCallDoc.TranslateTo(0, -90, 200),
                    CmdCallUser.TranslateTo(-incx, -50, 200)
                    );

                // The flag is set only after the animation, so a tap during the animation still
                // sees the previous state.
                _callButtonsVisibles = true;
            }
            else
            {

                await Task.WhenAll(
                    CmdCallCentrale.TranslateTo(0, 0, 200),
                    CmdCallDoc.TranslateTo(0, 0, 200),
                    CmdCallUser.TranslateTo(0,0, 200)
                    );
                CallBtnOverlay.IsVisible = CmdCallCentrale.IsVisible = CmdCallDoc.IsVisible = CmdCallUser.IsVisible = false;

                _callButtonsVisibles = false;
            }
        }

        #endregion
    }
}
