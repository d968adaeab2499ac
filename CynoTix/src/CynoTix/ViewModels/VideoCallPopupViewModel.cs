/*
 * Prepares the popup for an incoming or outgoing video call. OnAppearing sets the direction and
 * label and starts the matching audio. The three buttons reach the view as property-change
 * notifications named after their commands.
 */
using CynoTix.Services.MediaPlayer;
using BelriTro.ViewModels;
using BelriTro.Services.Messaging;
using IxreLio.Models;
using System.Windows.Input;
using Xamarin.Forms;

namespace CynoTix.ViewModels
{
    internal class VideoCallPopupViewModel : BaseViewModel
    {
        //Dichiarazione variabili locali
        private bool _incomingCall;
        private string _messageLabel;

        //Definizione metodi per la manipolazione delle binding variables
        public bool IncomingCall
        {
            get => _incomingCall;
            set => SetProperty(ref _incomingCall, value);
        }
        public string MessageLabel
        {
            get => _messageLabel;
            set => SetProperty(ref _messageLabel, value);
        }

        //Definizione degli eventi
        public async void OnAppearing(bool incomingCall, VideoCallDestType destType, string dest, VideoCallDestType sourceType, string source)
        {
            IncomingCall = incomingCall;
            MessageLabel = IncomingCall ? "Videochiamata in entrata..." : "Avvio videochiamata...";
            // For an outgoing call the logged user is looked up before the idle audio starts; an
            // incoming call starts its ring audio at once.
            if (!_incomingCall)
            {
                await Subjectslog.FindLoggedUser();
                AudioPlayerService.StartIdleCallAudio();
            }
            else
            {
                AudioPlayerService.StartIncomingCallAudio();
            }
        }

        /// <summary>
        /// Left empty, so the base class OnDisappearing does not run.
        /// </summary>
        public override void OnDisappearing()
        {
        }

        //I metodi...Command sono quelli che effettivamente vengono catturati per la gestione dei comandi
        public ICommand DismissCommand => new Command(item =>
        {
            // Each command raises a notification with its own name, which lets a PropertyChanged
            // listener tell which button was pressed.
            OnPropertyChanged("DismissCommand");
        });
        public ICommand RejectCommand => new Command(item =>
        {
            OnPropertyChanged("RejectCommand");
        });
        public ICommand AcceptCommand => new Command(item =>
        {
            OnPropertyChanged("AcceptCommand");
        });
    }
}
