using System;

namespace BelriTro.Services.Logger
{
    /// <summary>
    /// The members of ExternalLogger the app calls through Globals.Logger.
    /// </summary>
    public interface ILogger
    {
        void Activate(bool active = true);
        void Info(string message);
        void Log(string message, string level);
        void Exception(Exception ex, string message = null);
        string GetErrorText();
        void CleanErrorLog();
    }
}
