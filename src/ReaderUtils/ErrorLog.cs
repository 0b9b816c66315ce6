using System;
using System.IO;

namespace ReaderUtils
{
    public enum ErrorLogType { Error }

    public static class ErrorLog
    {
        public static readonly string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorLog.txt");
        private static readonly object locker = new object();

        /// <summary>
        /// Appends a dated line to the log file; the form's background workers log too, hence the lock.
        /// </summary>
        public static void Log(ErrorLogType type, string message)
        {
            lock (locker)
            {
                File.AppendAllText(file, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, type, message, Environment.NewLine));
            }
        }
    }
}
