/*
 * Drives a settings screen that lists the BLE devices held in Globals.Ble.DevicesLogMap. Each
 * device is paired with the person (Subjectslog) whose Id2 matches its CurrentSubjectslogId2. The
 * screen runs per-device actions: delete, factory reset, storage wipe, proximity flag, person
 * association, connect/listen and an over-the-air firmware update. Every command first stores its
 * parameter in the shared deviceSelected field, then starts an async method without awaiting it,
 * and those methods keep reading that field after each await. Operations that save the device
 * record call InitData to rebuild DevicesList and Subjectslogs from scratch. A firmware update is
 * finished by the progress event handler, after UpdateDfuAsync has already returned.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Acr.UserDialogs;

using BelriTro.ViewModels;
using BelriTro.Models;
using BelriTro.Services.Cloud;
using IxreLio.Models;
using CynoTix.assets.resources;
using BelriTro.Helpers;
using BelriTro.Services.Nordic;
using Laerdal.Dfu.Enums;

namespace CynoTix.ViewModels
{
    class SettingsDevicesViewModel : BaseViewModel
    {
        /// <summary>
        /// Device the last command was invoked for. Every command sets it before starting its
        /// operation, and the operation reads the field itself rather than a local copy.
        /// </summary>
        public DevicesLog deviceSelected;

        public ObservableCollection<DevicesLog> DevicesList { get; } = new ObservableCollection<DevicesLog>();

        /// <summary>
        /// Shared by SubjectslogsSelecting and DfuUpdating, so whichever was set last decides the
        /// value; for example, a finished update sets it false even while the person picker is
        /// open.
        /// </summary>
        bool _blockUI = false;
        public bool BlockUI
        {
            get => _blockUI;
            set => SetProperty(ref _blockUI, value);
        }


        bool _subjectslogsSelecting = false;
        public bool SubjectslogsSelecting
        {
            get => _subjectslogsSelecting;
            set {
                // Sets BlockUI too, so the UI is blocked exactly while a person is being chosen.
                BlockUI = value;
                this.SetProperty(ref _subjectslogsSelecting, value);
            }
        }
        Subjectslog _subjectslogSelected;
        public Subjectslog SubjectslogSelected
        {
            get => _subjectslogSelected;
            // Only a non-null choice closes the picker and saves the association. AssociateUser is
            // started without being awaited, so the setter returns before the record is saved.
            set {
                SetProperty(ref _subjectslogSelected, value);
                if(value != null)
                {
                    SubjectslogsSelecting = false;
                    this.AssociateUser();
                }
            }
        }

        private ObservableCollection<Subjectslog> _subjectslogs;
        public ObservableCollection<Subjectslog> Subjectslogs
        {
            get
            {
                return this._subjectslogs;
            }
            set
            {
                this.SetProperty(ref this._subjectslogs, value, "Subjectslogs");
            }
        }


        public override void OnAppearing()
        {

            // InitData is not awaited, so OnAppearing returns before the lists are filled; they
            // fill in once the loads finish.
            InitData();
        }
        private async Task InitData()
        {
            // Cleared first so each call rebuilds the list from the map rather than appending to
            // the rows already shown.
            DevicesList.Clear();

            List<Subjectslog> subjectslogs = await Subjectslog.GetAll();
            // The picker collection is sorted by FullName, while the unsorted list is still used
            // below for the Id2 lookups.
            this.Subjectslogs = new ObservableCollection<Subjectslog>(subjectslogs.OrderBy(sl => sl.FullName).ToList());

            foreach (DevicesLog devicesLog in Globals.Ble.DevicesLogMap.Values)
            {
                // Find returns null when no person has a matching Id2, which leaves the device
                // without a linked person.
                devicesLog.CurrentSubjectslog = subjectslogs.Find(sl => sl.Id2 == devicesLog.CurrentSubjectslogId2);
                DevicesList.Add(devicesLog);
            }
        }

        private async Task DeleteDevice()
        {
            try
            {
                bool confirmation = await UserDialogs.Instance.ConfirmAsync("Confermi la cancellazione del device " + deviceSelected.Name1 + "?");
                if (!confirmation) return;
                UserDialogs.Instance.ShowLoading();
                // The BLE layer drops the device before its stored record is deleted. If either
                // call throws, the catch reports an error and the row stays in DevicesList.
                await Globals.Ble.RemoveDevice(deviceSelected.Id);
                await deviceSelected.Delete();

                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(Languages.device_deleted);

                // Runs only after the user dismisses the success alert. An exception here also
                // lands in the catch, and RemoveDeviceFromList is then skipped.
                await DevicesLogDevicesActions.AssignDevice(deviceSelected, DevicesActions.DISABILITAZIONE);
                RemoveDeviceFromList(deviceSelected.Id);
            }
            catch (Exception ex)
            {
                // Any failure along the way lands here, and the loading indicator shown before it
                // is hidden on this path too.
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(Languages.device_deletion_error_check_that_the_device_is_not_measuring_or_synchronizing);
            }
        }
        
        private async Task FactoryReset()
        {
            bool confirmation = await UserDialogs.Instance.ConfirmAsync("Confermi il reset del device " + deviceSelected.Name1 + "?");
            if (!confirmation) return;

            bool completedOk = false;
            UserDialogs.Instance.ShowLoading();
            try
            {
                // When the device is out of range this only raises an OperationError notification,
                // and the reset is still attempted below.
                if (!deviceSelected.IsFoundInRange)
                {
                    this.OnPropertyChanged("OperationError");
                }
                // An exception from the reset is swallowed by the empty catch, leaving completedOk
                // false so the error alert is shown.
                completedOk = await deviceSelected.APDevice.ResetDeviceAsync();
            }
            catch (Exception) { }
            UserDialogs.Instance.HideLoading();

            if (completedOk)
            {
                await UserDialogs.Instance.AlertAsync(Languages.device_reset);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(Languages.device_reset_error_check_that_the_device_is_not_measuring_or_synchronizing);
            }
        }
        private async Task DeviceConnect()
        {
            await deviceSelected.APDevice.ConnectAsync();
        }
        private async Task DeviceListen()
        {
            await deviceSelected.APDevice.OnConnected();
        }
        private async Task DataReset()
        {
            bool confirmation = await UserDialogs.Instance.ConfirmAsync("Confermi cancellazione dati del device " + deviceSelected.Name1 + "?");
            if (!confirmation) return;

            // Checked before the loading indicator appears, so an out-of-range device ends with
            // only an alert and no device call.
            if (!deviceSelected.IsFoundInRange)
            {
                await UserDialogs.Instance.AlertAsync(Languages.error_during_operation_check_that_the_device_is_not_measuring_or_synchronizing);
                return;
            }

            UserDialogs.Instance.ShowLoading();
            bool completedOk = await deviceSelected.APDevice.ClearStorageAsync();
            UserDialogs.Instance.HideLoading();

            // A false result from the device shows the generic operation error instead of the
            // storage-emptied message.
            if (!completedOk)
            {
                await UserDialogs.Instance.AlertAsync(Languages.error_during_operation_check_that_the_device_is_not_measuring_or_synchronizing);
                return;
            }

            await UserDialogs.Instance.AlertAsync(Languages.device_storage_emptied);
        }

        void RemoveDeviceFromList(Guid deviceId)
        {
            // Single throws when no row, or more than one row, has this Id, so the list must hold
            // exactly one entry per device.
            DevicesList.Remove(
                DevicesList.Where(item => item.Id == deviceId).Single()
            );
        }

        private async Task ProximityFlagAsync(bool enabled)
        {
            try
            {
                if (!deviceSelected.IsFoundInRange)
                {
                    await UserDialogs.Instance.AlertAsync(Languages.error_during_operation_check_that_the_device_is_not_measuring_or_synchronizing);
                    return;
                }
                UserDialogs.Instance.ShowLoading();
                bool setResult = await deviceSelected.APDevice.SetProximityFlagAsync(enabled);

                // The flag is stored and saved whatever setResult is, and only the alert differs;
                // InitData then reloads the list so the row shows the saved record.
                deviceSelected.ProximityEnabled = enabled;
                await deviceSelected.Update();
                await InitData();

                UserDialogs.Instance.HideLoading();
                if (setResult)
                {
                    await UserDialogs.Instance.AlertAsync(Languages.proximity_enabled);
                }
                else
                {
                    await UserDialogs.Instance.AlertAsync(Languages.proximity_enable_error_check_that_the_device_is_not_measuring_or_synchronizing);
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                await UserDialogs.Instance.AlertAsync(Languages.error_during_operation_check_that_the_device_is_not_measuring_or_synchronizing);
            }
        }

        /// <summary>
        /// Expects SubjectslogSelected to be non-null, which the setter ensures before calling
        /// this. Both the object and its Id2 are copied because InitData relinks people by Id2
        /// after Update has saved it.
        /// </summary>
        private async Task AssociateUser()
        {
            UserDialogs.Instance.ShowLoading();
            deviceSelected.CurrentSubjectslog = SubjectslogSelected;
            deviceSelected.CurrentSubjectslogId2 = SubjectslogSelected.Id2;
            await deviceSelected.Update();
            await this.InitData();
            UserDialogs.Instance.HideLoading();
        }

        public void Navigate(string dest)
        {
            // Navigation is only signalled as a property-change named "Navigate" followed by dest
            // as returned by DataFunctions.UppercaseFirst; nothing is navigated here.
            this.OnPropertyChanged("Navigate" + DataFunctions.UppercaseFirst(dest));
        }

        /// <summary>
        /// Each getter returns a new Command. Cancelling only closes the picker, and through that
        /// setter it also clears BlockUI.
        /// </summary>
        public ICommand UndoSelectSubjectslogCommand =>
                  new Command(item =>
                  {
                      this.SubjectslogsSelecting = false;
                  });

        public ICommand DeleteCommand =>
            new Command(item => {
                this.deviceSelected = (item as DevicesLog);
                // The operation starts unawaited, so the command returns at once and a later
                // command can change deviceSelected while this one is still running.
                DeleteDevice();
            });
        public ICommand FactoryResetCommand =>
            new Command(item =>
            {
                this.deviceSelected = (item as DevicesLog);
                FactoryReset();
            });
        public ICommand AssociateUserCommand =>
            new Command(item =>
            {
                this.deviceSelected = (item as DevicesLog);
                // Setting null does not start AssociateUser, because the setter acts only on
                // non-null values. Opening the picker then blocks the UI until a person is chosen
                // or the choice is cancelled.
                this.SubjectslogSelected = null;
                this.SubjectslogsSelecting = true;
            });
        public ICommand DataResetCommand =>
            new Command(item =>
            {
                this.deviceSelected = (item as DevicesLog);
                DataReset();
            });
        public ICommand EnableProximityCommand =>
            new Command(item =>
            {
                this.deviceSelected = (item as DevicesLog);
                ProximityFlagAsync(true);
            });
        public ICommand DisableProximityCommand =>
            new Command(item =>
            {
                this.deviceSelected = (item as DevicesLog);
                ProximityFlagAsync(false);
            });
        public ICommand ConnectCommand =>
            new Command(item =>
            {
                this.deviceSelected = (item as DevicesLog);
                DeviceConnect();
            });
        public ICommand ListenCommand =>
            new Command(item =>
            {
                this.deviceSelected = (item as DevicesLog);
                DeviceListen();
            });
        public ICommand CreateBleLog =>
           new Command(item =>
           {
               // Only records the device; no operation is started.
               this.deviceSelected = (item as DevicesLog);
           });

        //OTA Update
        public ICommand FirmwareUpdateCommand =>
           new Command(async item =>
           {
               // Uses a direct cast where the other commands use as, so a parameter of another
               // type throws here instead of giving null.
               this.deviceSelected = (DevicesLog)item;
               bool confirmation = await UserDialogs.Instance.ConfirmAsync("Confermi aggiornamento firmware del device " + deviceSelected.Name1 + "?");
               if (confirmation)
               {
                   string result = await this.UpdateDfuAsync();
                   // UpdateDfuAsync returns the literal "ok" when the update was started, and the
                   // exception message otherwise. That message is appended to the localized
                   // failure text.
                   if (!result.Equals("ok"))
                   {
                       await UserDialogs.Instance.AlertAsync(Languages.unable_to_update_firmware + result, Languages.attention);
                   }
               }
           });

        bool _dfuUpdating = false;
        public bool DfuUpdating
        {
            get => _dfuUpdating;
            set
            {
                // Sets BlockUI too, so the UI stays blocked for as long as the update is running.
                BlockUI = value;
                this.SetProperty(ref _dfuUpdating, value);
            }
        }
        /// <summary>
        /// Text shown for the update: "Init" at start, then whatever the progress handler sets.
        /// </summary>
        string _dfuStatus;
        public string DfuStatus
        {
            get => _dfuStatus;
            set => SetProperty(ref _dfuStatus, value);
        }
        /// <summary>
        /// Fraction from 0 to 1, derived from the percentage carried by Uploading events.
        /// </summary>
        float _dfuProgress;
        public float DfuProgress
        {
            get => _dfuProgress;
            set => SetProperty(ref _dfuProgress, value);
        }
        public async Task<string> UpdateDfuAsync()
        {
            try
            {
                // Each failed precondition is thrown with a localized message, which the catch
                // returns as the result string.
                string lastVersion = await deviceSelected.LastFirmwareVersion();
                if (lastVersion == null)
                {
                    throw new Exception(Languages.generic_error);
                }
                if (!Globals.Ble.DevicesLogMap[deviceSelected.Id].IsFoundInRange)
                {
                    throw new Exception(Languages.device_not_found_in_range);
                }
                if (Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.IsBleBusy)
                {
                    throw new Exception(Languages.device_busy);
                }
                // Set before connecting, so it is already true if the connection fails; the catch
                // clears it again.
                Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.Communicating = true;
                bool connectionResult = await Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.ConnectAsync();
                if (!connectionResult)
                {
                    throw new Exception(Languages.device_connection_error);
                }
                DfuUpdating = true;
                DfuStatus = "Init";
                // The handler is attached before the update is started so that no early event is
                // missed. Returning "ok" means only that the update began; completion or failure
                // arrives later through BleDfuProgressEvent.
                Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.DfuProgressEvent += this.BleDfuProgressEvent;
                await Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.UpdateDfuAsync(lastVersion);
                return "ok";
            }
            catch (Exception ex)
            {
                // Clears the flags set above, whichever step failed, logs through
                // Globals.ManageException and hands the message back to FirmwareUpdateCommand.
                Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.Communicating = false;
                DfuUpdating = false;
                Globals.ManageException(ex);
                return ex.Message;
            }
        }

        private async void BleDfuProgressEvent(object sender, DfuEvent e)
        {
            // On completion it clears both flags and shows the success alert without waiting for
            // it to be dismissed. It then drops the old APDevice, lets Globals.Ble.InitDevice set
            // the record up again and reloads the list.
            if(e.Event == DfuState.DfuCompleted)
            {
                DfuUpdating = false;
                Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.Communicating = false;
                UserDialogs.Instance.AlertAsync(Languages.update_successfully_completed, Languages.firmware_update);
                Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice = null;
                await Globals.Ble.InitDevice(Globals.Ble.DevicesLogMap[deviceSelected.Id]);
                await InitData();
            }
            else if (e.Event == DfuState.DeviceConnecting)
            {
                DfuStatus = e.Message;
            }
            else if (e.Event == DfuState.Uploading)
            {
                // For example, a Progress of 42 sets DfuStatus to "42%" and DfuProgress to 0.42.
                DfuStatus = e.Progress + "%";
                DfuProgress = ((float)e.Progress) / 100;
            }
            else if (e.Event == DfuState.DfuFailed || e.Event == DfuState.Error)
            {
                // Failure clears both flags like completion does, waits for the error alert to be
                // dismissed, then shows the state name as the status.
                DfuUpdating = false;
                Globals.Ble.DevicesLogMap[deviceSelected.Id].APDevice.Communicating = false;
                await UserDialogs.Instance.AlertAsync(Languages.error_during_update + e.Message, Languages.firmware_update);
                DfuStatus = e.Event.ToString();
            }
            else
            {
                // Any other state is shown by its enum name.
                DfuStatus = e.Event.ToString();
            }
        }
    }
}
