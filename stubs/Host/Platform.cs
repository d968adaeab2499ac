// Stand-in for the Android head's Xamarin.Forms platform (what Forms.Init and the activity set up):
// one main thread with a looper and a SynchronizationContext, timers, the animation ticker,
// Device.Info, the system resources, pictures from an address with their cache (the isolated
// storage) and the modal stack. There is no screen: Screen.cs shows the page in view as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CynoTix.Host
{
    public static partial class HostPlatform
    {
        public static MainLoop Loop { get; private set; }

        /// <summary>Exceptions the app left unhandled (async void, timers); written to stderr too.</summary>
        public static readonly List<Exception> UnhandledErrors = new List<Exception>();

        /// <summary>Set when the app asks to quit (Application.Quit).</summary>
        public static bool QuitRequested { get; internal set; }

        static bool _initialized;

        /// <summary>Sets up Forms (as Forms.Init does on the phone) and the services of the head.</summary>
        public static void Init()
        {
            if (_initialized)
                return;
            _initialized = true;

            Loop = new MainLoop();
            Device.PlatformServices = new HostPlatformServices(Loop);
            Device.Info = new HostDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(new string[0]);
            Ticker.SetDefault(new HostTicker(Loop));
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new HostSystemResources());
            RegisterHeadServices();
        }

        internal static void ReportUnhandled(Exception e)
        {
            lock (UnhandledErrors)
                UnhandledErrors.Add(e);
            var where = (e.StackTrace ?? "").Split('\n').Take(3).Select(l => l.Trim());
            Console.Error.WriteLine("! unhandled " + e.GetType().Name + ": " + e.Message + "\n    " + string.Join("\n    ", where));
        }
    }

    /// <summary>
    /// The main thread: runs posted work in order. Work posted by the app, its async void
    /// methods and its HTTP requests under way count as "busy" for <see cref="PhoneHost"/>'s
    /// waiting; the animation ticker's frames do not.
    /// </summary>
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(Action action, bool background)> _queue = new BlockingCollection<(Action, bool)>();
        int _pending, _operations;
        long _lastWorkTicks = Environment.TickCount64;

        public Thread Thread { get; }

        /// <summary>Called on the main thread after each piece of the app's work (the host refreshes what is in view).</summary>
        public Action AfterWork;

        public MainLoop()
        {
            _http = new ActivityListener
            {
                ShouldListenTo = source => source.Name == "System.Net.Http",
                Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.PropagationData,
                ActivityStarted = activity => Interlocked.Increment(ref _requests),
                ActivityStopped = activity => Interlocked.Decrement(ref _requests),
            };
            ActivitySource.AddActivityListener(_http);
            Thread = new Thread(Run) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == Thread;

        /// <summary>
        /// True when no app work is queued, no async void method of the app is under way and no
        /// work ran for <paramref name="quietMs"/>.
        /// </summary>
        public bool IsIdle(int quietMs) => Volatile.Read(ref _pending) == 0 && Volatile.Read(ref _operations) <= 0
            && Volatile.Read(ref _requests) <= 0 && Environment.TickCount64 - Interlocked.Read(ref _lastWorkTicks) >= quietMs;

        // The app's HTTP requests under way (the cloud answers before the page is shown).
        int _requests;
        readonly ActivityListener _http;

        // Async void methods (event handlers, OnStart) tell their start and end here.
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        public void Enqueue(Action action, bool background = false)
        {
            if (!background)
                Interlocked.Increment(ref _pending);
            _queue.Add((action, background));
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
                d(state);
            else
                Invoke(() => { d(state); return true; });
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs <paramref name="func"/> on the main thread and waits for it (exceptions are rethrown).</summary>
        public T Invoke<T>(Func<T> func, int timeoutMs = 30000)
        {
            if (IsMainThread)
                return func();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Enqueue(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            if (!done.Task.Wait(timeoutMs))
                throw new TimeoutException("the main thread is busy");
            return done.Task.Result;
        }

        public void Invoke(Action action, int timeoutMs = 30000) => Invoke(() => { action(); return true; }, timeoutMs);

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (action, background) in _queue.GetConsumingEnumerable())
            {
                try { action(); }
                catch (Exception e) { HostPlatform.ReportUnhandled(e); }
                if (background)
                    continue;
                try { AfterWork?.Invoke(); }
                catch (Exception e) { HostPlatform.ReportUnhandled(e); }
                Interlocked.Exchange(ref _lastWorkTicks, Environment.TickCount64);
                Interlocked.Decrement(ref _pending);
            }
        }
    }

    /// <summary>Device.PlatformServices of the phone.</summary>
    sealed class HostPlatformServices : IPlatformServices
    {
        readonly MainLoop _loop;

        public HostPlatformServices(MainLoop loop) { _loop = loop; }

        public bool IsInvokeRequired => !_loop.IsMainThread;

        public string RuntimePlatform => Device.Android;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => _loop.Enqueue(action);

        public Ticker CreateTicker() => new HostTicker(_loop);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        // Android's text sizes in dp.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        // A picture from an address (UriImageSource): fetched as the Android platform does, null on a failed status.
        public async Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            using (HttpResponseMessage response = await client.GetAsync(uri, cancellationToken))
            {
                if (!response.IsSuccessStatusCode)
                {
                    Console.Error.WriteLine("[image] could not retrieve " + uri + ", status code " + response.StatusCode);
                    return null;
                }
                return new MemoryStream(await response.Content.ReadAsByteArrayAsync(cancellationToken));
            }
        }

        // UriImageSource's picture cache.
        public IIsolatedStorageFile GetUserStoreForApplication() => new HostIsolatedStorage();

        public void OpenUriAction(Uri uri) => Console.WriteLine("[open] " + uri);

        // Running timers, held so the collector keeps them.
        static readonly HashSet<Timer> Timers = new HashSet<Timer>();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Enqueue(() =>
            {
                lock (Timers)
                    if (!Timers.Contains(timer))
                        return;
                if (callback())
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                else
                {
                    lock (Timers)
                        Timers.Remove(timer);
                    timer.Dispose();
                }
            }), null, Timeout.Infinite, Timeout.Infinite);
            lock (Timers)
                Timers.Add(timer);
            timer.Change(interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>The app's process ends (a test's next phone starts a new app): its timers stop.</summary>
        internal static void StopTimers()
        {
            lock (Timers)
            {
                foreach (Timer timer in Timers)
                    timer.Dispose();
                Timers.Clear();
            }
        }

        public void QuitApplication() => HostPlatform.QuitRequested = true;

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            => new SizeRequest(new Size(0, 0));
    }

    /// <summary>
    /// The application's isolated storage as Android gives it to Forms (its picture cache): a folder
    /// under the app data folder, looked up at each call ($CYNOTIX_DATA may change between apps of one process).
    /// </summary>
    sealed class HostIsolatedStorage : IIsolatedStorageFile
    {
        static string Full(string path)
        {
            string root = Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "isolated-storage");
            Directory.CreateDirectory(root);
            return Path.Combine(root, path);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share)
            => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    /// <summary>Animation frames every 16 ms on the main thread, so animations run and finish.</summary>
    sealed class HostTicker : Ticker
    {
        readonly MainLoop _loop;
        Timer _timer;
        int _queued;

        public HostTicker(MainLoop loop) { _loop = loop; }

        protected override void EnableTimer()
        {
            _timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref _queued, 1) == 1)
                    return;
                _loop.Enqueue(() =>
                {
                    Interlocked.Exchange(ref _queued, 0);
                    if (_timer != null)
                        SendSignals();
                }, background: true);
            }, null, 16, 16);
        }

        protected override void DisableTimer()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>A phone screen of 360x780 dp at 3x.</summary>
    sealed class HostDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 2340);
        public override Size ScaledScreenSize => new Size(360, 780);
        public override double ScalingFactor => 3;
    }

    sealed class HostSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The application's modal stack, as the platform keeps it (Application.NavigationProxy.Inner).
    /// Pages that appear and disappear are sent Appearing/Disappearing by <see cref="PhoneHost"/>.
    /// </summary>
    sealed class HostNavigation : INavigation
    {
        readonly Application _app;
        readonly List<Page> _modals = new List<Page>();
        public Action Changed;

        public HostNavigation(Application app) { _app = app; }

        public IReadOnlyList<Page> ModalStack => _modals.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page page) => PushModalAsync(page, true);

        public Task PushModalAsync(Page page, bool animated)
        {
            if (page.Parent == null)
                page.Parent = _app;
            page.NavigationProxy.Inner = _app.NavigationProxy;
            _modals.Add(page);
            Changed?.Invoke();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync() => PopModalAsync(true);

        public Task<Page> PopModalAsync(bool animated)
        {
            if (_modals.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because the modal stack is empty");
            Page page = _modals[_modals.Count - 1];
            _modals.RemoveAt(_modals.Count - 1);
            Changed?.Invoke();
            if (page.Parent == _app)
                page.Parent = null;
            return Task.FromResult(page);
        }

        // Android: only a NavigationPage pushes.
        public Task PushAsync(Page page) => PushAsync(page, true);
        public Task PushAsync(Page page, bool animated) => throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        public Task<Page> PopAsync() => PopAsync(true);
        public Task<Page> PopAsync(bool animated) => throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
        public Task PopToRootAsync() => PopToRootAsync(true);
        public Task PopToRootAsync(bool animated) => throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
        public void InsertPageBefore(Page page, Page before) => throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");
        public void RemovePage(Page page) => throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
    }
}
