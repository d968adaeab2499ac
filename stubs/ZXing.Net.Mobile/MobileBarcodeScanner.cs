// Stand-in for ZXing.Net.Mobile (not served by NuGet here): the "scanned" text comes from env var
// CYNOTIX_SCAN; with none set Scan() returns null, as a cancelled scan does.
using System;
using System.Threading.Tasks;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public Task<Result> Scan()
        {
            string text = Environment.GetEnvironmentVariable("CYNOTIX_SCAN");
            if (string.IsNullOrEmpty(text))
                return Task.FromResult<Result>(null);
            return Task.FromResult(new Result(text, null, null, BarcodeFormat.QR_CODE));
        }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    // The app only imports this namespace; it needs a type to exist.
    internal static class NamespaceMarker { }
}
