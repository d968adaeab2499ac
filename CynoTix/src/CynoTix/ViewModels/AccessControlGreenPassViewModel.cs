/*
 * Scans a QR code that names a node, asks the cloud API whether the logged-in user may access that
 * node, and shows the result. ScanNodeCommand starts ScanNodeCode, which checks
 * GreenPassValidationResult, then opens the scanner and parses the code. CheckAccess makes the
 * request, fills the four valid/invalid flag pairs and sets ResultText and ResultColor. Any
 * exception along this path lands in one catch, which shows the message in the invalid color.
 * GetReader builds a configured barcode reader.
 */
using IxreLio.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Windows.Input;
using CynoTix.assets.resources;
using Acr.UserDialogs;
using BelriTro.Services.Cloud;
using ZXing;
using ZXing.Mobile;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using BelriTro.ViewModels;
using BelriTro.Helpers;

namespace CynoTix.ViewModels
{
    public class AccessControlGreenPassViewModel : BaseViewModel
    {
        /// <summary>
        /// Set after the try/catch, so it is set on success and on failure. The early returns for a
        /// missing green pass or a cancelled scan leave it unchanged.
        /// </summary>
        private bool _accessChecked;
        private bool _checkingGreenPass;
        private bool _firstTimeGreenPassChecked;
        private Color _validColor = Color.FromHex("#9DD31D");
        private Color _invalidColor = Color.FromHex("#FF7043");
        private Color _resultColor;
        /// <summary>
        /// ScanNodeCode goes on only when this equals 1. Any other value shows the
        /// insert_green_pass alert and stops.
        /// </summary>
        private int _greenPassValidationResult;
        private string _greenPassExpirationMessage;
        /// <summary>
        /// These four fields hold three states. 0 means no check has run yet, so both the Valid and
        /// Invalid properties read false. 1 means a passing check and 2 a failing one.
        /// </summary>
        private int _certificateValid;
        private int _unpayedAmountValid;
        private int _contractValid;
        private int _accessCountValid;
        private EventslogAccess _badgeslogAccessResult;
        private string _resultText;

        public bool AccessChecked
        {
            get => _accessChecked;
            set => SetProperty(ref _accessChecked, value);
        }

        public Color ResultColor
        {
            get => _resultColor;
            set => SetProperty(ref _resultColor, value);
        }

        public int GreenPassValidationResult
        {
            get => _greenPassValidationResult;
            set => SetProperty(ref _greenPassValidationResult, value);
        }

        public string GreenPassValidationMessage
        {
            get => _greenPassExpirationMessage;
            set => SetProperty(ref _greenPassExpirationMessage, value);
        }

        public bool CertificateValid
        {
            get => _certificateValid == 1;
            // Raises change for the paired Invalid property too, because both read the same field.
            // The other three flag pairs work the same way.
            set
            {
                _certificateValid = (value ? 1 : 2);
                OnPropertyChanged("CertificateValid");
                OnPropertyChanged("CertificateInvalid");
            }
        }

        public bool CertificateInvalid
        {
            get => _certificateValid == 2;
        }

        public bool UnpayedAmountValid
        {
            get { return _unpayedAmountValid == 1; }
            set
            {
                _unpayedAmountValid = (value ? 1 : 2);
                OnPropertyChanged("UnpayedAmountValid");
                OnPropertyChanged("UnpayedAmountInvalid");
            }
        }

        public bool UnpayedAmountInvalid
        {
            get { return _unpayedAmountValid == 2; }
        }

        public bool ContractValid
        {
            get => _contractValid == 1;
            set
            {
                _contractValid = (value ? 1 : 2);
                OnPropertyChanged("ContractValid");
                OnPropertyChanged("ContractInvalid");
            }
        }

        public bool ContractInvalid
        {
            get => _contractValid == 2;
        }

        public bool AccessCountValid
        {
            get { return _accessCountValid == 1; }
            set
            {
                _accessCountValid = (value ? 1 : 2);
                OnPropertyChanged("AccessCountValid");
                OnPropertyChanged("AccessCountInvalid");
            }
        }

        public bool AccessCountInvalid
        {
            get { return _accessCountValid == 2; }
        }

        public EventslogAccess BadgeslogAccessResult
        {
            get => _badgeslogAccessResult;
            set => SetProperty(ref _badgeslogAccessResult, value);
        }

        public string ResultText
        {
            get => _resultText;
            set => SetProperty(ref _resultText, value);
        }

        public AccessControlGreenPassViewModel()
        {
        }

        public override void OnAppearing()
        {
        }

        private async Task ScanNodeCode()
        {
            try
            {
                if (GreenPassValidationResult != 1)
                {
                    await UserDialogs.Instance.AlertAsync(Languages.insert_green_pass);
                    return;
                }

               // A null result means the scanner closed without a code. The method returns before
               // the loading indicator shows or AccessChecked is set.
               Result result = await new MobileBarcodeScanner().Scan();
                if (result == null)
                    return;

                UserDialogs.Instance.ShowLoading();

                // The text must be two dash-separated parts with 0 first. For example, "0-15"
                // gives nodeId 15, while "3-15" and "0-15-2" are rejected. A non-numeric first
                // part makes int.Parse throw, which reaches the same catch.
                string[] textSplitted = result.Text.Split('-');

                if (textSplitted.Length != 2)
                    throw new Exception(Languages.invalid_qrcode);

                int nodeId = -1;
                if (
                    int.Parse(textSplitted[0]) != 0 ||
                    !int.TryParse(textSplitted[1], out nodeId)
                )
                {
                    throw new Exception(Languages.invalid_qrcode);
                    
                }
                await CheckAccess(nodeId);
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {

                // Bad QR text and failed cloud requests both end here. The exception message is
                // appended to the localized prefix and shown in the invalid color.
                ResultText = Languages.error_during_control + ex.Message;
                ResultColor = _invalidColor;
                UserDialogs.Instance.HideLoading();
                Globals.ManageException(ex, "");
                
            }
            AccessChecked = true;

        }

        public ICommand ScanNodeCommand
        {
            get
            {
                // Each get creates a new Command, and the scan task is started without being
                // awaited.
                return new Command(() => {
                    ScanNodeCode();
                });
            }
        }

        /// <summary>
        /// Builds a MultiFormatReader that decodes only the given format, if there is one, plus any
        /// extra hints. Dictionary.Add throws on a duplicate key, so passing a format together with
        /// an extra POSSIBLE_FORMATS hint throws.
        /// </summary>
        private ZXing.MultiFormatReader GetReader(BarcodeFormat? format, params KeyValuePair<DecodeHintType, object>[] aditionalHints)
        {
            //Create the reader and hints
            var reader = new ZXing.MultiFormatReader();
            var hints = new Dictionary<DecodeHintType, object>();


            if (format.HasValue)
                hints.Add(DecodeHintType.POSSIBLE_FORMATS, new List<BarcodeFormat> { format.Value });

            if (aditionalHints != null)
            {
                foreach (KeyValuePair<DecodeHintType, object> item in aditionalHints)
                {
                    hints.Add(item.Key, item.Value);
                }
            }

            //Set up the settings                

            reader.Hints = hints;

            return reader;
        }

        private async Task<bool> CheckAccess(int nodeId)
        {
            Subjectslog loggedUser = await Subjectslog.FindLoggedUser();

            // Sends the local time as yyyy-MM-dd HH:mm:ss. For example, node 15 and user id 42
            // give nodeslogid=15&subjectslogid=42&timestamp=... in the query.
            EventslogAccess eventslogAccess = await CloudController.CloudRequest<EventslogAccess>(
                $"{Globals.ApiUrl}Badgeslog/AccessBySubjectslogid?nodeslogid={nodeId}&subjectslogid={loggedUser.Id}&timestamp={DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}",
                HttpMethod.Get);
            BadgeslogAccessResult = eventslogAccess;
            // A null remaining count is treated as valid, and 0 is invalid. A missing certificate
            // or contract stop date counts as invalid, and a present one must be strictly later
            // than now. Any unpaid amount above zero fails.
            AccessCountValid = BadgeslogAccessResult.RemainingAccessCount == null || BadgeslogAccessResult.RemainingAccessCount.Value > 0;
            CertificateValid = BadgeslogAccessResult.CertificateStopDate.HasValue && BadgeslogAccessResult.CertificateStopDate.Value > DateTime.Now;
            ContractValid = BadgeslogAccessResult.LastContractStopDate.HasValue && BadgeslogAccessResult.LastContractStopDate.Value > DateTime.Now;
            UnpayedAmountValid = BadgeslogAccessResult.UnpayedAmount <= 0;
            // Only an AccessResultOntologiesid of 2701 gives a permitted result. The four flags
            // above are shown to the user but do not decide the outcome.
            if (BadgeslogAccessResult.AccessResultOntologiesid == 2701)
            {
                ResultText = Languages.access_permitted;
                ResultColor = _validColor;
                return true;
            }
            else
            {
                ResultText = Languages.access_not_permitted;
                ResultColor = _invalidColor;
                return false;
            }
        }
    }
}
