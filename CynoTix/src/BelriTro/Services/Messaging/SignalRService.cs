/*
 * Keeps one SignalR hub connection per instance for a subject and uses it in both directions. Init
 * or ConnectIxreLioAsync builds and starts the connection and registers the handlers; until then,
 * the sending methods hit a null connection and only report the exception. Outgoing calls
 * serialize a SignalREventArgs to compact JSON for a hub method, or ask the hub for a
 * VideoCallInfo. Incoming clientEvent messages are re-raised through SignalREvent, and some types
 * trigger remote resyncs. actionEvent messages drive instant messages, measure start and stop,
 * video call state, sync and local notifications, and requestSignature opens a signature page on
 * the UI thread.
 */
using System;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using BelriTro.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IxreLio.Models;
using CynoTix.Services;
using CynoTix.Views;
using CynoTix.Services.Bluetooth;
using System.Diagnostics;
using CynoTix;
using CynoTix.Models.BelriTro;
using BelriTro.Models;
using CynoTix.Models;

namespace BelriTro.Services.Messaging
{
    public class SignalRService
    {
        /// <summary>
        /// True only while Init is awaiting the connection; the Closed handler also clears it.
        /// </summary>
        public bool IsBusy { get; private set;}

        //IxreLio
        HubConnection _connectionIxreLio;

        /// <summary>
        /// Raised from the hub's receive callback for every clientEvent, after a MeasureRead
        /// payload has been converted, so handlers may run off the UI thread.
        /// </summary>
        public event EventHandler<SignalREventArgs> SignalREvent;

        public SignalRService()
        {
        }

        public async Task NotificateMeasureError(string sourceUserId, string destUserId, string error)
        {
            // Nothing is sent without a destination, and the error string is used as the payload
            // unchanged.
            if (!string.IsNullOrEmpty(destUserId))
            {
                await NotificateClientEvent(new SignalREventArgs
                {
                    Payload = error,
                    SourceSubjectslogid = sourceUserId,
                    DestSubjectslogid = destUserId,
                    Type = SignalREventType.MeasureError
                });
            }
        }
        public async Task NotificateMeasureRead(MeasuresLog measure, string sourceUserId, string destUserId, SignalREventType eventType = SignalREventType.MeasureRead)
        {
            if (!string.IsNullOrEmpty(destUserId))
            {
                // Runs before the measure is serialized as the payload. The clientEvent handler
                // calls ReadJsonFields after turning such a payload back into a MeasuresLog.
                measure.WriteJsonFields();

                await NotificateClientEvent(new SignalREventArgs
                {
                    Payload = measure,
                    SourceSubjectslogid = sourceUserId,
                    DestSubjectslogid = destUserId,
                    Type = eventType
                });

                try
                {
                    // If the page on top of the navigation stack is a video call or self-check
                    // page, it receives the measure directly. Any failure here, such as a main
                    // page that is not a NavigationPage, is ignored.
                    if ((Xamarin.Forms.Application.Current.MainPage as  NavigationPage).CurrentPage.GetType() == typeof(VideoCallPage))
                        ((Application.Current.MainPage as NavigationPage).CurrentPage as VideoCallPage).UpdateMeasure(measure);
                    else if ((Xamarin.Forms.Application.Current.MainPage as NavigationPage).CurrentPage.GetType() == typeof(SelfCheckPage))
                        ((Application.Current.MainPage as NavigationPage).CurrentPage as SelfCheckPage).UpdateMeasure(measure);
                }
                catch { }
            }

            // The over-range notification runs whether or not a destination was given.
            if (measure.OverRange)
            {
                await measure.NotificateMeasureOverRangeEvent();
            }
        }

        /// <summary>
        /// Silently drops the event when not connected; it is not queued for later, and before
        /// ConnectIxreLioAsync the null connection is caught and reported.
        /// </summary>
        public async Task NotificateClientEvent(SignalREventArgs clientEvent)
        {
            try
            {
                if (_connectionIxreLio.State != HubConnectionState.Connected)
                    return;

                // Formatting.None produces single-line JSON, and the hub receives it as a string,
                // not as a structured object.
                var msg = JObject.FromObject(clientEvent).ToString(Newtonsoft.Json.Formatting.None);
                
                await _connectionIxreLio.InvokeAsync("ClientEvent", msg);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
        }

        /// <summary>
        /// Same connection check and error handling as NotificateClientEvent, but the message goes
        /// to the hub method ActionEvent.
        /// </summary>
        public async Task RequestActionEvent(SignalREventArgs actionEvent)
        {
            try
            {
                if (_connectionIxreLio.State != HubConnectionState.Connected)
                    return;

                var msg = JObject.FromObject(actionEvent).ToString(Newtonsoft.Json.Formatting.None);
                await _connectionIxreLio.InvokeAsync("ActionEvent", msg);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
        }

        /// <summary>
        /// Returns the hub's VideoCallInfo, or null after reporting any failure, including a call
        /// made before the connection exists, so callers must check for null.
        /// </summary>
        public async Task<VideoCallInfo> StartVideoCall(VideoCallDestType destType, string dest, VideoCallDestType sourceType, string source)
        {
            try
            {
                return await _connectionIxreLio.InvokeAsync<VideoCallInfo>("StartVideoCall", destType, dest, sourceType, source);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }

            return null;
        }

        /// <summary>
        /// Same null-on-failure behaviour as StartVideoCall.
        /// </summary>
        public async Task<VideoCallInfo> AcceptVideoCall(Guid videoCallId)
        {
            try
            {
                return await _connectionIxreLio.InvokeAsync<VideoCallInfo>("AcceptVideoCall", videoCallId);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }

            return null;
        }

        /// <summary>
        /// Same null-on-failure behaviour as StartVideoCall.
        /// </summary>
        public async Task<VideoCallInfo> DropVideoCall(Guid videoCallId)
        {
            try
            {
                return await _connectionIxreLio.InvokeAsync<VideoCallInfo>("DropVideoCall", videoCallId);
            }
            catch (Exception ex)
            {
                Globals.ManageException(ex);
            }

            return null;
        }

        public async Task ConnectIxreLioAsync(Subjectslog subjectslog)
        {
            try
            {
                // Both the user and subjectsLogId query values take the trimmed subject id, and
                // notificationUser takes the result of GetDoctor. With automatic reconnect, Closed
                // fires only after the retries give up or the connection is stopped.
                _connectionIxreLio = new HubConnectionBuilder()
                        .AddNewtonsoftJsonProtocol()
                        .WithAutomaticReconnect()
                    .WithUrl(Globals.SignalRUrl + "eventslogHub?user=" + subjectslog.Id.Trim() + "&subjectsLogId=" + subjectslog.Id.Trim() + "&notificationUser=" + subjectslog.GetDoctor(), opts =>
                    {
                        opts.HttpMessageHandlerFactory = message =>
                        {
                            if (message is HttpClientHandler clientHandler)
                            {
                                // The added callback accepts the server certificate only when the
                                // platform reported no SSL policy errors.
                                clientHandler.ServerCertificateCustomValidationCallback += (
                                    HttpRequestMessage sender,
                                    X509Certificate2 certificate,
                                    X509Chain chain,
                                    SslPolicyErrors sslPolicyErrors
                                ) =>
                                    sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                            }

                            return message;
                        };



                    })
                    .Build()
            ;
                // Attached before starting, so IsBusy is cleared whenever this connection finally
                // closes.
                _connectionIxreLio.Closed += ConnectionIxreLio_Closed;

                // If StartAsync throws, none of the handlers below are registered, and the
                // exception goes to ManageException.
                await _connectionIxreLio.StartAsync();

                //Handlers
                _connectionIxreLio.On<string>("clientEvent", eventArgsString =>
                {
                    // Payload deserializes as a JObject; a measure's payload is turned into a MeasuresLog.
                    var e = JObject.Parse(eventArgsString).ToObject<SignalREventArgs>();
                    
                    //Type
                    if (e.Type == SignalREventType.MeasureRead && e.Payload is JObject measurePayload)
                    {
                        // Only MeasureRead gets a typed payload; every other type keeps the raw
                        // JObject.
                        e.Payload = measurePayload.ToObject<MeasuresLog>();
                        ((MeasuresLog)e.Payload).ReadJsonFields();
                    }


                    //Recall events
                    SignalREvent?.Invoke(this, e);

                    //Events
                    switch (e.Type)
                    {
                        case SignalREventType.MeasuresLimitsUpdated:
                            // These three types resync the matching local data from the remote
                            // side, with the arguments shown.
                            MeasuresLimits.SyncRemote(null, true);
                            break;

                        case SignalREventType.WarningUpdated:
                            TaskSchedules.SyncRemote(TaskScheduleType.Warning, null, true);
                            break;

                        case SignalREventType.MeasuresSchedulesUpdated:
                            TaskSchedules.SyncRemote(TaskScheduleType.Measure, null, true);
                            break;
                    }
                });

                _connectionIxreLio.On<string>("actionEvent", eventArgsString =>
                {
                    // Unlike clientEvent, these events are not re-raised through SignalREvent.
                    // Each case converts the payload to its own type.
                    var e = JObject.Parse(eventArgsString).ToObject<SignalREventArgs>();

                    switch (e.Type)
                    {
                        case SignalREventType.InstantMessage:
                            var payloadIM = JObject.FromObject(e.Payload).ToObject<InstantMessagePayload>();
                            Globals.Ble.SendInstantMessageSubjectslogid(e.DestSubjectslogid, payloadIM);
                            break;

                        case SignalREventType.MeasureStart:
                            var payloadMS = JObject.FromObject(e.Payload).ToObject<MeasureMessagePayload>();
                            // Monitor and Background pick one of four paths: background monitor,
                            // foreground monitor by measure config id, background single measure,
                            // or foreground single measure.
                            if (payloadMS.Monitor)
                            {
                                if (payloadMS.Background)
                                    BleBackgroundTasks.StartMeasureMonitor(payloadMS, e.DestSubjectslogid, e.SourceSubjectslogid);
                                else
                                    Globals.StartMeasureMonitor(CynoTix.Services.AppConfig.MeasureConfig.ById(payloadMS.MeasureId), e.DestSubjectslogid, e.SourceSubjectslogid);
                            }
                            else
                            {
                                if (payloadMS.Background)
                                    BleBackgroundTasks.StartMeasure(payloadMS, e.DestSubjectslogid, e.SourceSubjectslogid);
                                else
                                    Globals.StartMeasure(e.DestSubjectslogid, e.SourceSubjectslogid);
                            }
                            break;

                        case SignalREventType.MeasureEnd:
                            var payloadME = JObject.FromObject(e.Payload).ToObject<MeasureMessagePayload>();
                            // The same four-way choice for stopping; the foreground stops take
                            // only the source id.
                            if (payloadME.Monitor)
                            {
                                if (payloadME.Background)
                                    BleBackgroundTasks.StopMeasureMonitor(e.DestSubjectslogid, e.SourceSubjectslogid);
                                else
                                    Globals.StopMeasureMonitor(e.SourceSubjectslogid);
                            }
                            else
                            {
                                if (payloadME.Background)
                                    BleBackgroundTasks.StopMeasure(e.DestSubjectslogid, e.SourceSubjectslogid);
                                else
                                    Globals.StopMeasure(e.SourceSubjectslogid);
                            }
                            break;

                        case SignalREventType.IncomingVideoCall:
                            var vcIncoming = JObject.FromObject(e.Payload).ToObject<VideoCallInfo>();
                            Globals.IncomingVideoCall(vcIncoming);
                            break;

                        case SignalREventType.DroppedVideoCall:
                            var vcDropped = JObject.FromObject(e.Payload).ToObject<VideoCallInfo>();
                            Globals.DroppedVideoCall(vcDropped);
                            break;

                        case SignalREventType.AcceptedVideoCall:
                            var vcAccepted = JObject.FromObject(e.Payload).ToObject<VideoCallInfo>();
                            Globals.AcceptedVideoCall(vcAccepted);
                            break;

                        case SignalREventType.SyncRequest:
                            Globals.SyncRemote();
                            break;

                        case SignalREventType.NotificationMessage:
                            // Shows the payload text as a local notification. Id, title and
                            // returning data are fixed, so every such notification carries the
                            // same id.
                            var notification = new Plugin.LocalNotification.NotificationRequest
                            {
                                NotificationId = 101,
                                Title = "SignalR Local Notification",
                                Description = e.Payload.ToString(),
                                ReturningData = "Dummy data",
                            };

                            Plugin.LocalNotification.LocalNotificationCenter.Current.Show(notification);
                            break;

                        default:
                            break;

                    }

                });
                _connectionIxreLio.On<SignatureRequest>("requestSignature", (signatureRequest) =>
                {
                    // The page is built and pushed on the main thread, and any failure is only
                    // written to the console.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            var page = new SignaturePage(signatureRequest);
                            (Xamarin.Forms.Application.Current.MainPage as NavigationPage).PushAsync(page);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"---- Eccezione: {ex.Message} \n {ex.StackTrace}");
                        }
                    });
                });
            }catch (Exception ex)
            {
                Globals.ManageException(ex);
            }
        }

        Task ConnectionAdvanced_Closed(Exception arg)
        {
            this.IsBusy = false;
            return Task.CompletedTask;
        }

        Task ConnectionIxreLio_Closed(Exception arg)
        {
            this.IsBusy = false;
            return Task.CompletedTask;
        }

        /// <summary>
        /// async void: callers cannot await it, and exceptions are handled only inside
        /// ConnectIxreLioAsync.
        /// </summary>
        public async void Init(Subjectslog subjectslog)
        {
            // IsBusy covers the whole connect attempt. Because ConnectIxreLioAsync catches its own
            // errors, the reset after it always runs.
            this.IsBusy = true;
            
            await ConnectIxreLioAsync(subjectslog);

            this.IsBusy = false;
        }
    }
}
