/*
 * Loads a Subjectslog (the one passed in, or else the logged-in user) and a remote country list,
 * copies the subject's fields into bindable properties, validates them, and writes them back
 * locally and remotely. OnAppearing runs InitData once: InitData sets the context flags, resolves
 * the subject, preselects the birth country, then reads the user data. SaveUserData validates
 * every field, saves the subject and uploads a new profile picture if one was taken. Outside the
 * linked context, a changed telephone then starts an SMS token check, and the popup commands
 * validate, resend or undo that change. Navigation requests reach the view as PropertyChanged
 * notifications named NavigateBack, NavigateBack2 and NavigateBackSaved, and popups are driven by
 * PopupVisible with the two wait flags.
 */
using BelriTro.Helpers;
using CynoTix.assets.resources;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using IxreLio.Models;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using CynoTix.Views;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using BelriTro.ViewModels;
using System.Drawing;
using BelriTro.Services.Cloud;
using Plugin.Media;
using Acr.UserDialogs;
using Plugin.Media.Abstractions;

namespace CynoTix.ViewModels
{
    /// <summary>
    /// View model for the user configuration page; every bindable property stores its value through
    /// the base class helpers SetProperty or SetPropertyTrimmed.
    /// </summary>
    class UserConfigViewModel : BaseViewModel
    {
        /// <summary>
        /// Each constant holds its own name through nameof; NavigateBack and NavigateBack2 equal
        /// the literal names raised in NavigateExitCommand and DeleteUser, so the view can compare
        /// notifications against them.
        /// </summary>
        public const string UserConfigUndo = nameof(UserConfigUndo);
        public const string NavigateBack = nameof(NavigateBack);
        public const string NavigateBack2 = nameof(NavigateBack2);

        /// <summary>
        /// Subject being edited; InitData sets it, falling back to the logged-in user, and every
        /// save, token and delete step acts on it.
        /// </summary>
        private Subjectslog _subjectslog;

        /// <summary>
        /// Either create or edit, chosen in ReadUserData from whether Id2 was empty; SaveUserData
        /// compares it to pick Create/CreateRemote or Update/UpdateRemote.
        /// </summary>
        private string _action;

        private UserConfigContext _context;
        private string _firstName;
        private string _lastName;
        private string _telephone;
        private string _email;
        private string _newPassword;
        private DateTime? _birthday;
        private Gender _gender;
        private string _DNI;
        private string _emergency;
        private string _reportEmail;
        private string _referenceCompany;
        private string _doctor;
        private List<Gender> _genders;
        private Countrieslog _birthCountry;
        private Siteslog _birthSite;
        private bool _birthSiteEnabled;

        /// <summary>
        /// Each error field holds empty or invalid when its Validate method fails and null when it
        /// passes.
        /// </summary>
        public string _tokenError;
        public string _firstNameError;
        public string _lastNameError;
        public string _telephoneError;
        public string _emailError;
        public string _genderError;
        public string _birthCountryError;
        public string _birthSiteError;
        public string _birthdayError;
        public string _DNIError;
        private byte[] _imageBytes;
        private bool _isCallDoctorEnabled;
        private bool _isCallEmergencyEnabled;
        private bool _isDeleteButtonEnabled;

        /// <summary>
        /// Shared by the token popup and the birth site search: SiteslogSearchCommand and
        /// SaveUserData open it, BirthsiteTapped and UndoTokenAction close it.
        /// </summary>
        public bool PopupVisible
        {
            get { return _popupVisible; }
            set { SetProperty(ref _popupVisible, value); }
        }
        /// <summary>
        /// True while the SMS token popup is pending; RegisterCommand only allows a resend while
        /// this is set.
        /// </summary>
        public bool TokenWait
        {
            get { return _tokenWait; }
            set { SetProperty(ref _tokenWait, value); }
        }
        /// <summary>
        /// Set by SiteslogSearchCommand and cleared by BirthsiteTapped once a site is chosen.
        /// </summary>
        public bool BirthsiteslogWait
        {
            get { return _birthsiteslogWait; }
            set { SetProperty(ref _birthsiteslogWait, value); }
        }

        private bool _popupVisible;

        private bool _tokenWait;
        private bool _birthsiteslogWait;
        private bool _linkedContext;
        private string _token;
        /// <summary>
        /// Time of the last token send; ResendTokenAction refuses a new request within 60 seconds
        /// of it.
        /// </summary>
        private DateTime _tokenRequestTime;
        /// <summary>
        /// Counts token sends: SaveUserData sets it to 1 and raises it to 2 when the first send
        /// succeeds, and ResendTokenAction stops at 3, so one resend follows a successful first
        /// send, or two follow a failed one.
        /// </summary>
        private int _tokenRequestCount;
        /// <summary>
        /// Telephone as loaded by ReadUserData; SaveUserData compares it with Telephone to decide
        /// whether to start the token check, and UndoTokenAction restores it.
        /// </summary>
        private string _oldTelephone;
        private ImageSource _imageSources;
        /// <summary>
        /// Set by TakePicture once the photo is in place; SaveUserImageProfile uploads only when it
        /// is true.
        /// </summary>
        private bool _newPicture;
        private ObservableCollection<Countrieslog> _countrieslogs;

        /// <summary>
        /// Code typed in the token popup, checked for presence by ValidateToken and sent by
        /// ActivateAction.
        /// </summary>
        public string Token
        {
            get { return _token; }
            set { SetPropertyTrimmed(ref _token, value); }
        }

        public UserConfigContext Context
        {
            get { return _context; }
            set { SetProperty(ref _context, value); }
        }
        public string FirstName
        {
            get { return _firstName; }
            set { SetProperty(ref _firstName, value); }
        }
        public string LastName
        {
            get { return _lastName; }
            set { SetProperty(ref _lastName, value); }
        }
        public string Telephone
        {
            get { return _telephone; }
            set { SetPropertyTrimmed(ref _telephone, value); }
        }
        public string Email
        {
            get { return _email; }
            set { SetPropertyTrimmed(ref _email, value); }
        }
        public string NewPassword
        {
            get { return _newPassword; }
            set { SetProperty(ref _newPassword, value); }
        }
        public DateTime? Birthday
        {
            get { return _birthday; }
            set { SetProperty(ref _birthday, value); }
        }
        public Gender Gender
        {
            get { return _gender; }
            set { SetProperty(ref _gender, value); }
        }
        public string DNI
        {
            get { return _DNI; }
            set { SetPropertyTrimmed(ref _DNI, value); }
        }
        public string Emergency
        {
            get { return _emergency; }
            set { SetPropertyTrimmed(ref _emergency, value); }
        }
        public string ReportEmail
        {
            get { return _reportEmail; }
            set { SetPropertyTrimmed(ref _reportEmail, value); }
        }
        public string ReferenceCompany
        {
            get { return _referenceCompany; }
            set { SetPropertyTrimmed(ref _referenceCompany, value); }
        }
        public string Doctor
        {
            get { return _doctor; }
            set { SetPropertyTrimmed(ref _doctor, value); }
        }
        public List<Gender> Genders
        {
            get { return _genders; }
            set { SetProperty(ref _genders, value); }
        }
        /// <summary>
        /// The setter reads value.IstatCode before storing, so value must not be null;
        /// BirthSiteEnabled becomes true only for IstatCode 100, which is also the only code for
        /// which ValidateBirthSite requires a site.
        /// </summary>
        public Countrieslog BirthCountry
        {
            get { return _birthCountry; }
            set
            {
                BirthSiteEnabled = (value.IstatCode == 100);
                SetProperty(ref _birthCountry, value);
            }
        }
        public Siteslog BirthSite
        {
            get { return _birthSite; }
            set { SetProperty(ref _birthSite, value); }
        }
        public bool BirthSiteEnabled
        {
            get { return _birthSiteEnabled; }
            set { SetProperty(ref _birthSiteEnabled, value); }
        }

        public string TokenError
        {
            get { return _tokenError; }
            set { SetProperty(ref _tokenError, value); }
        }
        public string FirstNameError
        {
            get { return _firstNameError; }
            set { SetProperty(ref _firstNameError, value); }
        }
        public string LastNameError
        {
            get { return _lastNameError; }
            set { SetProperty(ref _lastNameError, value); }
        }
        public string TelephoneError
        {
            get { return _telephoneError; }
            set { SetProperty(ref _telephoneError, value); }
        }
        public string EmailError
        {
            get { return _emailError; }
            set { SetProperty(ref _emailError, value); }
        }
        public string GenderError
        {
            get { return _genderError; }
            set { SetProperty(ref _genderError, value); }
        }
        public string BirthCountryError
        {
            get { return _birthCountryError; }
            set { SetProperty(ref _birthCountryError, value); }
        }
        public string BirthSiteError
        {
            get { return _birthSiteError; }
            set { SetProperty(ref _birthSiteError, value); }
        }
        public string BirthdayError
        {
            get { return _birthdayError; }
            set { SetProperty(ref _birthdayError, value); }
        }
        public string DNIError
        {
            get { return _DNIError; }
            set { SetProperty(ref _DNIError, value); }
        }
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { SetProperty(ref _imageBytes, value); }
        }
        public bool IsCallDoctorEnabled
        {
            get { return _isCallDoctorEnabled; }
            set { SetProperty(ref _isCallDoctorEnabled, value); }
        }
        public bool IsCallEmergencyEnabled
        {
            get { return _isCallEmergencyEnabled; }
            set { SetProperty(ref _isCallEmergencyEnabled, value); }
        }
        /// <summary>
        /// True only in the Linked context; it makes DNI mandatory in ValidateForm, makes
        /// SaveUserData write the telephone directly without a token check, and makes
        /// NavigateExitCommand go back instead of resetting the app.
        /// </summary>
        public bool LinkedContext 
        {
            get { return _linkedContext; }
            set { SetProperty(ref _linkedContext, value); }
        }
        public bool IsDeleteButtonEnabled
        {
            get { return _isDeleteButtonEnabled; }
            set { SetProperty(ref _isDeleteButtonEnabled, value); }
        }
        /// <summary>
        /// Public so RegisterCommand can gate ActivateAction on it; it checks only that a code was
        /// entered, while the code itself is checked by Subjectslog.ValidateToken in
        /// ActivateAction.
        /// </summary>
        public bool ValidateToken()
        {
            if (string.IsNullOrEmpty(Token))
            {
                TokenError = "empty";
                return false;
            }
            else
            {
                TokenError = null;
                return true;
            }
        }
        private bool ValidateFirstname()
        {
            // Trimming before the test makes a name of only spaces fail as empty; the trimmed
            // value stays in FirstName and is what SaveUserData writes.
            if (FirstName != null) FirstName = FirstName.Trim();
            if (string.IsNullOrEmpty(FirstName))
            {
                FirstNameError = "empty";
                return false;
            }
            else
            {
                FirstNameError = null;
                return true;
            }
        }
        private bool ValidateLastname()
        {
            // Same trimming as the first name, so the saved last name has no surrounding spaces.
            if (LastName != null) LastName = LastName.Trim();
            if (string.IsNullOrEmpty(LastName))
            {
                LastNameError = "empty";
                return false;
            }
            else
            {
                LastNameError = null;
                return true;
            }
        }
        /// <summary>
        /// Checks only presence, not the number's format.
        /// </summary>
        private bool ValidateTelephone()
        {
            if (string.IsNullOrEmpty(Telephone))
            {
                TelephoneError = "empty";
                return false;
            }
            else
            {
                TelephoneError = null;
                return true;
            }
        }
        
        private bool ValidateBirthday()
        {
            if (Birthday == null)
            {
                BirthdayError = "empty";
                return false;
            }
            else
            {
                BirthdayError = null;
                return true;
            }
        }
        /// <summary>
        /// Called only from ValidateForm, and there only in the linked context.
        /// </summary>
        private bool ValidateDNI()
        {
            if (string.IsNullOrEmpty(DNI))
            {
                DNIError = "empty";
                return false;
            }
            else
            {
                DNIError = null;
                return true;
            }
        }
        /// <summary>
        /// Gender stays null until the user picks one or InitGenders matches a stored M or F.
        /// </summary>
        private bool ValidateGender()
        {
            if (Gender == null)
            {
                GenderError = "empty";
                return false;
            }
            else
            {
                GenderError = null;
                return true;
            }
        }
        private bool ValidateBirthCountry()
        {
            if (BirthCountry == null)
            {
                BirthCountryError = "empty";
                return false;
            }
            else
            {
                BirthCountryError = null;
                return true;
            }
        }
        /// <summary>
        /// A site is required only when the chosen country has IstatCode 100; with no country or
        /// any other code this passes and clears the error, leaving a missing country to
        /// ValidateBirthCountry.
        /// </summary>
        private bool ValidateBirthSite()
        {
            if (BirthCountry != null &&
                BirthCountry.IstatCode == 100 && BirthSite == null)
            {
                BirthSiteError = "empty";
                return false;
            }
            else
            {
                BirthSiteError = null;
                return true;
            }
        }
        /// <summary>
        /// Reports empty before invalid so the two cases get different error texts; the format test
        /// is DataFunctions.IsValidEmail.
        /// </summary>
        private bool ValidateEmail()
        {
            if (string.IsNullOrEmpty(Email))
            {
                EmailError = "empty";
                return false;
            }
            if (!DataFunctions.IsValidEmail(Email))
            {
                EmailError = "invalid";
                return false;

            }
            EmailError = null;
            return true;
        }

        
        public bool ValidateForm()
        {
            // Non-short-circuit & makes every validator run, so all error properties are set in
            // one pass rather than stopping at the first failure. The DNI term uses ||, so
            // ValidateDNI runs only when LinkedContext is true; in the Config context a blank DNI
            // still passes.
            return ValidateFirstname() &
            ValidateLastname() &
            ValidateTelephone() &
            ValidateEmail() &
            ValidateGender() &
            ValidateBirthCountry() &
            ValidateBirthSite() &
            ValidateBirthday() &
            (!LinkedContext || ValidateDNI());
        }

        /// <summary>
        /// Image shown on the page, set from the local profile file in ReadUserData and again after
        /// TakePicture.
        /// </summary>
        public ImageSource SavedImageSources
        {
            get { return _imageSources; }
            set { SetProperty(ref _imageSources, value); }
        }

        /// <summary>
        /// Runs InitData only on the first call, so later appearances keep the values being edited;
        /// errors are passed to Globals.ManageException and are not rethrown.
        /// </summary>
        public async Task OnAppearing(Subjectslog subjectslog, UserConfigContext context)
        {
            if (!_firstInit) return;
            try
            {
                // Cleared before the await so a second OnAppearing arriving while InitData is
                // still running returns at once; it also stays false if InitData throws.
                _firstInit = false;
                await InitData(subjectslog, context);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }

        public async Task InitData(Subjectslog subjectslog, UserConfigContext context)
        {
            Context = context;
            LinkedContext = (context == UserConfigContext.Linked);
            // Because Linked and Config are different contexts, this is true only for Config.
            IsDeleteButtonEnabled = !LinkedContext && (context == UserConfigContext.Config);
            _subjectslog = subjectslog;
            if (_subjectslog == null)
                _subjectslog = await Subjectslog.FindLoggedUser();
            // Both loaders read _subjectslog, so it is resolved first; InitCountries preselects
            // BirthCountry before ReadUserData fills the other fields.
            await InitCountries();
            await ReadUserData();
        }

        /// <summary>
        /// Fetches every country remotely into Countrieslogs and selects the one whose IstatCode
        /// equals the stored BirthCountriesCode, where 0 or less means none stored. The loop does
        /// not break, so if several countries shared the code the last would be chosen. Assigning
        /// through the BirthCountry setter also updates BirthSiteEnabled. A failed fetch is
        /// reported and leaves Countrieslogs unset.
        /// </summary>
        private async Task InitCountries()
        {
            try
            {
               var countries = await Countrieslog.GetAllRemote();
               Countrieslogs = new ObservableCollection<Countrieslog>(countries);

               if (_subjectslog != null  && _subjectslog.BirthCountriesCode > 0 )
               {
                    foreach (Countrieslog ele in countries )
                    {
                        if (_subjectslog.BirthCountriesCode == ele.IstatCode)
                        {
                            BirthCountry = ele;
                        }
                    }
               }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }

        private async Task ReadUserData()
        {
            try
            {
                // An empty Id2 marks a new subject; it gets a fresh Guid here, so the picture file
                // name and the image upload URL built later from Id2 already have a value.
                if (_subjectslog.Id2 == Guid.Empty)
                {
                    _subjectslog.Id2 = Guid.NewGuid();
                    _action = "create";
                }
                else
                {
                    _action = "edit";
                }
                // These flags come from the app configuration's service list.
                IsCallDoctorEnabled = Globals.AppConfig.IsServiceEnabled("call_medic");
                IsCallEmergencyEnabled = Globals.AppConfig.IsServiceEnabled("call_emergency");
               LastName = _subjectslog.Name1;
                FirstName = _subjectslog.Name2;
                Birthday = _subjectslog.Birthdate;
                Doctor = _subjectslog.GetBioParam<string>("Doctor");
                Email = _subjectslog.Loginpayload.GetJsonFieldValue<string>("Email");
                ReferenceCompany = _subjectslog.Administrativepayload.GetJsonFieldValue<string>("ReferenceCompany");
                DNI = _subjectslog.Id;
                // Reference 903 holds the telephone; the loaded value is kept in _oldTelephone for
                // the change check at save time.
                Telephone = _subjectslog.GetReference(903);
                _oldTelephone = Telephone;
                // References 912 and 911 map to Emergency and ReportEmail, matching the
                // SetReference calls in SaveUserData.
                Emergency = _subjectslog.GetReference(912);
                ReportEmail = _subjectslog.GetReference(911);
                InitGenders();
                // The site is looked up remotely only when a locality code is stored; for subjects
                // saved with a country other than IstatCode 100, SaveUserData stored the country's
                // AtCode here, so that code is used for the lookup too.
                if (!string.IsNullOrEmpty(_subjectslog.BirthLocalitaCode))
                {
                    BirthSite = await Siteslog.GetByAtCodeRemote(_subjectslog.BirthLocalitaCode);
                }
                // The picture is shown only if the local file exists; the remote image is not
                // fetched here.
                string path = _subjectslog.LocalProfileImagePath();
                if (File.Exists(path))
                {
                    SavedImageSources = ImageSource.FromFile(path);
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }


        /// <summary>
        /// Builds the two choices with localized names, F listed before M, and selects the instance
        /// matching the stored code. Because Gender is set to the same objects held in Genders, a
        /// picker bound to the list can match the selection. A null or any other stored value
        /// leaves Gender unset, so ValidateGender fails until one is picked.
        /// </summary>
        private void InitGenders()
        {
            Gender m = new Gender { Id = "M", Name = assets.resources.Languages.ResourceManager.GetString("userconfig_gender_M") };
            Gender f = new Gender { Id = "F", Name = assets.resources.Languages.ResourceManager.GetString("userconfig_gender_F") };
            Genders = new List<Gender> { f, m };
            if (_subjectslog.Gender == null) return;
            if (_subjectslog.Gender.Equals("M"))
            {
                Gender = m;
            }
            if (_subjectslog.Gender.Equals("F"))
            {
                Gender = f;
            }
        }

        /// <summary>
        /// Uploads the local profile image to the Subjectslog/Image endpoint keyed by Id2, and only
        /// after TakePicture stored a new one.
        /// </summary>
        private async Task SaveUserImageProfile()
        {
            try
            {

                if (_newPicture)
                {
                    await CloudController.UploadFileAsync<bool>(Globals.ApiUrl + "Subjectslog/Image?id=" + _subjectslog.Id2.ToString(), _subjectslog.LocalProfileImagePath());
                }
            }
            catch (Exception)
            {
                //Non notifichiamo eventuali errori qui
            }
        }

        /// <summary>
        /// Opens the front camera with cropping and saves under a name built from Id2. A null
        /// result leaves the current picture unchanged.
        /// </summary>
        private async Task TakePicture()
        {
            try
            {
                string name = "profile_" + _subjectslog.Id2.ToString() + ".jpg";

                var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                {
                    PhotoSize = PhotoSize.Medium,
                    RotateImage = false,
                    Name = name,
                    SaveMetaData = false,
                    SaveToAlbum = false,
                    AllowCropping = true,
                    DefaultCamera = Plugin.Media.Abstractions.CameraDevice.Front
                }
                                                         );

                if (photo != null)
                {
                    string finalImagePath = photo.Path;
                    string localFinalImagePath = _subjectslog.LocalProfileImagePath();

                    // File.Move throws when the target exists, so any previous profile image is
                    // deleted first.
                    if (File.Exists(localFinalImagePath))
                    {
                        File.Delete(localFinalImagePath);
                    }

                    File.Move(finalImagePath, localFinalImagePath);
                    SavedImageSources = ImageSource.FromFile(localFinalImagePath);
                    // The picture is only stored locally here; it is uploaded during SaveUserData.
                    _newPicture = true;
                }
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
                UserDialogs.Instance.Alert(assets.resources.Languages.unable_to_save_the_image);
            }
        }

        /// <summary>
        /// Validates first and stops with an alert on failure. Otherwise it copies the fields into
        /// _subjectslog, saves locally and remotely, and uploads a new picture. It then either
        /// opens the token popup for a changed telephone or calls NavigateNext.
        /// </summary>
        public async Task SaveUserData()
        {
            try
            {
                if (!ValidateForm())
                {
                    // Raises a change named User for the view before the error alert is shown.
                    OnPropertyChanged("User");
                    await UserDialogs.Instance.AlertAsync(assets.resources.Languages.userconfig_error_text, assets.resources.Languages.userconfig_error_title);
                    return;
                }

                /*Avviso di loading e salviamo i dati del soggetto*/
                UserDialogs.Instance.ShowLoading();
                _subjectslog.Id = _DNI;
                _subjectslog.Name1 = _lastName;
                _subjectslog.Name2 = _firstName;
                _subjectslog.Birthdate = _birthday;
                // Validation already requires a gender, so the empty string is stored only if this
                // runs with none set.
                _subjectslog.Gender = (_gender != null) ? _gender.Id : "";

                // For IstatCode 100 the locality is the chosen site's AtCode, or null if none; for
                // any other country the country's own AtCode is stored. With no country the code
                // becomes 0 and the locality code keeps its previous value.
                if (_birthCountry != null)
                {
                    _subjectslog.BirthCountriesCode = _birthCountry.IstatCode;
                    _subjectslog.BirthLocalitaCode = (_birthCountry.IstatCode != 100) ? _birthCountry.AtCode :
                        ((_birthSite != null) ? _birthSite.AtCode : null);
                }
                else
                {
                    _subjectslog.BirthCountriesCode = 0;
                }

                _subjectslog.Loginpayload = _subjectslog.Loginpayload.AddJsonField("Email", _email);
                // Password is written only when a new one was typed, so an empty field keeps the
                // stored password.
                if (!string.IsNullOrEmpty(_newPassword)) _subjectslog.Loginpayload = _subjectslog.Loginpayload.AddJsonField("Password", _newPassword);
                _subjectslog.Administrativepayload = _subjectslog.Administrativepayload.AddJsonField("ReferenceCompany", _referenceCompany);
                _subjectslog.SetBioParam("Doctor", _doctor);
                _subjectslog.SetReference(912, _emergency);
                _subjectslog.SetReference(911, _reportEmail);
                // Outside the linked context the telephone is not written here; ActivateAction
                // stores it once the token is validated, and UndoTokenAction writes back the old
                // one.
                if (LinkedContext) _subjectslog.SetReference(903, _telephone);
                // Create saves locally, then remotely; edit calls ResetLoggedUser between the
                // local and the remote update.
                if (_action.Equals("create"))
                {
                    await _subjectslog.Create();
                    await _subjectslog.CreateRemote();
                }
                else
                {
                    await _subjectslog.Update();
                    Subjectslog.ResetLoggedUser();
                    await _subjectslog.UpdateRemote();
                }
                /*chiudiamo il campo di loading*/
                await SaveUserImageProfile();
                UserDialogs.Instance.HideLoading(); //Se utente non navigato in questa viewmodel necessario chiusura loading
                // Only a non-linked save with a changed telephone opens the token popup. Example:
                // loaded 111, saved 222, so the popup opens with count 1; a successful send resets
                // the time and makes the count 2, so a resend needs 60 seconds and only one more
                // is allowed. An unchanged number, or any linked save, goes straight to
                // NavigateNext.
                if (!LinkedContext && _oldTelephone != Telephone)
                {
                    _tokenRequestTime = DateTime.Now;
                    _tokenRequestCount = 1;
                    PopupVisible = true;
                    TokenWait = true;
                    UserDialogs.Instance.ShowLoading();
                    bool res = await _subjectslog.NewToken(Telephone);
                    UserDialogs.Instance.HideLoading();
                    if (res)
                    {
                        _tokenRequestTime = DateTime.Now;
                        _tokenRequestCount++;

                    }
                    else await UserDialogs.Instance.AlertAsync(assets.resources.Languages.error_while_sending_SMS_code, assets.resources.Languages.attention);

                }
                else NavigateNext();
            }
            catch (Exception e)
            {
                // An exception can skip the HideLoading calls above, so the overlay is closed here
                // before the alert.
                UserDialogs.Instance.HideLoading();
                Globals.ManageException(e);
                await UserDialogs.Instance.AlertAsync(assets.resources.Languages.saving_error + e.Message, assets.resources.Languages.userconfig_error_text);
            }
        }

        /// <summary>
        /// Checks the entered code through Subjectslog.ValidateToken. On success it writes the new
        /// telephone as reference 903, saves locally and remotely, and calls NavigateNext. A wrong
        /// code shows an alert and leaves the popup state unchanged, so the user can retry, resend
        /// or undo.
        /// </summary>
        private async Task ActivateAction()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                bool res = await _subjectslog.ValidateToken(_token);
                if (res)
                {
                    _subjectslog.SetReference(903, _telephone);
                    await _subjectslog.Update();
                    await _subjectslog.UpdateRemote();
                    UserDialogs.Instance.HideLoading();
                    NavigateNext();
                }
                else
                {
                    string title = assets.resources.Languages.ResourceManager.GetString("userregister_errortoken_title");
                    string text = assets.resources.Languages.ResourceManager.GetString("userregister_errortoken_text");
                    UserDialogs.Instance.HideLoading();
                    await UserDialogs.Instance.AlertAsync(text, title);
                }
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(assets.resources.Languages.an_error_occurred_during_activation, assets.resources.Languages.attention);
            }

        }

        /// <summary>
        /// In the Wizard context the main page is replaced: by the devices search page if a device
        /// service is configured, otherwise by the main page inside a navigation page.
        /// </summary>
        private void NavigateNext()
        {
            if (Context == UserConfigContext.Wizard)
            {
                if (Globals.AppConfig.Services.ContainsKey("device"))
                {
                    Application.Current.MainPage = new DevicesSearchPage("wizard");
                }
                else
                {
                    Application.Current.MainPage = new NavigationPage(new MainPage("userconfig"));
                }
            }
            else
            {
                OnPropertyChanged("NavigateBackSaved"); //Lascio che la saveuserdata mi gestisca la navigazione - non lo faccio qui perchè la navigazione continua si spacca se si torna alla pagina dondoscolare iniziale e poi nuovamente in config
            }
        }

        /// <summary>
        /// Restores the loaded telephone, saves it under reference 903 locally and remotely, then
        /// closes the popup and clears TokenWait, which disables resends.
        /// </summary>
        private async Task UndoTokenAction()
        {
            Telephone = _oldTelephone;
            _subjectslog.SetReference(903, _telephone);
            await _subjectslog.Update();
            await _subjectslog.UpdateRemote();
            PopupVisible = false;
            TokenWait = false;
        }

        /// <summary>
        /// Checks two limits before sending. Once the count reaches 3 the user gets the too-many
        /// alert; within 60 seconds of the last send the user gets the too-soon alert; otherwise a
        /// new SMS is requested. Example: after a successful first send (count 2), a tap 30 seconds
        /// later is too soon, a tap at 65 seconds sends and makes the count 3, and any later tap is
        /// refused. Every path ends in one alert built from the chosen resource strings.
        /// </summary>
        private async Task ResendTokenAction()
        {
            try
            {
                string title = "";
                string text = "";
                if (_tokenRequestCount >= 3)
                {
                    title = assets.resources.Languages.ResourceManager.GetString("userregister_toomanynewtoken_title");
                    text = assets.resources.Languages.ResourceManager.GetString("userregister_toomanynewtoken_text");
                }
                else
                {
                    if ((DateTime.Now - _tokenRequestTime).TotalSeconds < 60)
                    {
                        title = assets.resources.Languages.ResourceManager.GetString("userregister_timenewtoken_title");
                        text = assets.resources.Languages.ResourceManager.GetString("userregister_timenewtoken_text");
                    }
                    else
                    {
                        // The count and time change only when the send succeeds, so a failed send
                        // does not use up an attempt or restart the 60 seconds.
                        UserDialogs.Instance.ShowLoading();
                        bool res = await _subjectslog.NewToken(Telephone);
                        UserDialogs.Instance.HideLoading();
                        if (res)
                        {
                            _tokenRequestTime = DateTime.Now;
                            _tokenRequestCount++;
                            title = assets.resources.Languages.ResourceManager.GetString("userregister_oknewtoken_title");
                            text = assets.resources.Languages.ResourceManager.GetString("userregister_oknewtoken_text");
                        }
                        else
                        {
                            title = assets.resources.Languages.ResourceManager.GetString("userregister_errornewtoken_title");
                            text = assets.resources.Languages.ResourceManager.GetString("userregister_errornewtoken_text");
                        }
                    }
                }
                await UserDialogs.Instance.AlertAsync(text, title);
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(assets.resources.Languages.an_error_occurred_while_sending_the_token, assets.resources.Languages.attention);
            }
        }

        /// <summary>
        /// Called by the view when a site is picked in the search popup; it stores the site and
        /// closes the popup that SiteslogSearchCommand opened.
        /// </summary>
        internal void BirthsiteTapped(Siteslog siteslog)
        {
            BirthSite = siteslog;
            BirthsiteslogWait = false;
            PopupVisible = false;
        }

        /// <summary>
        /// After confirmation, deletes the subject remotely. If it is the logged-in user, matched
        /// by Id, the app is reset; otherwise NavigateBack2 is raised for the view. Failures of the
        /// delete show an alert and leave the page as it is.
        /// </summary>
        public async Task DeleteUser()
        {
            if (await UserDialogs.Instance.ConfirmAsync(assets.resources.Languages.the_user_and_all_related_data_will_be_permanently_deleted_from_the_system, assets.resources.Languages.attention))
            {
                Subjectslog loggedUser = await Subjectslog.FindLoggedUser();
                try
                {
                    await _subjectslog.DeleteRemote(); //Cancello utente lato server

                    if ((loggedUser.Id.Equals(_subjectslog.Id))) await (Application.Current as App).ResetApp(); //Se si tratta dell'utente loggato lo disloggo effettivamente facendo un reset dell'app
                    else OnPropertyChanged("NavigateBack2");
                }
                catch (Exception e)
                {
                    Globals.ManageException(e);
                    await UserDialogs.Instance.AlertAsync(assets.resources.Languages.unable_to_delete_user);
                }
            }
        }

        /// <summary>
        /// Dispatches the token popup buttons by parameter: Token checks presence and then
        /// activates, NewToken resends only while TokenWait is set, and UndoToken reverts the
        /// telephone; any other value does nothing. Each read of the property builds a new Command.
        /// </summary>
        public ICommand RegisterCommand
        {
            get
            {
                return new Command<string>(async (String dest) =>
                {
                    if (dest.Equals("Token") && ValidateToken()) await ActivateAction();
                    else if (dest.Equals("NewToken") && TokenWait) await ResendTokenAction();
                    else if (dest.Equals("UndoToken")) await UndoTokenAction();
                });
            }
        }
        /// <summary>
        /// In the linked context it only raises NavigateBack; otherwise it asks for confirmation
        /// and then resets the app.
        /// </summary>
        public ICommand NavigateExitCommand
        {
            get
            {
                return new Command(async () =>
                {
                    if (LinkedContext) OnPropertyChanged("NavigateBack");
                    else if (await UserDialogs.Instance.ConfirmAsync(assets.resources.Languages.all_data_saved_within_the_application_will_be_removed_logout, assets.resources.Languages.attention))
                    {
                        await (Application.Current as App).ResetApp();
                    }
                });
            }
        }
        /// <summary>
        /// Starts TakePicture without awaiting it; TakePicture reports its own errors.
        /// </summary>
        public ICommand TakePictureCommand
        {
            get
            {
                return new Command(() =>
                {
                    TakePicture();
                });
            }
        }
        /// <summary>
        /// Starts DeleteUser without awaiting it; the confirmation prompt and error alert come from
        /// DeleteUser.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return new Command(() =>
                {
                    DeleteUser();
                });
            }
        }
        /// <summary>
        /// Opens the shared popup in site search mode; BirthsiteTapped receives the choice.
        /// </summary>
        public ICommand SiteslogSearchCommand
        {
            get
            {
                return new Command(() => {
                    PopupVisible = true;
                    BirthsiteslogWait = true;
                });
            }
        }
        /// <summary>
        /// Starts SaveUserData without awaiting it; validation, alerts and the following navigation
        /// all happen inside SaveUserData.
        /// </summary>
        public ICommand NavigateSaveCommand
        {
            get
            {
                return new Command(() =>
                {
                    SaveUserData();
                });
            }
        }

        /// <summary>
        /// Filled by InitCountries; null until that fetch succeeds.
        /// </summary>
        public ObservableCollection<Countrieslog> Countrieslogs
        {
            get { return _countrieslogs; }
            set { SetProperty(ref _countrieslogs, value); }
        }

        /// <summary>
        /// True until the first OnAppearing and never set back, so one instance loads its data
        /// once.
        /// </summary>
        private bool _firstInit = true;

    }
}
