/*
 * Keeps app-wide static state and helpers: service endpoints, the configuration, database, BLE
 * controller, logger and SignalR service assigned elsewhere, plus notification, navigation,
 * permission and image utilities. Each call and measure handler moves onto the main thread with
 * Device.BeginInvokeOnMainThread. It then casts Application.Current.MainPage to NavigationPage, so
 * MainPage must be a NavigationPage when these run. The type of the page on top decides whether to
 * push a new page or forward the event to the one shown. The permission helpers share one flow:
 * return at once if granted, show an alert when a rationale is due, then request and return the
 * result.
 */
using CynoTix.Models;
using CynoTix.Models.BelriTro;
using CynoTix.Services.AppConfig;
using CynoTix.Services.Database;
using BelriTro.Services.Bluetooth;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using BelriTro.Services.Logger;
using BelriTro.Services.Messaging;
using Xamarin.Forms;
using CynoTix.ViewModels;
using CynoTix.Services.Bluetooth;
using IxreLio.Models;
using CynoTix.Views;
using Plugin.Media.Abstractions;
using CynoTix.Services.Permissions;
using Xamarin.Essentials;
using Acr.UserDialogs;
using resources = CynoTix.assets.resources;

public class Globals
{
    public static DateTime AppDate = new DateTime(2021, 12, 10);

    public static string ApiUrl = "";
    
    public static string SignalRUrl = "";

    public static string PlacesApiUrl = "https://maps.googleapis.com/maps/api/place/";

    public static string ReposUrl = "https://repos.example/";

    /// <summary>
    /// These service references stay null until assigned; SyncRemote and ManageException
    /// dereference Db, Ble and Logger without checking, so they must be set before those calls.
    /// </summary>
    public static AppConfig AppConfig;

    public static DbCynoTix Db;

    public static BleController Ble;

    public static ILogger Logger;

    public static SignalRService SignalR;

    public static SettingsAppSettings AppSettings;

    /// <summary>
    /// Null until a list is assigned, so readers have to handle the null case.
    /// </summary>
    public static List<TaskSchedules> TaskSchedules = null;

    /// <summary>
    /// Resolved once from FileSystem.AppDataDirectory, the app's private data folder;
    /// SaveImageInLocalFolder writes into its "pictures" subfolder.
    /// </summary>
    public static string ExternalAppFolder = FileSystem.AppDataDirectory;

    public const bool DEV_MODE = true;

    public const string REPORT_URL = "http://reports.example/api/v2/CynoTix/report?send=1&subjectsLogId=";

    public const string SCHEDULED_MEASURE = "ScheduledMeasure";

    public const string VIDEOCALL_NOTIFY = "VideocallNotify";

    public const string VIDEOCALL_NOTIFY_CLICKED = "VideocallNotifyClicked";

    /// <summary>
    /// Possible values of AppRedirect, with None as the starting value.
    /// </summary>
    public enum AppPageRedirect
    {
        None,
        VideoCall,
        ScheduledMeasure
    };

    public static AppPageRedirect AppRedirect = AppPageRedirect.None;

    public const long FIRST_TICK = 636818976000000000;

    public const string AGORA_KEY = "YOUR_AGORA_APP_ID";

    public static readonly string GoogleMapsKey = "YOUR_GOOGLE_MAPS_API_KEY";

    public static string SYNCFUSION_LICENSE = "YOUR_SYNCFUSION_LICENSE_KEY";


    /// <summary>
    /// Every notification uses the same id 200, so each call targets the same notification slot as
    /// earlier ones instead of adding another.
    /// </summary>
    public static void ShowLocalNotification(string title, string message)
    {
        var notification = new Plugin.LocalNotification.NotificationRequest
        {
            NotificationId = 200,
            Title = title,
            Description = message,
        };
        Plugin.LocalNotification.LocalNotificationCenter.Current.Show(notification);
    }

    /// <summary>
    /// Cancels every notification of the app, not only the one with id 200.
    /// </summary>
    public static void HideLocalNotification()
    {
        Plugin.LocalNotification.LocalNotificationCenter.Current.CancelAll();
    }

    /// <summary>
    /// Pushes a VideoCallPage only when one is not already on top, so a second incoming call while
    /// that page is shown is ignored.
    /// </summary>
    public static void IncomingVideoCall(VideoCallInfo videoCallInfo)
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            if (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType() != typeof(VideoCallPage))
            {
                var page = new VideoCallPage(SignalREventType.IncomingVideoCall, videoCallInfo);
                await ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PushAsync(page);
            }
        });
    }

    /// <summary>
    /// Acts only when a VideoCallPage is on top; otherwise the acceptance is silently dropped.
    /// </summary>
    public static void AcceptedVideoCall(VideoCallInfo videoCallInfo)
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            if (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType() == typeof(VideoCallPage))
            {
                ((VideoCallPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage).AcceptedVideoCall(videoCallInfo);

                if (videoCallInfo.WithMonitor)
                {
                    // A monitor-only background measurement with MeasureId 0, linked to the call's
                    // source and destination ids.
                    BleBackgroundTasks.StartMeasureMonitor(new MeasureMessagePayload()
                    {
                        MeasureId = 0,
                        Background = true,
                        Monitor = true

                    }, videoCallInfo.SourceId, videoCallInfo.DestId);
                }
            }
        });
    }

    /// <summary>
    /// Forwarded only when a VideoCallPage is on top, otherwise ignored.
    /// </summary>
    public static void DroppedVideoCall(VideoCallInfo videoCallInfo)
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            if (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType() == typeof(VideoCallPage))
            {
                ((VideoCallPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage).DroppedVideoCall(videoCallInfo);
            }
        });
    }

    /// <summary>
    /// If a monitor page is already on top, its monitor is stopped before the page is popped, so
    /// the old session does not keep running behind the new page. The subjects log is then loaded
    /// by id, a new MeasuresMonitorPage is pushed, and monitoring starts only after the push
    /// completes.
    /// </summary>
    public static void StartMeasureMonitor(CynoTix.Services.AppConfig.MeasureConfig measureConfig, string subjectslogid, string notificationUserid)
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            if (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType() == typeof(MeasuresMonitorPage))
            {
                var mPage = (MeasuresMonitorPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
                await ((MeasuresMonitorViewModel)mPage.BindingContext).StopMonitor();
                await ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PopAsync();
            }

            var slog = await Subjectslog.FetchById(subjectslogid);
            var page = new MeasuresMonitorPage(measureConfig, slog);
            await ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PushAsync(page);
            await ((MeasuresMonitorViewModel)page.BindingContext).StartMonitor(notificationUserid);
        });
    }

    /// <summary>
    /// Has an effect only when a MeasuresMonitorPage is on top; any other page leaves monitoring
    /// untouched.
    /// </summary>
    public static void StopMeasureMonitor(string sourceUserId)
    {
        Device.BeginInvokeOnMainThread(() =>
        {
            if (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType() == typeof(MeasuresMonitorPage))
            {
                var page = (MeasuresMonitorPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
                ((MeasuresMonitorViewModel)page.BindingContext).StopMonitor();
            }
        });
    }

    /// <summary>
    /// When a MeasuresPage is already on top, it is reused and subjectslogid is not fetched, so the
    /// measurement runs against the log that page already holds. In both cases the immediate
    /// measurement starts only after the page is in place.
    /// </summary>
    public static void StartMeasure(string subjectslogid, string notificationUserid)
    {
        Device.BeginInvokeOnMainThread(async () =>
        {
            MeasuresPage page;

            if (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType() != typeof(MeasuresPage))
            {
                var slog = await Subjectslog.FetchById(subjectslogid);
                page = new MeasuresPage(slog);
                await ((NavigationPage)Xamarin.Forms.Application.Current.MainPage).PushAsync(page);
            } else
            {
                page = (MeasuresPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
            }

            await ((MeasuresViewModel)page.BindingContext).StartImmediateMeasure(notificationUserid);
        });
    }

    /// <summary>
    /// Forwards sourceUserId to the view model only when a MeasuresPage is on top; otherwise
    /// nothing happens.
    /// </summary>
    public static void StopMeasure(string sourceUserId)
    {
        Device.BeginInvokeOnMainThread(() =>
        {
            if (((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage.GetType() == typeof(MeasuresPage))
            {
                var page = (MeasuresPage)((NavigationPage)Xamarin.Forms.Application.Current.MainPage).CurrentPage;
                ((MeasuresViewModel)page.BindingContext).StopImmediateScheduledMeasure(sourceUserId);
            }
        });
    }

    /// <summary>
    /// The database sync is awaited before Ble.SyncDevices is called, so the device sync starts
    /// only after the remote data has been synced.
    /// </summary>
    public static async Task SyncRemote()
    {
        await Db.SyncRemote();
        Ble.SyncDevices();
    }

    /// <summary>
    /// iOS gets Granted without any check or prompt. On other platforms, a granted status returns
    /// at once; otherwise the geolocation alert is shown first if a rationale is due, then the
    /// request result is returned.
    /// </summary>
    public static async Task<PermissionStatus> CheckAndRequestLocationPermission()
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return PermissionStatus.Granted;
        }

        var status = await Permissions.CheckStatusAsync<Permissions.LocationAlways>();
        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            // Prompt the user to turn on in settings
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.geolocation_required, resources.Languages.without_geolocation_the_app_cannot_work);
            return status;
        }

        if (Permissions.ShouldShowRationale<Permissions.LocationWhenInUse>())
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.geolocation_required, resources.Languages.without_geolocation_the_app_cannot_work);
        }

        status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
        return status;
    }

    /// <summary>
    /// On iOS a Denied status returns after the alert, without requesting again, because iOS does
    /// not prompt a second time. Elsewhere a rationale alert may come first, then the request
    /// result is returned.
    /// </summary>
    public static async Task<PermissionStatus> CheckAndRequestCameraPermission()
    {
        var status = await Permissions.CheckStatusAsync<Permissions.Camera>();
        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            // Prompt the user to turn on in settings
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.camera_required, resources.Languages.without_camera_the_app_cannot_work);
            return status;
        }

        if (Permissions.ShouldShowRationale<Permissions.Camera>())
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.camera_required, resources.Languages.without_camera_the_app_cannot_work);
        }

        status = await Permissions.RequestAsync<Permissions.Camera>();
        return status;
    }

    /// <summary>
    /// Same flow as the camera check, using the microphone permission and its texts.
    /// </summary>
    public static async Task<PermissionStatus> CheckAndRequestMicrophonePermission()
    {
        var status = await Permissions.CheckStatusAsync<Permissions.Microphone>();
        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.microphone_required, resources.Languages.without_microphone_the_app_cannot_work);
            return status;
        }

        if (Permissions.ShouldShowRationale<Permissions.Microphone>())
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.microphone_required, resources.Languages.without_microphone_the_app_cannot_work);
        }

        status = await Permissions.RequestAsync<Permissions.Microphone>();
        return status;
    }

    /// <summary>
    /// iOS gets Granted at once; on other platforms, check, rationale and request go through the
    /// IReadWriteStoragePermission implementation resolved from DependencyService.
    /// </summary>
    public static async Task<PermissionStatus> CheckAndRequestStoragePermission()
    {
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return PermissionStatus.Granted;
        }

        var readWritePermission = DependencyService.Get<IReadWriteStoragePermission>();

        var status = await readWritePermission.CheckStatusAsync();
        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.storage_required, resources.Languages.without_storage_the_app_cannot_work);
            return status;
        }

        if (readWritePermission.ShouldShowRationale())
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.storage_required, resources.Languages.without_storage_the_app_cannot_work);
        }

        status = await readWritePermission.RequestAsync();
        return status;
    }

    /// <summary>
    /// Only Android 12 and later reach the platform check, since runtime Bluetooth permissions
    /// began there. For example, Android 11 reports Major 11 and gets Granted directly, while
    /// Android 13 goes through IBluetoothPemission. iOS also returns Granted.
    /// </summary>
    public static async Task<PermissionStatus> CheckAndRequestBluetoothPermission()
    {
        if (DeviceInfo.Platform == DevicePlatform.Android && DeviceInfo.Version.Major < 12)
        {
            return PermissionStatus.Granted;
        }

        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            return PermissionStatus.Granted;
        }

        var bluetoothPermission = DependencyService.Get<IBluetoothPemission>();

        var status = await bluetoothPermission.CheckStatusAsync();
        if (status == PermissionStatus.Granted)
        {
            return status;
        }

        if (status == PermissionStatus.Denied && DeviceInfo.Platform == DevicePlatform.iOS)
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.BLE_required, resources.Languages.without_BLE_the_app_cannot_work);
            return status;
        }

        if (bluetoothPermission.ShouldShowRationale())
        {
            await Acr.UserDialogs.UserDialogs.Instance.AlertAsync(resources.Languages.BLE_required, resources.Languages.without_BLE_the_app_cannot_work);
        }

        status = await bluetoothPermission.RequestAsync();
        return status;
    }

    /// <summary>
    /// Copies the file's bytes to ExternalAppFolder/pictures/&lt;imageName&gt;.jpg, always adding
    /// ".jpg" and replacing any existing file of that name. Empty arguments, a missing pictures
    /// folder or read errors are caught and only written to the console, so the caller gets no sign
    /// of failure.
    /// </summary>
    public static void SaveImageInLocalFolder(string currentImagePath, string imageName)
    {
        try
        {
            if (string.IsNullOrEmpty(currentImagePath) || string.IsNullOrEmpty(imageName))
            {
                throw new Exception(resources.Languages.one_or_more_parameters_are_null_or_empty);
            }

            byte[] imageArray = File.ReadAllBytes(currentImagePath);
            File.WriteAllBytes(Path.Combine(Globals.ExternalAppFolder + "/pictures", imageName + ".jpg"), imageArray);
        }
        catch (Exception ex)
        {
            Console.WriteLine("SaveImageInLocalFolder Exception: " + ex.Message);
            return;
        }

    }
    /// <summary>
    /// Reads the whole media stream into memory and returns it as one array.
    /// </summary>
    public static byte[] ImageToBytes(MediaFile file)
    {
        byte[] bytes = null;

        using (var memory = new MemoryStream())
        {
            file.GetStream().CopyTo(memory);
            bytes = memory.ToArray();
        }

        return bytes;
    }

    public static byte[] ImageToBytes(StreamImageSource file)
    {
        byte[] bytes = null;
        // A default CancellationToken is the same as CancellationToken.None, so this wait cannot
        // be cancelled.
        CancellationToken cancellationToken = new CancellationToken();
        // Blocks until the image source yields its stream, then copies it fully into a byte array.
        Stream stream = file.Stream(cancellationToken).Result;

        using (var memory = new MemoryStream())
        {
            stream.CopyTo(memory);
            bytes = memory.ToArray();
        }

        return bytes;
    }

    /// <summary>
    /// The factory wraps the captured array in a new MemoryStream each time the image is read, so
    /// it can load more than once. The array is not copied, so later changes to it show in later
    /// loads.
    /// </summary>
    public static ImageSource BytesToImage(byte[] bytes)
    {
        return ImageSource.FromStream(() => new MemoryStream(bytes));
    }

    /// <summary>
    /// Each character is drawn from the 62 letters and digits with random.Next(62), giving an index
    /// from 0 to 61. The default length is 12, a length of 0 returns an empty string, and a
    /// negative length throws OverflowException when the array is created.
    /// </summary>
    public static string GetRandomString(int stringLength = 12)
    {
        var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
        var stringChars = new char[stringLength];
        var random = new Random();

        for (int i = 0; i < stringChars.Length; i++)
        {
            stringChars[i] = chars[random.Next(chars.Length)];
        }

        return new String(stringChars);
    }

    /// <summary>
    /// Passes the exception to the shared Logger, which must already be assigned.
    /// </summary>
    public static void ManageException(Exception ex, string info = "")
    {
        Logger.Exception(ex);
        var parsed = new System.Collections.Generic.Dictionary<string, object>();
        if (info.Length > 0)
        {
            parsed.Add("info", info);
        }
    }
}
