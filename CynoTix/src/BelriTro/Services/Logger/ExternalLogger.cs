/*
 * Writes log messages to one text file per level in a public logs directory, and reads or empties
 * those files on request. Nothing is written until Activate turns logging on. File writes and
 * clears swallow their exceptions, and reads return the exception message in place of the text.
 */
using BelriTro.Helpers;
using System;
using System.IO;

namespace BelriTro.Services.Logger
{
    public class ExternalLogger : ILogger
    {
        /// <summary>
        /// Off by default, so Log returns at once until Activate(true) is called.
        /// </summary>
        bool _isActive = false;
        /// <summary>
        /// Holds the path used most recently by Log, GetLogText or CleanLog; each of them
        /// overwrites it before use.
        /// </summary>
        string _filePath;


        public ExternalLogger()
        {
        }


        public void Activate(bool active = true)
        {
            _isActive = active;
        }

        public void Info(string message)
        {
            Log(message, "info");
        }

        public void Error(string message)
        {
            Log(message, "error");
        }

        public void Exception(Exception ex, string message = null)
        {
            // When a message is given, two error entries are written: the exception text and stack
            // trace first, then the message.
            Log($"{ex.Message} >> {ex.StackTrace}", "error");

            if (message != null)
                Log(message, "error");
        }

        public void Log(string message, string level)
        {
            if (!_isActive)
                return;

            // Writing goes to the public logs directory, the one GetLogFile reads.
            string path = DirectoryHelper.CreatePublicDirectory("logs");
            // The level becomes the file name, so any string gets its own file; for example, level
            // "warn" writes logs/warn.log.
            _filePath = path + "/" + level + ".log";

            try
            {
                // AppendText creates the file if it is missing, and disposing the writer closes
                // the file after each entry.
                using (StreamWriter sw = File.AppendText(_filePath))
                {
                    WriteText(message, level, sw);
                }


            }
            catch (Exception)
            {
            }
        }


        void WriteText(string message, string level, TextWriter txtWriter)
        {
            try
            {
                // Each entry is one line: level in brackets, then local time as day/month/year
                // hours:minutes:seconds, then the message.
                txtWriter.WriteLine("[{0}] {1}: {2}", level, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), message);
            }
            catch (Exception)
            {

            }
        }

        public string GetLogText(string level)
        {
            _filePath = GetLogFile(level);
            try
            {
                return File.ReadAllText(_filePath);

            }
            catch (Exception e)
            {
                // On failure, for example when no file exists yet for that level, the exception
                // message is returned in place of the log text.
                return e.Message;
            }

        }

        public void CleanLog(string level)
        {
            _filePath = GetLogFile(level);

            try
            {
                // Empties the file rather than deleting it.
                File.WriteAllText(_filePath, "");
            }
            catch (Exception)
            {

            }

        }
        #region Error methodsMS


        public string GetLogFile(string level)
        {
            string path = DirectoryHelper.CreatePublicDirectory("logs");
            return path + "/" + level + ".log";
        }
        public string GetErrorText()
        {
            return GetLogText("error");
        }

        public string GetErrorFile()
        {
            return GetLogFile("error");
        }


        public void CleanErrorLog()
        {
            CleanLog("error");
        }

        #endregion
    }
}
