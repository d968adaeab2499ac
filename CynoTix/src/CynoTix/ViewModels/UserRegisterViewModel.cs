/*
 * Validates a registration form and registers a new subject on the server. The three Validate
 * methods set error codes for the view, and RegisterCommand runs RegisterAction only when all of
 * them pass. RegisterAction builds the subject from the form, registers the contract once and
 * attaches the configured company. It then registers the subject, asks the server to send the
 * activation email and signals NavigateBack.
 */
using System;
using Acr.UserDialogs;
using BelriTro.ViewModels;
using IxreLio.Models;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using BelriTro.Helpers;
using System.Threading.Tasks;

namespace CynoTix.ViewModels
{
    class UserRegisterViewModel : BaseViewModel
    {
        Subjectslog _subjectslog;
        string _email;
        string _password;
        string _DNI;
        string _contractCode;
        /// <summary>
        /// The error fields hold a code, "empty" or "invalid", or null once the field passes.
        /// </summary>
        public string _emailError;
        public string _passwordError;
        public string _DNIError;
        /// <summary>
        /// Kept across attempts so that a contract already registered is not registered again when
        /// a later step fails and the user retries.
        /// </summary>
        bool _contractOk;

        public Subjectslog Subjectslog
        {
            get => _subjectslog;
        }
        public string Email
        {
            get => _email;
            set => SetPropertyTrimmed(ref _email, value);
        }
        public string Password
        {
            get => _password;
            set => SetPropertyTrimmed(ref _password, value);
        }
        public string DNI
        {
            get => _DNI;
            set => SetPropertyTrimmed(ref _DNI, value);
        }
        public string ContractCode
        {
            get => _contractCode;
            set => SetPropertyTrimmed(ref _contractCode, value);
        }
        public string EmailError
        {
            get => _emailError;
            set => SetProperty(ref _emailError, value);
        }
        public string PasswordError
        {
            get => _passwordError;
            set => SetProperty(ref _passwordError, value);
        }
        public string DNIError
        {
            get => _DNIError;
            set => SetProperty(ref _DNIError, value);
        }

        bool ValidateDNI()
        {
            if (string.IsNullOrEmpty(DNI))
            {
                DNIError = "empty";
                return false;
            }
            // A non-empty DNI must also pass the CodiceFiscale parser's validity check.
            var cf = new CodiceFiscaleUtility.CodiceFiscale(DNI);
            if (!cf.IsValid)
            {
                DNIError = "invalid";
                return false;
            }
            DNIError = null;
            return true;
        }
        public bool ValidateForm()
        {
            // The non-short-circuit & runs all three checks, so every field gets its error set in
            // one pass even when the first check fails.
            return ValidateEmail() & ValidatePassword() & ValidateDNI();
        }
        public bool ValidateEmail()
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
        public bool ValidatePassword()
        {
            if (string.IsNullOrEmpty(Password))
            {
                PasswordError = "empty";
                return false;
            }
            PasswordError = null;
            return true;
        }
        //REGISTRAZIONE
        private async Task RegisterAction()
        {
            try
            {
                UserDialogs.Instance.ShowLoading();
                // The DNI is upper-cased to form the Id, and Id2 is a fresh Guid on each attempt;
                // email, password and contract code travel together in the login payload.
                _subjectslog = new Subjectslog()
                {
                    Id = DNI.ToUpper(),
                    Id2 = Guid.NewGuid(),
                    Loginpayload = new JObject
                    {
                        { "Email", Email },
                        { "Password", Password },
                        { "Contract", ContractCode }
                    },
                    Enabled = true,
                    Visible = true,
                    Updatedate = DateTime.Now,
                    Ontologiesid = 801,
                    Rolespayload = new JArray
                    {
                        (short)301
                    }
                };
                _subjectslog.SetReference(905, Email);
                if (!_contractOk)
                {
                    if (!await _subjectslog.RegisterContract())
                    {
                        throw new Exception(assets.resources.Languages.invalid_contract_code);
                    }
                    _contractOk = true;
                }
                // The company id comes from the app config and is wrapped as a one-element array
                // holding an object with a CompaniesLogId key.
                int companyID = await Globals.AppConfig.GetValue<int>("contractCompaniesLogID");
                _subjectslog.Companypayload = new JArray { new JObject {
                    { "CompaniesLogId", companyID }
                }};
                SubjectsLogResult result = await _subjectslog.Register();
                string titolo;
                string messaggio;
                // A rejected registration throws with the server's message. A registration that
                // succeeds but whose activation email fails is also reported as an error.
                if (result.Success)
                {
                    ApiResult emailResult = await Subjectslog.ResendActivation(Email);
                    if (!emailResult.Success)
                    {
                        throw new Exception(assets.resources.Languages.error_sending_email_activation + emailResult.Message);
                    }
                    // Title and message are fixed Italian texts, not localized resources.
                    titolo = "Registrazione completata";
                    messaggio = "Prima di fare la login controlla l'email che ti abbiamo inviato per confermare la registrazione";
                }
                else
                {
                    throw new Exception(result.Message);
                }
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(messaggio, titolo);
                // Raised only after the user closes the alert; the view reacts to this
                // notification name.
                OnPropertyChanged("NavigateBack");
            }
            catch (Exception e)
            {
                // Every failure is logged and shown as the localized prefix followed by the
                // exception message.
                Globals.ManageException(e);
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(
                    assets.resources.Languages.an_error_occurred_during_registration + e.Message,
                    assets.resources.Languages.attention);
            }
        }
        //Comandi
        public ICommand RegisterCommand => new Command<string >(async (dest) =>
            {
                // Only the "Form" parameter triggers registration, and only when the form
                // validates.
                if (dest.Equals("Form") && ValidateForm())
                {
                    await RegisterAction();
                }
            });
    }
}
