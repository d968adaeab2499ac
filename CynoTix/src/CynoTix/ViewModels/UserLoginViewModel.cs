/*
 * Drives the login screen. It keeps the trimmed email and password, logs in against the server and
 * stores the logged-in subject locally. It then syncs measures while it may show a disclaimer.
 * Control runs from LoginCommand through TryLogin, ShowDisclaimer and DownloadSubjectsLogData.
 * Both the disclaimer and the download end in LoginEnd, which signals the view only once neither
 * is still pending. The view learns of outcomes through property-change notifications whose names
 * are not properties, such as LoginSuccess and RegisterCommand, and password recovery and
 * activation resend share the email field and the ResetPassword flag.
 */
using BelriTro.ViewModels;
using IxreLio.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    class UserLoginViewModel : BaseViewModel
    {
        private string _emailValue;
        private string _passwordValue;
        private string _imageLogo;
        private bool _resetPassword;
        /// <summary>
        /// True from just before the disclaimer is shown until the measure sync ends; LoginEnd does
        /// nothing while it is set.
        /// </summary>
        private bool _measuresDownloading;
        private bool _disclaimerVisibile;
        /// <summary>
        /// Counts in steps of one up to 100 rather than as a fraction; the timer raises it and
        /// DownloadSubjectsLogData forces it to 100 at the end.
        /// </summary>
        private double _measuresDownloadingProgress;
        /// <summary>
        /// Records which flow opened the disclaimer, "login" or "register", so that HideDisclaimer
        /// knows where to continue.
        /// </summary>
        private string _disclaimerNextStep;
        /// <summary>
        /// Tick counter for the progress timer, reset to zero at the start of each download.
        /// </summary>
        private int _waitingForMeasuresRemote;
        public string EmailValue
        {
            get => _emailValue;
            // Null becomes an empty string and surrounding spaces are removed, so the empty check
            // in TryLogin also catches a field that holds only spaces.
            set => SetProperty(ref _emailValue, value == null ? "" : value.Trim(), "EmailValue");
        }
        public string PasswordValue
        {
            get => _passwordValue;
            // Trimmed the same way as the email, so leading or trailing spaces in a password are
            // dropped before it is sent.
            set => SetProperty(ref _passwordValue, value == null ? "" : value.Trim(), "PasswordValue");
        }
        public string ImageLogo
        {
            get => _imageLogo;
            set => SetProperty(ref _imageLogo, value, "ImageLogo");
        }
        /// <summary>
        /// Set by LostPasswordCommand and cleared by UndoResetPasswordCommand, and also cleared
        /// after a successful recovery or activation resend.
        /// </summary>
        public bool ResetPassword
        {
            get => _resetPassword;
            set
            {
                SetProperty(ref _resetPassword, value);
            }
        }
        public bool MeasuresDownloading
        {
            get => _measuresDownloading;
            set
            {
                SetProperty(ref _measuresDownloading, value);
            }
        }
        public bool DisclaimerVisibile
        {
            get => _disclaimerVisibile;
            set
            {
                SetProperty(ref _disclaimerVisibile, value);
            }
        }
        public double MeasuresDownloadingProgress
        {
            get => _measuresDownloadingProgress;
            set => SetProperty(ref _measuresDownloadingProgress, value);
        }

        public UserLoginViewModel()
        {
            // Not awaited, so Title and ImageLogo fill in later through property changes after the
            // constructor has returned.
            InitData();
        }

        //Inizializzazione ViewModel
        async Task InitData()
        {
            //Caricamento titolo finestra
            string appname = await Globals.AppConfig.GetValue<string>("appname");
            if (appname != null)
            {
                Title = appname;
            }
            //Caricamento logo login
            string applogo = await Globals.AppConfig.GetValue<string>("applogo");
            if (applogo != null)
            {
                // The config value is appended to a resource-name prefix, so a value of logo.png
                // gives CynoTix.assets.images.logo.png.
                ImageLogo = "CynoTix.assets.images." + applogo;
            }
        }

        void StartTimerDownloadMeasures()
        {
            // Runs every half second, and returning false stops it. Each tick adds one, so the bar
            // reaches 100 after 100 ticks (about 50 seconds) unless the download ends first and
            // clears MeasuresDownloading.
            Device.StartTimer(TimeSpan.FromSeconds(0.5), () =>
                {
                    MeasuresDownloadingProgress = ++_waitingForMeasuresRemote;
                    return MeasuresDownloading && _waitingForMeasuresRemote < 100;
                });
        }
        async Task DownloadSubjectsLogData()
        {
            try
            {
                MeasuresDownloading = true;
                // The counter is reset before the timer starts so that a second login attempt
                // starts the bar again from zero.
                _waitingForMeasuresRemote = 0;
                StartTimerDownloadMeasures();
                // The local database is synced before Ble is initialised from remote; a failure in
                // either one skips the rest and goes to the alert.
                await Globals.Db.SyncRemote();
                await Globals.Ble.InitRemote();
            }
            catch(Exception e)
            {
                // A failed download does not abort the login: after the alert, the code below
                // still finishes the bar and calls LoginEnd.
                await UserDialogs.Instance.AlertAsync(
                    assets.resources.Languages.error_while_downloading_measurements);
                Globals.ManageException(e);
            }
            MeasuresDownloadingProgress = 100;
            MeasuresDownloading = false;
            // MeasuresDownloading is cleared first so that LoginEnd can fire here if the
            // disclaimer is already closed.
            LoginEnd();
        }
        //Login
        async void TryLogin()
        {
            // Every failure is turned into an exception whose message picks the alert in the catch
            // block: EmptyField for blank input, the server's ErrorType name for a rejected login,
            // or a localized text for the other steps.
            try
            {
                UserDialogs.Instance.ShowLoading();
                if (string.IsNullOrEmpty(_emailValue) || string.IsNullOrEmpty(_passwordValue))
                {
                    throw new Exception("EmptyField");
                }
                SubjectsLogResult loginResult = await Subjectslog.LoginWeb(new LoginModel()
                {
                    Email = _emailValue,
                    Password = _passwordValue
                });
                if (loginResult == null)
                {
                    throw new Exception(assets.resources.Languages.unknown_error);
                }
                if (!loginResult.Success)
                {
                    // The enum name becomes the message, which is how EMAIL_NOTVERIFIED and
                    // NOT_FOUND reach their cases below.
                    throw new Exception(loginResult.ErrorType.ToString());
                }
                // The contract for the returned subject id must download before anything is stored
                // locally; if it fails, no subject is created.
                if (!await Globals.AppConfig.DownloadContract(loginResult.Subjectslog.Id, true))
                {
                    throw new Exception(assets.resources.Languages.contract_download_error);
                }
                // The subject is marked as the logged user before Create stores it, and app info
                // is then updated.
                loginResult.Subjectslog.AppRole = Subjectslog.LOGGED_USER;
                await loginResult.Subjectslog.Create();
                await Appsinfolog.Update();
                // Anonymous subjects skip the privacy download. For everyone else a failed
                // download aborts the login, and the consents downloaded are stored with the user.
                if (!loginResult.Subjectslog.IsAnonymous)
                {
                    if (!await loginResult.Subjectslog.DownloadPrivacy())
                    {
                        throw new Exception(assets.resources.Languages.privacy_download_error);
                    }
                    await loginResult.Subjectslog.Update();
                }
                //Connessione al server SignalR
                if (!await Globals.AppConfig.GetValue<bool>("noSignalR"))
                {
                    // A failure to start SignalR is only logged, and the login carries on without
                    // it.
                    try
                    {
                        Globals.SignalR.Init(loginResult.Subjectslog);
                    }
                    catch (Exception e)
                    {
                        Globals.ManageException(e);
                    }
                }
                UserDialogs.Instance.HideLoading();
                // Set before ShowDisclaimer so that, when no disclaimer is needed and
                // HideDisclaimer calls LoginEnd at once, LoginEnd still waits for the sync instead
                // of signalling success early.
                MeasuresDownloading = true;
                ShowDisclaimer("login");
                await DownloadSubjectsLogData();
                // LoginEnd is called at the end of DownloadSubjectsLogData, which raises
                // LoginSuccess if no disclaimer is showing.
            }
            catch (Exception e)
            {
                UserDialogs.Instance.HideLoading();
                // Messages are matched exactly; any other text, including the localized errors
                // thrown above, falls to the default alert with the message appended.
                switch (e.Message)
                {
                    case "EmptyField":
                        await UserDialogs.Instance.AlertAsync(assets.resources.Languages.email_and_password_fields_cannot_be_blank, assets.resources.Languages.attention, "OK");
                        break;
                    case "EMAIL_NOTVERIFIED":
                        await UserDialogs.Instance.AlertAsync(
                            assets.resources.Languages.email_address_not_verified_click_on_the_link_we_emailed_you_to_activate_your_registration,
                            assets.resources.Languages.attention,
                            "OK");
                        break;
                    case "NOT_FOUND":
                        await UserDialogs.Instance.AlertAsync(
                            assets.resources.Languages.incorrect_email_or_password,
                            assets.resources.Languages.attention,
                            "OK");
                        break;
                    // Matches the default message .NET gives a cancelled operation, so a cancelled
                    // request gets its own alert.
                    case "The operation was canceled.":
                        await UserDialogs.Instance.AlertAsync(
                            assets.resources.Languages.operation_cancelled_error,
                            assets.resources.Languages.attention,
                            "OK");
                        break;                        
                    default:
                        await UserDialogs.Instance.AlertAsync(
                            assets.resources.Languages.error_in_the_login_phase + e.Message,
                            assets.resources.Languages.error,"OK");
                        break;
                }
            }
        }
        //Fine login
        void LoginEnd()
        {
            // Both gates must be clear: the disclaimer closed and the sync finished. Whichever of
            // HideDisclaimer and DownloadSubjectsLogData finishes last raises LoginSuccess; the
            // earlier call does nothing.
            if (!DisclaimerVisibile && !MeasuresDownloading)
            {
                UserDialogs.Instance.ShowLoading();
                OnPropertyChanged("LoginSuccess");
            }
        }
        //Recupero password
        async Task PasswordRecoveryAction()
        {
            // Uses the same email field as login; a blank field stops here with an alert and no
            // server call.
            if (string.IsNullOrEmpty(EmailValue))
            {
                await UserDialogs.Instance.AlertAsync(
                    assets.resources.Languages.you_must_enter_the_email_address_used_during_registration,
                    assets.resources.Languages.attention);
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading();
                // False means the server did not send the mail; only true clears ResetPassword.
                bool usceseeso = await Subjectslog.PasswordRecovery(EmailValue);
                UserDialogs.Instance.HideLoading();
                string awesome;
                string messaggio;
                if (usceseeso)
                {
                    //Avviso utente che la mail è stata inviata
                    awesome = assets.resources.Languages.result;
                    messaggio = assets.resources.Languages.password_reset_sendemail_ok;
                    ResetPassword = false;
                }
                else
                {
                    awesome = assets.resources.Languages.attention;
                    messaggio = assets.resources.Languages.password_reset_sendemail_error;
                }
                await UserDialogs.Instance.AlertAsync(
                    messaggio,
                    awesome);
            }
            catch (Exception e)
            {
                // Any exception is logged and shown as a generic reset error, and ResetPassword
                // keeps its value.
                Globals.ManageException(e);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(
                    assets.resources.Languages.an_error_occurred_while_resetting_the_password,
                    assets.resources.Languages.attention);
            }
        }

        //Reinvio email di attivazione
        async Task ResendActivationAction()
        {
            // Same blank-email guard as password recovery, checked before any server call.
            if (string.IsNullOrEmpty(EmailValue))
            {
                await UserDialogs.Instance.AlertAsync(
                    assets.resources.Languages.you_must_enter_the_email_address_used_during_registration,
                    assets.resources.Languages.attention);
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading();
                IxreLio.Models.ApiResult risposta = await Subjectslog.ResendActivation(EmailValue);
                string awesome = "";
                string messaggio = "";
                UserDialogs.Instance.HideLoading();
                if (risposta.Success)
                {
                    //Avviso utente che la mail è stata inviata
                    awesome = assets.resources.Languages.result;
                    messaggio = assets.resources.Languages.activation_sendemail_ok;
                    // Success also clears ResetPassword, the same flag the recovery flow uses.
                    ResetPassword = false;
                }
                else
                {
                    awesome = assets.resources.Languages.attention;
                    // On failure the server's message is appended after a colon so the user sees
                    // the reason.
                    messaggio = assets.resources.Languages.activation_sendemail_error + ": " + risposta.Message;
                }
                await UserDialogs.Instance.AlertAsync(
                    messaggio,
                    awesome);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(
                    assets.resources.Languages.an_error_occurred_while_sending_the_activation_email,
                    assets.resources.Languages.attention);
            }
        }
        //Disclaimer
        void ShowDisclaimer(string nextAction)
        {
            _disclaimerNextStep = nextAction;
            // The disclaimer is shown only when the app config lists a device service; otherwise
            // the flow continues at once, as if the disclaimer had been dismissed.
            if (Globals.AppConfig.Services.ContainsKey("device"))
            {
                DisclaimerVisibile = true;
            }
            else
            {
                HideDisclaimer();
            }
        }
        void HideDisclaimer()
        {
            DisclaimerVisibile = false;
            // For registration the view is told through a RegisterCommand change notification; for
            // login the flow goes to LoginEnd, which still waits on the sync.
            if (_disclaimerNextStep.Equals("register"))
            {
                OnPropertyChanged("RegisterCommand");
            }
            else
            {
                LoginEnd();
            }
        }
        //Comandi
        public ICommand LoginCommand => new Command(item =>
            {
                TryLogin();
            });
        public ICommand RegisterCommand => new Command(item =>
            {
                // Registration also passes through the disclaimer, and the register step runs only
                // after HideDisclaimer.
                ShowDisclaimer("register");
            });
        public ICommand LostPasswordCommand => new Command(item =>
            {
                ResetPassword = true;
            });
        public ICommand UndoResetPasswordCommand => new Command(item =>
            {
                ResetPassword = false;
            });
        public ICommand PasswordRecoveryCommand => new Command((item) =>
        {
            PasswordRecoveryAction();
        });
        public ICommand ResendActivationCommand => new Command((item) =>
        {
            ResendActivationAction();
        });
        public ICommand DisclaimerOkCommand => new Command((item) =>
            {
                // The disclaimer's OK button resumes whichever flow ShowDisclaimer recorded.
                HideDisclaimer();
            });
    }
}
