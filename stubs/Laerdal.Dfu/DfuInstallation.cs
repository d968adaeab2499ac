// Stand-in for Laerdal.Dfu (not served by NuGet here): Nordic DFU firmware transfer. Sending the firmware
// is a radio job, so DfuInstallation.Start() only walks through the states and progress of a transfer of
// the firmware images (.bin) of the DFU zip it is given, 4 KB each half second, on a worker thread, ending in DfuState.DfuCompleted;
// a missing file or one that is no zip ends in ErrorOccured and DfuState.DfuFailed, as a failed transfer would.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Laerdal.Dfu.Enums;
using Laerdal.Dfu.EventArgs;

namespace Laerdal.Dfu.Enums
{
    public enum DfuState
    {
        Error,
        Downloading,
        Disconnected,
        Connected,
        Connecting,
        DeviceConnected,
        DeviceConnecting,
        EnablingDfuMode,
        Starting,
        Uploading,
        Validating,
        Completed,
        DfuCompleted,
        DfuFailed,
    }
}

namespace Laerdal.Dfu.EventArgs
{
    public class DfuProgressChangedEventArgs : System.EventArgs
    {
        public DfuProgressChangedEventArgs(double progress)
        {
            Progress = progress;
        }

        /// <summary>Fraction sent, 0 to 1.</summary>
        public double Progress { get; }
    }

    public class DfuErrorEventArgs : System.EventArgs
    {
    }
}

namespace Laerdal.Dfu
{
    public class DfuInstallation
    {
        const int PacketSize = 4096;

        readonly string _deviceAddress;
        readonly string _zipFilePath;

        public DfuInstallation(string deviceAddress, string zipFilePath)
        {
            _deviceAddress = deviceAddress;
            _zipFilePath = zipFilePath;
        }

        public event EventHandler<DfuErrorEventArgs> ErrorOccured;
        public event EventHandler<DfuState> StateChanged;
        public event EventHandler<DfuProgressChangedEventArgs> ProgressChanged;

        public void Start()
        {
            Task.Run(RunAsync);
        }

        async Task RunAsync()
        {
            StateChanged?.Invoke(this, DfuState.DeviceConnecting);
            await Task.Delay(50);
            StateChanged?.Invoke(this, DfuState.Starting);
            StateChanged?.Invoke(this, DfuState.EnablingDfuMode);
            long size;
            try
            {
                using (var zip = new ZipArchive(File.OpenRead(_zipFilePath)))
                    size = zip.Entries.Where(e => e.Name.EndsWith(".bin")).Sum(e => e.Length);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[DFU] {_deviceAddress}: {ex.Message}");
                ErrorOccured?.Invoke(this, new DfuErrorEventArgs());
                StateChanged?.Invoke(this, DfuState.DfuFailed);
                return;
            }
            StateChanged?.Invoke(this, DfuState.Uploading);
            for (long sent = Math.Min(PacketSize, size); ; sent = Math.Min(sent + PacketSize, size))
            {
                await Task.Delay(500);
                ProgressChanged?.Invoke(this, new DfuProgressChangedEventArgs(size == 0 ? 1 : (double)sent / size));
                if (sent >= size) { break; }
            }
            StateChanged?.Invoke(this, DfuState.Validating);
            StateChanged?.Invoke(this, DfuState.DfuCompleted);
        }
    }
}
