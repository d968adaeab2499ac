/*
 * Scans a QR code with the device camera, reads a node id from it and asks the cloud API whether
 * the logged-in user may access that node. ScanNodeCommand starts ScanNodeCode, which parses the
 * code, shows a loading dialog and awaits CheckAccess. Any exception along that path ends in the
 * catch, which writes an error into ResultText with the invalid color. CheckAccess stores the
 * server's EventslogAccess, derives four valid/invalid flags from it and sets ResultText and
 * ResultColor from the returned result id.
 */
using IxreLio.Models;
using System;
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
    /// <summary>
    /// Same access check as the green pass variant, without the pass precondition.
    /// </summary>
    public class AccessControlViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts false and is only ever set to true here, so after the first completed attempt the
        /// result area stays visible for later scans too.
        /// </summary>
        private bool _accessChecked;
        private Color _validColor = Color.FromHex("#9DD31D");
        private Color _invalidColor = Color.FromHex("#FF7043");
        /// <summary>
        /// Holds the default Color until a check or an error assigns one of the two colors above.
        /// </summary>
        private Color _resultColor;
        /// <summary>
        /// Flags use 0 for unchecked, 1 for valid and 2 for invalid. The Invalid getters compare
        /// with 2, so an unchecked flag shows neither state.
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

        public bool CertificateValid
        {
            get => _certificateValid == 1;
            set
            {
                // Only 1 or 2 is stored here, so once a check has run the flag never returns to
                // the unchecked state of 0.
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
        /// <summary>
        /// Replaced on each successful request and kept after an error, so it may still hold the
        /// previous node's response.
        /// </summary>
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

        private async Task ScanNodeCode()
        {
            try
            {
                // Returning here skips ShowLoading, so there is no dialog left to hide on a
                // cancelled scan.
                Result result = await new MobileBarcodeScanner().Scan();
                if (result == null)
                    return;

                UserDialogs.Instance.ShowLoading();

                // Expected QR text is "0-<nodeId>", for example "0-42". Anything else raises
                // invalid_qrcode or a FormatException, and both are reported by the catch.
                string[] textSplitted = result.Text.Split('-');

                // For example "0-1-2" gives three parts and "42" gives one, and both are rejected.
                // A negative id such as "0--5" also splits into three parts.
                if (textSplitted.Length != 2)
                    throw new Exception(Languages.invalid_qrcode);

                // Only a placeholder, because TryParse always writes nodeId before it is used.
                int nodeId = -1;
                // "A-5" throws FormatException from int.Parse, "1-5" fails the zero test and "0-x"
                // fails TryParse. The || short-circuits, so TryParse runs only once the first part
                // is 0.
                if (
                    int.Parse(textSplitted[0]) != 0 ||
                    !int.TryParse(textSplitted[1], out nodeId)
                )
                {
                    throw new Exception(Languages.invalid_qrcode);

                }
                await CheckAccess(nodeId);
                // Reached only on success. The catch hides the dialog itself, so it closes on
                // either path.
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception ex)
            {

                // Shows, for example, the error prefix followed by a space and the exception text.
                ResultText = Languages.error_during_control + " " + ex.Message;
                ResultColor = _invalidColor;
                UserDialogs.Instance.HideLoading();
                Globals.ManageException(ex, "");

            }
            // Runs after errors too, so the error text becomes visible. A cancelled scan returns
            // before this point.
            AccessChecked = true;

        }



        private async Task<bool> CheckAccess(int nodeId)
        {
            // If no logged user is returned, reading loggedUser.Id throws and ScanNodeCode reports
            // it as an error.
            Subjectslog loggedUser = await Subjectslog.FindLoggedUser();

            // The timestamp is the device's local time in a 24-hour year-month-day
            // hour:minute:second format.
            EventslogAccess eventslogAccess = await CloudController.CloudRequest<EventslogAccess>(
                $"{Globals.ApiUrl}Badgeslog/AccessBySubjectslogid?nodeslogid={nodeId}&subjectslogid={loggedUser.Id}&timestamp={DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}",
                HttpMethod.Get);
            BadgeslogAccessResult = eventslogAccess;
            // A null count means no limit: null or 3 is valid, and 0 or below is invalid.
            AccessCountValid = BadgeslogAccessResult.RemainingAccessCount == null || BadgeslogAccessResult.RemainingAccessCount.Value > 0;
            // A missing date is invalid. The date must be strictly later than the device's local
            // time, so a date equal to now fails.
            CertificateValid = BadgeslogAccessResult.CertificateStopDate.HasValue && BadgeslogAccessResult.CertificateStopDate.Value > DateTime.Now;
            ContractValid = BadgeslogAccessResult.LastContractStopDate.HasValue && BadgeslogAccessResult.LastContractStopDate.Value > DateTime.Now;
            // A null amount counts as paid here, as does any value of zero or less.
            UnpayedAmountValid = BadgeslogAccessResult.UnpayedAmount == null || BadgeslogAccessResult.UnpayedAmount <= 0;
            // Only result id 2701 grants access, whatever the individual checks show.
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

        public ICommand ScanNodeCommand
        {
            get
            {
                // Each read of the property builds a new Command around the same method.
                return new Command(() =>
                 {
                     // Fire-and-forget. ScanNodeCode catches its own exceptions.
                     ScanNodeCode();
                 });
            }
        }

    }
}
