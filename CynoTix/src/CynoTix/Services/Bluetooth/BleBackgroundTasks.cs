/*
 * Runs measurements started remotely on the first device in the BLE device map and forwards each
 * reading over SignalR. StartMeasure begins a timed run that a one-second timer stops once four
 * key measures have arrived, or after the timeout. StartMeasureMonitor streams readings until
 * StopMeasureMonitor is called. All state is static and shared by both modes, and the single
 * measuring flag allows only one run at a time. The stored ids address notifications sent later,
 * and every guard failure is reported back as a measure error.
 */
using BelriTro.Services.Bluetooth.Devices;
using BelriTro.Models;
using BelriTro.Services.Bluetooth;
using BelriTro.Services.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CynoTix.Services.Bluetooth
{
    public class BleBackgroundTasks
    {
        private static string _subjectslogid;
        private static string _notificationUserid;
        private static MeasureMessagePayload _measureMessage;
        private static DevicesLog _devicesLog;
        /// <summary>
        /// Number of readings per measure id in the current timed run, reset at each StartMeasure.
        /// </summary>
        private static Dictionary<byte, int> _measuringMeasuresCount;
        /// <summary>
        /// Seconds elapsed in the timed run, incremented by the timer.
        /// </summary>
        private static int _measuringProgress;

        private static bool _measuring = false;
        /// <summary>
        /// Timeout of the timed run, in seconds.
        /// </summary>
        private static int _measureCountdown = 60; // seconds
        /// <summary>
        /// Minimum seconds that must elapse before the run can end early.
        /// </summary>
        private static int _measureMinSeconds = 5; // seconds

        /// <summary>
        /// Ferma la misurazione
        /// </summary>
        public static async Task StopMeasure(string subjectslogid, string notificationUserid)
        {
            // StopReadingMeasures takes no arguments, so the ids are stored first. This overwrites
            // the ids recorded by the start.
            _subjectslogid = subjectslogid;
            _notificationUserid = notificationUserid;
            await StopReadingMeasures();
        }

        public static async Task StopReadingMeasures()
        {
            // When nothing is running, the error is addressed to the most recently stored ids.
            if (!_measuring)
            {
                await Globals.SignalR.NotificateMeasureError(_subjectslogid, _notificationUserid, "Nessuna misurazione in corso");
                return;
            }
            // The flag is cleared and the handler is detached before the device stop is awaited. A
            // second call then reports an error, and the timer ends on its next tick.
            _measuring = false;
            Globals.Ble.BleEvent -= OnBleEventMeasureBackground;
            try
            {
                await _devicesLog.APDevice.MeasureStopAsync();
                await Globals.SignalR.NotificateClientEvent(new SignalREventArgs
                {
                    Payload = _measureMessage,
                    SourceSubjectslogid = _subjectslogid,
                    DestSubjectslogid = _notificationUserid,
                    Type = SignalREventType.MeasureEnd
                });
            }
            catch(Exception e)
            {
                Globals.ManageException(e);
            }
        }

        /// <summary>
        /// Controlla il numero della misure
        /// </summary>
        private static bool CheckMeasuresProgress()
        {
            // Ids 4, 10, 17 and 12 are heartrate, systolicpressure, saturation and temperature in
            // MeasureConfig.MeasuresConfig. Each must have arrived at least once, and progress
            // must exceed 5. For example, if all four arrive by second 3, the run stops at tick 6.
            if (_measuringMeasuresCount.ContainsKey(4)
                && _measuringMeasuresCount.ContainsKey(10)
                && _measuringMeasuresCount.ContainsKey(17)
                && _measuringMeasuresCount.ContainsKey(12)
                && _measuringProgress > _measureMinSeconds)
            {
                // The stop is not awaited because the timer callback is synchronous. Returning
                // false ends the timer.
                _ = StopReadingMeasures(); // tutti i valori arrivati
                return false;
            }

            // With no early stop, the run ends at tick 60.
            if (_measuringProgress >= _measureCountdown)
            {
                _ = StopReadingMeasures(); // timeout raggiunto
                return false;
            }
            return true;
        }

        private static void StartTimerMeasuring()
        {
            int second = 1;
            _measuringProgress = 0;
            // The timer repeats while the callback returns true. If the flag is already false, the
            // check is short-circuited, so a manual stop ends the timer without a second stop
            // call.
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromSeconds(second), () =>
            {
                _measuringProgress++;
                return _measuring && CheckMeasuresProgress();
            });
        }


        public static async Task StartMeasure(MeasureMessagePayload measureMessage, string subjectslogid, string notificationUserid)
        {
            try
            {
                // Guards run in order. Each one sends its own error and returns, leaving the state
                // unchanged.
                if (_measuring)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Misurazione in corso");
                    return;
                }

                if (Globals.Ble.DevicesLogMap == null || Globals.Ble.DevicesLogMap.Count == 0)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Nessun device associato per effettuare la misurazione");
                    return;
                }

                // The device taken is the first value of DevicesLogMap. Only APDeviceS7 devices
                // pass the next check.
                _devicesLog = Globals.Ble.DevicesLogMap.Values.ToList()[0];

                if (_devicesLog.APDevice is not APDeviceS7)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Tipologia device non supportata");
                    return;
                }

                if (!_devicesLog.IsFoundInRange)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Device non rilevato");
                    return;
                }

                if (_devicesLog.APDevice.IsBleBusy)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Device impegnato in un'altra operazione");
                    return;
                }

                // reset measures
                _measuringMeasuresCount = new Dictionary<byte, int>();

                if (!await _devicesLog.APDevice.MeasureStartAsync())
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Impossibile avviare la misurazione: " + Globals.Ble.GetBusyMessage(true));
                    return;
                }

                Globals.ShowLocalNotification("Misurazione", "Avviata misurazione dalla centrale operativa");

                _measureMessage = measureMessage;
                // State is set only after the device started successfully. The handler is attached
                // after MeasureStart is sent, so readings that arrive before that are not
                // forwarded.
                _measuring = true;
                _subjectslogid = subjectslogid;
                _notificationUserid = notificationUserid;

                await Globals.SignalR.NotificateClientEvent(new SignalREventArgs
                {
                    Payload = measureMessage,
                    SourceSubjectslogid = subjectslogid,
                    DestSubjectslogid = notificationUserid,
                    Type = SignalREventType.MeasureStart
                });
                Globals.Ble.BleEvent += OnBleEventMeasureBackground;

                StartTimerMeasuring();
            }
            catch (Exception e)
            {
                // Clears the flag so a failed start does not block later starts.
                _measuring = false;
                Globals.ManageException(e);
                await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Eccezione: " + e.Message);
            }
        }


        private static void OnBleEventMeasureBackground(object sender, BleEventArgs e)
        {
            if (e.Type == BleEventType.MeasureRead)
            {
                _ = Globals.SignalR.NotificateMeasureRead(e.Measure, _subjectslogid, _notificationUserid,
                    SignalREventType.MeasureRead);

                // The first reading of an id adds it with 0, and the increment then makes it 1.
                if (!_measuringMeasuresCount.ContainsKey(e.Measure.MeasuresId))
                {
                    _measuringMeasuresCount.Add(e.Measure.MeasuresId, 0);
                }

                _measuringMeasuresCount[e.Measure.MeasuresId]++;
            }
        }



        /// <summary>
        /// Uses the same guards as StartMeasure but starts the device monitor for the requested
        /// measure id. There is no count reset and no timer, so it runs until StopMeasureMonitor.
        /// </summary>
        public static async Task StartMeasureMonitor(MeasureMessagePayload measureMessage, string subjectslogid, string notificationUserid)
        {
            try
            {
                if (_measuring)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Misurazione in corso");
                    return;
                }

                if (Globals.Ble.DevicesLogMap == null || Globals.Ble.DevicesLogMap.Count == 0)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Nessun device associato per effettuare la misurazione");
                    return;
                }

                _devicesLog = Globals.Ble.DevicesLogMap.Values.ToList()[0];

                if (_devicesLog.APDevice is not APDeviceS7)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Tipologia device non supportata");
                    return;
                }

                if (!_devicesLog.IsFoundInRange)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Device non rilevato");
                    return;
                }

                if (_devicesLog.APDevice.IsBleBusy)
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Device impegnato in un'altra operazione");
                    return;
                }

                if (!await _devicesLog.APDevice.MeasureMonitorStartAsync(measureMessage.MeasureId))
                {
                    await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Impossibile avviare la misurazione: " + Globals.Ble.GetBusyMessage(true));
                    return;
                }

                // The local notification is shown only for background requests, matching the hide
                // in StopMeasureMonitor.
                if (measureMessage.Background)
                {
                    Globals.ShowLocalNotification("Misurazione", "Avviato monitor misurazione dalla centrale operativa");
                }

                _measureMessage = measureMessage;
                _measuring = true;
                _subjectslogid = subjectslogid;
                _notificationUserid = notificationUserid;

                await Globals.SignalR.NotificateClientEvent(new SignalREventArgs
                {
                    Payload = measureMessage,
                    SourceSubjectslogid = subjectslogid,
                    DestSubjectslogid = notificationUserid,
                    Type = SignalREventType.MeasureStart
                });
                Globals.Ble.BleEvent += OnBleEventMeasureMonitorBackground;
            }
            catch (Exception e)
            {
                _measuring = false;
                Globals.ManageException(e);
                await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Eccezione: " + e.Message);
            }
        }

        /// <summary>
        /// Each stop detaches only its own handler, so a monitor must be ended here and a timed run
        /// through StopReadingMeasures. The end event uses the passed ids, not the stored ones.
        /// </summary>
        public static async Task StopMeasureMonitor(string subjectslogid, string notificationUserid)
        {
            if (!_measuring)
            {
                await Globals.SignalR.NotificateMeasureError(subjectslogid, notificationUserid, "Nessuna misurazione in corso");
                return;
            }
            _measuring = false;
            Globals.Ble.BleEvent -= OnBleEventMeasureMonitorBackground;
            try
            {
                await _devicesLog.APDevice.MeasureMonitorStopAsync();
                await Globals.SignalR.NotificateClientEvent(new SignalREventArgs
                {
                    Payload = _measureMessage,
                    SourceSubjectslogid = subjectslogid,
                    DestSubjectslogid = notificationUserid,
                    Type = SignalREventType.MeasureEnd
                });
                if (_measureMessage.Background)
                {
                    Globals.HideLocalNotification();
                }
               
            }
            catch (Exception e)
            {
                Globals.ManageException(e);
            }
        }


        private static void OnBleEventMeasureMonitorBackground(object sender, BleEventArgs e)
        {
            // Forwards readings only; monitor mode keeps no counts.
            if (e.Type == BleEventType.MeasureRead)
            {
                _ = Globals.SignalR.NotificateMeasureRead(e.Measure, _subjectslogid, _notificationUserid,
                    SignalREventType.MeasureRead);
            }
        }
    }
}
