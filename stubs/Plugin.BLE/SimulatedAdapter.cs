// Stand-in for Plugin.BLE (not served by NuGet here): the radio. CrossBluetoothLE.Current.Adapter is a
// simulated adapter (bluetooth always on) whose peripherals are read from the JSON file named by env var
// CYNOTIX_BLE (unset or missing file: no peripherals), or given by a test through
// SimulatedPeripherals.Load(json), which replaces them.
//
// The JSON is an array of peripherals:
// [
//   {
//     "id": "00000000-0000-0000-0000-c1a2b3c4d5e6",   Guid; Android shape, the MAC in the last 12 digits
//     "name": "S7",                                   advertised name
//     "rssi": -60,
//     "advEveryMs": 1000,                             gap between its advertisements while scanning (default 1000)
//     "adv": [                                        advertisements, sent in turn, then again from the first;
//       [ { "type": 255, "hex": "0A0A C1A2B3C4D5E6 48 00 00 64 78 50 0E74 62 10 00 32 0028" } ]
//     ],                                              each one a list of records (type = AD type number)
//     "services": [
//       { "uuid": "0000fff0-0000-1000-8000-00805f9b34fb", "name": "optional",
//         "characteristics": [
//           { "uuid": "0000fff1-0000-1000-8000-00805f9b34fb", "properties": [ "write" ],
//             "rules": [
//               { "match": "05", "notify": [ { "chr": "0000fff2-0000-1000-8000-00805f9b34fb",
//                                              "hex": "85 {now:CC YY MM DD hh mm ss}" } ] },
//               { "match": "30", "notify": [ { "chr": "0000fff2-0000-1000-8000-00805f9b34fb", "hex": "B0 64", "delayMs": 20 } ] }
//             ] },
//           { "uuid": "0000fff2-0000-1000-8000-00805f9b34fb", "properties": [ "notify" ] },
//           { "uuid": "00002a19-0000-1000-8000-00805f9b34fb", "properties": [ "read" ], "read": "64" }
//         ] }
//     ]
//   }
// ]
// Hex: pairs of hex digits, spaces allowed. "properties": any of "read", "write", "notify"; an operation
// the characteristic lacks throws, as does any operation while the device is not connected.
// "rules": on a write, the first rule whose "match" is a prefix of the written bytes answers ("??" stands
// for any byte; no "match" answers every write). Its "notify" entries are sent one after the other after
// WriteAsync has returned, each "delayMs" (default 20) after the previous, as notifications on "chr"
// (default: the written characteristic), and only while that characteristic's updates are started.
// Its "advertise" ({ "id", "name", "rssi", "forMs" }: the DFU bootloader a band restarts in, say) restarts
// the peripheral: after the write the link drops, and it also advertises as that one, with no services, for
// forMs (default 10000).
// "read": what ReadAsync returns. In "hex", "read" and advertisement records {now:F F ...} becomes the
// local time now, one byte per field F, with F one of CC (century), YY, MM, DD, hh, mm, ss; and
// {epoch:OFFSET} becomes 4 bytes, little-endian, of the seconds from 1970-01-01 local time to the time
// the peripherals were loaded plus OFFSET (a signed number with s, m, h or d, e.g. -90m), as the F bands
// stamp their records: a record keeps its time however often it is read.
// In a rule's "notify" "hex" also (Written.Fill): {w:N} becomes byte N (from 0) of the bytes written, and
// {seq:A,B,C} the next of its hex items each time that answer is sent (A, B, C, A, ...; every {seq} of one
// answer takes the same turn), so a band echoes what it was asked and its readings vary.
// {past:N,M,A B ...} becomes its readings A, B, ... taken M minutes apart, the first M minutes after today's
// hour in byte N written, each not yet taken (later than now) as 00: a history holds no reading to come.
// A disconnect drops the subscribers of the device's characteristics and stops their updates, as a
// real stack does: a driver listens again after it reconnects.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        static readonly Lazy<IBluetoothLE> _current = new Lazy<IBluetoothLE>(() => new SimulatedBluetoothLE());

        public static IBluetoothLE Current => _current.Value;
    }

    public static class SimulatedPeripherals
    {
        /// <summary>Replaces the peripherals of CrossBluetoothLE.Current.Adapter with those of the JSON text.</summary>
        public static void Load(string json) => ((SimulatedAdapter)CrossBluetoothLE.Current.Adapter).Load(json);
    }

    class SimulatedBluetoothLE : IBluetoothLE
    {
        public IAdapter Adapter { get; } = new SimulatedAdapter();
    }

    class SimulatedAdapter : IAdapter
    {
        readonly object _gate = new object();
        List<SimulatedDevice> _devices = new List<SimulatedDevice>();
        CancellationTokenSource _scan; // the running scan, null when not scanning

        public SimulatedAdapter()
        {
            var path = Environment.GetEnvironmentVariable("CYNOTIX_BLE");
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                Load(File.ReadAllText(path));
            }
        }

        public void Load(string json)
        {
            var specs = JsonConvert.DeserializeObject<List<PeripheralSpec>>(json) ?? new List<PeripheralSpec>();
            var devices = specs.Select(s => new SimulatedDevice(s) { Adapter = this }).ToList();
            lock (_gate) { _devices = devices; }
            Hex.LoadedAt = DateTime.Now;
        }

        public event EventHandler<DeviceEventArgs> DeviceAdvertised;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler<DeviceEventArgs> DeviceConnected;
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;
        public event EventHandler<DeviceEventArgs> DeviceConnectionLost; // a simulated link is never lost
        public event EventHandler ScanTimeoutElapsed;

        public bool IsScanning { get { lock (_gate) { return _scan != null; } } }
        public int ScanTimeout { get; set; } = 10000;
        public ScanMode ScanMode { get; set; }

        public Task StartScanningForDevicesAsync(Func<IDevice, bool> deviceFilter = null)
        {
            CancellationTokenSource scan;
            lock (_gate)
            {
                if (_scan != null) { return Task.CompletedTask; }
                scan = _scan = new CancellationTokenSource();
            }
            var timeout = ScanTimeout;
            return Task.Run(() => ScanAsync(scan, deviceFilter, timeout));
        }

        async Task ScanAsync(CancellationTokenSource scan, Func<IDevice, bool> filter, int timeout)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeout);
            var discovered = new HashSet<Guid>();
            var nextAdvertisement = new Dictionary<SimulatedDevice, DateTime>();
            while (!scan.IsCancellationRequested)
            {
                var left = (end - DateTime.UtcNow).TotalMilliseconds;
                try { await Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, Math.Min(50, left))), scan.Token); }
                catch (TaskCanceledException) { break; }
                var now = DateTime.UtcNow;
                if (now >= end) { break; }

                List<SimulatedDevice> devices;
                lock (_gate) { devices = _devices; }
                foreach (var device in devices.Concat(devices.Select(d => d.Alias).Where(a => a != null)).ToList())
                {
                    if (scan.IsCancellationRequested) { break; }
                    if (nextAdvertisement.TryGetValue(device, out var at) && now < at) { continue; }
                    nextAdvertisement[device] = now.AddMilliseconds(device.AdvEveryMs);
                    device.NextAdvertisement();

                    bool passes;
                    try { passes = filter == null || filter(device); }
                    catch (Exception ex) { Events.Log(ex); passes = false; }
                    if (!passes) { continue; }

                    Events.Raise(DeviceAdvertised, this, new DeviceEventArgs { Device = device });
                    if (discovered.Add(device.Id))
                    {
                        Events.Raise(DeviceDiscovered, this, new DeviceEventArgs { Device = device });
                    }
                }
            }

            bool timedOut;
            lock (_gate)
            {
                timedOut = _scan == scan;
                if (timedOut) { _scan = null; }
            }
            if (timedOut)
            {
                Events.Raise(ScanTimeoutElapsed, this);
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            lock (_gate)
            {
                _scan?.Cancel();
                _scan = null;
            }
            return Task.CompletedTask;
        }

        public Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid, ConnectParameters connectParameters = default)
        {
            SimulatedDevice device;
            lock (_gate) { device = _devices.FirstOrDefault(d => d.Id == deviceGuid); }
            if (device == null)
            {
                return Task.FromException<IDevice>(new Exception($"Device {deviceGuid} not found"));
            }
            if (device.State != DeviceState.Connected)
            {
                device.State = DeviceState.Connected;
                Events.Raise(DeviceConnected, this, new DeviceEventArgs { Device = device });
            }
            return Task.FromResult<IDevice>(device);
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            if (device is SimulatedDevice simulated && simulated.State == DeviceState.Connected)
            {
                simulated.State = DeviceState.Disconnected;
                simulated.DropSubscribers();
                Events.Raise(DeviceDisconnected, this, new DeviceEventArgs { Device = device });
            }
            return Task.CompletedTask;
        }
    }

    class SimulatedDevice : IDevice
    {
        readonly List<List<RecordSpec>> _advertisements;
        int _advertisement = -1;
        volatile DeviceState _state = DeviceState.Disconnected;
        readonly List<SimulatedService> _services;

        public SimulatedDevice(PeripheralSpec spec)
        {
            Id = spec.Id;
            Name = spec.Name;
            Rssi = spec.Rssi;
            AdvEveryMs = spec.AdvEveryMs ?? 1000;
            _advertisements = spec.Adv ?? new List<List<RecordSpec>>();
            _services = (spec.Services ?? new List<ServiceSpec>()).Select(s => new SimulatedService(this, s)).ToList();
        }

        internal readonly object NotifyGate = new object();
        internal int AdvEveryMs { get; }

        internal SimulatedAdapter Adapter;

        /// <summary>The peripheral it also advertises as for a while after a rule's "advertise", or null.</summary>
        internal SimulatedDevice Alias;

        internal async Task RestartAsAsync(AdvertiseSpec spec)
        {
            var alias = Alias = new SimulatedDevice(spec);
            await Task.Delay(20);
            await Adapter.DisconnectDeviceAsync(this);
            await Task.Delay(spec.ForMs ?? 10000);
            Interlocked.CompareExchange(ref Alias, null, alias);
        }

        public Guid Id { get; }
        public string Name { get; }
        public int Rssi { get; }
        public object NativeDevice => string.Join(":", Enumerable.Range(0, 6).Select(i => Id.ToString("N").Substring(20 + 2 * i, 2).ToUpperInvariant()));
        public DeviceState State { get => _state; set => _state = value; }
        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords { get; private set; } = new List<AdvertisementRecord>();

        internal void NextAdvertisement()
        {
            if (_advertisements.Count == 0) { return; }
            _advertisement = (_advertisement + 1) % _advertisements.Count;
            AdvertisementRecords = (_advertisements[_advertisement] ?? new List<RecordSpec>())
                .Select(r => new AdvertisementRecord((AdvertisementRecordType)r.Type, Hex.Bytes(r.Hex)))
                .ToList();
        }

        public Task<IReadOnlyList<IService>> GetServicesAsync() => Task.FromResult<IReadOnlyList<IService>>(_services);

        public Task<IService> GetServiceAsync(Guid id) => Task.FromResult<IService>(_services.FirstOrDefault(s => s.Id == id));

        /// <summary>The link is gone: no characteristic notifies its old subscribers any more.</summary>
        internal void DropSubscribers()
        {
            foreach (var characteristic in _services.SelectMany(s => s.Characteristics)) { characteristic.DropSubscribers(); }
        }

        internal SimulatedCharacteristic FindCharacteristic(Guid id) =>
            _services.SelectMany(s => s.Characteristics).FirstOrDefault(c => c.Id == id);
    }

    class SimulatedService : IService
    {
        public SimulatedService(SimulatedDevice device, ServiceSpec spec)
        {
            Id = spec.Uuid;
            Name = spec.Name;
            Characteristics = (spec.Characteristics ?? new List<CharacteristicSpec>())
                .Select(c => new SimulatedCharacteristic(device, c)).ToList();
        }

        internal List<SimulatedCharacteristic> Characteristics { get; }

        public Guid Id { get; }
        public string Name { get; }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync() =>
            Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics);

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) =>
            Task.FromResult<ICharacteristic>(Characteristics.FirstOrDefault(c => c.Id == id));
    }

    class SimulatedCharacteristic : ICharacteristic
    {
        readonly SimulatedDevice _device;
        readonly CharacteristicSpec _spec;
        volatile bool _updating;

        public SimulatedCharacteristic(SimulatedDevice device, CharacteristicSpec spec)
        {
            _device = device;
            _spec = spec;
            Id = spec.Uuid;
        }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Guid Id { get; }
        public byte[] Value { get; private set; } = new byte[0];

        public Task<byte[]> ReadAsync()
        {
            Check("read");
            var value = Hex.Bytes(_spec.Read);
            Value = value;
            return Task.FromResult((byte[])value.Clone());
        }

        public Task<bool> WriteAsync(byte[] data)
        {
            Check("write");
            var rule = (_spec.Rules ?? new List<RuleSpec>()).FirstOrDefault(r => Hex.StartsWith(data, r.Match));
            if (rule?.Notify != null && rule.Notify.Count > 0)
            {
                _ = Task.Run(() => AnswerAsync(rule.Notify, data));
            }
            if (rule?.Advertise != null)
            {
                _ = Task.Run(() => _device.RestartAsAsync(rule.Advertise));
            }
            return Task.FromResult(true);
        }

        async Task AnswerAsync(List<NotifySpec> answers, byte[] written)
        {
            foreach (var answer in answers)
            {
                await Task.Delay(answer.DelayMs ?? 20);
                var target = answer.Chr == null ? this : _device.FindCharacteristic(answer.Chr.Value);
                if (target == null)
                {
                    Events.Log(new Exception($"[BLE] {_device.Name}: no characteristic {answer.Chr} to notify on"));
                    continue;
                }
                target.Notify(Hex.Bytes(Written.Fill(answer, written)));
            }
        }

        void Notify(byte[] value)
        {
            if (!_updating || _device.State != DeviceState.Connected) { return; }
            lock (_device.NotifyGate)
            {
                Value = value;
                Events.Raise(ValueUpdated, this, new CharacteristicUpdatedEventArgs(this));
            }
        }

        public Task StartUpdatesAsync()
        {
            Check("notify");
            _updating = true;
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            _updating = false;
            return Task.CompletedTask;
        }

        internal void DropSubscribers()
        {
            _updating = false;
            lock (_device.NotifyGate) { ValueUpdated = null; }
        }

        void Check(string property)
        {
            if (_device.State != DeviceState.Connected)
            {
                throw new InvalidOperationException($"[BLE] {_device.Name} is not connected");
            }
            if (_spec.Properties == null || !_spec.Properties.Any(p => string.Equals(p, property, StringComparison.OrdinalIgnoreCase)))
            {
                throw new InvalidOperationException($"[BLE] characteristic {Id} does not support {property}");
            }
        }
    }

    static class Hex
    {
        static readonly Regex NowToken = new Regex(@"\{now:([^}]*)\}");

        public static byte[] Bytes(string hex)
        {
            var text = ExpandEpoch(Expand(hex ?? ""));
            return Pairs(text).Select(p => byte.Parse(p, NumberStyles.HexNumber)).ToArray();
        }

        /// <summary>True when data starts with the bytes of pattern ("??" = any byte; null or empty = always).</summary>
        public static bool StartsWith(byte[] data, string pattern)
        {
            var pairs = Pairs(pattern ?? "");
            if (pairs.Count > data.Length) { return false; }
            for (int i = 0; i < pairs.Count; i++)
            {
                if (pairs[i] != "??" && byte.Parse(pairs[i], NumberStyles.HexNumber) != data[i]) { return false; }
            }
            return true;
        }

        static List<string> Pairs(string text)
        {
            var compact = new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
            if (compact.Length % 2 != 0) { throw new FormatException($"[BLE] odd number of hex digits: {text}"); }
            return Enumerable.Range(0, compact.Length / 2).Select(i => compact.Substring(2 * i, 2)).ToList();
        }

        static readonly Regex EpochToken = new Regex(@"\{epoch:([+-]?\d+)([smhd]?)\}");

        /// <summary>When the peripherals were loaded: the time {epoch:OFFSET} counts from.</summary>
        internal static DateTime LoadedAt = DateTime.Now;

        /// <summary>{epoch:OFFSET}: LoadedAt plus OFFSET as 4 bytes LE of seconds from 1970-01-01 local.</summary>
        static string ExpandEpoch(string hex) => EpochToken.Replace(hex, m =>
        {
            var amount = int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            var unit = m.Groups[2].Value == "d" ? 86400 : m.Groups[2].Value == "h" ? 3600 : m.Groups[2].Value == "m" ? 60 : 1;
            var seconds = (int)(LoadedAt.AddSeconds((double)amount * unit) - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Local)).TotalSeconds;
            return string.Concat(new[] { 0, 8, 16, 24 }.Select(shift => ((byte)(seconds >> shift)).ToString("X2")));
        });

        static string Expand(string hex) => NowToken.Replace(hex, m =>
        {
            var now = DateTime.Now;
            return string.Concat(m.Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(field =>
            {
                switch (field)
                {
                    case "CC": return (now.Year / 100).ToString("X2");
                    case "YY": return (now.Year % 100).ToString("X2");
                    case "MM": return now.Month.ToString("X2");
                    case "DD": return now.Day.ToString("X2");
                    case "hh": return now.Hour.ToString("X2");
                    case "mm": return now.Minute.ToString("X2");
                    case "ss": return now.Second.ToString("X2");
                    default: throw new FormatException($"[BLE] unknown time field {field}");
                }
            }));
        });
    }

    /// <summary>The answer tokens taken from the write: {w:N}, {seq:A,B,C} and {past:N,M,A B ...} (see the header).</summary>
    static class Written
    {
        static readonly Regex Token = new Regex(@"\{(w|seq|past):([^}]*)\}");
        static readonly ConditionalWeakTable<NotifySpec, StrongBox<int>> Sent = new ConditionalWeakTable<NotifySpec, StrongBox<int>>();

        public static string Fill(NotifySpec answer, byte[] written)
        {
            int turn = Interlocked.Increment(ref Sent.GetOrCreateValue(answer).Value) - 1;
            return Token.Replace(answer.Hex ?? "", m =>
            {
                if (m.Groups[1].Value == "w")
                {
                    int index = int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture);
                    if (index >= written.Length) { throw new FormatException($"[BLE] {m.Value}: only {written.Length} bytes written"); }
                    return written[index].ToString("X2");
                }
                if (m.Groups[1].Value == "past")
                {
                    var parts = m.Groups[2].Value.Split(',');
                    var hour = DateTime.Today.AddHours(written[int.Parse(parts[0], CultureInfo.InvariantCulture)]);
                    int minutes = int.Parse(parts[1], CultureInfo.InvariantCulture);
                    return string.Join(" ", parts[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select((reading, i) => hour.AddMinutes(minutes * (i + 1)) > DateTime.Now ? "00" : reading));
                }
                var items = m.Groups[2].Value.Split(',');
                return items[turn % items.Length];
            });
        }
    }

    static class Events
    {
        // App handlers are often async void or index into the data unchecked: one that throws is logged
        // and does not stop the others, as on a phone.
        public static void Raise<T>(EventHandler<T> handler, object sender, T args)
        {
            if (handler == null) { return; }
            foreach (EventHandler<T> h in handler.GetInvocationList())
            {
                try { h(sender, args); } catch (Exception ex) { Log(ex); }
            }
        }

        public static void Raise(EventHandler handler, object sender)
        {
            if (handler == null) { return; }
            foreach (EventHandler h in handler.GetInvocationList())
            {
                try { h(sender, EventArgs.Empty); } catch (Exception ex) { Log(ex); }
            }
        }

        public static void Log(Exception ex) => Console.Error.WriteLine("[BLE] " + ex);
    }

    class PeripheralSpec
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public int Rssi { get; set; }
        public int? AdvEveryMs { get; set; }
        public List<List<RecordSpec>> Adv { get; set; }
        public List<ServiceSpec> Services { get; set; }
    }

    class AdvertiseSpec : PeripheralSpec
    {
        public int? ForMs { get; set; }
    }

    class RecordSpec
    {
        public int Type { get; set; }
        public string Hex { get; set; }
    }

    class ServiceSpec
    {
        public Guid Uuid { get; set; }
        public string Name { get; set; }
        public List<CharacteristicSpec> Characteristics { get; set; }
    }

    class CharacteristicSpec
    {
        public Guid Uuid { get; set; }
        public List<string> Properties { get; set; }
        public string Read { get; set; }
        public List<RuleSpec> Rules { get; set; }
    }

    class RuleSpec
    {
        public string Match { get; set; }
        public List<NotifySpec> Notify { get; set; }
        public AdvertiseSpec Advertise { get; set; }
    }

    class NotifySpec
    {
        public Guid? Chr { get; set; }
        public string Hex { get; set; }
        public int? DelayMs { get; set; }
    }
}
