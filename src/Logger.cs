using System;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DalviDor
{
    public class LogEntry
    {
        public int managedThreadId;
        public int currentWin32ThreadId;
        public bool isThreadPoolThread;
        public bool isBackground;
        public ApartmentState apartmentState;
        public string source;
        public string text;
    }
    /// <summary>
    /// Writes one line per call to a file named after the time the logger was created. Each write
    /// is flushed at once, so the log survives a crash.
    /// </summary>
    public class Logger
    {
        private readonly StreamWriter logStream;
        private bool _logging;

        [DllImport("Kernel32", EntryPoint = "GetCurrentThreadId", ExactSpelling = true)]
        public static extern Int32 GetCurrentWin32ThreadId();

        public Logger()
        {
            object logConfigSetting = ConfigurationManager.AppSettings["DebugLog"];
            // Logging is on by default. It is off only when the DebugLog setting exists and is not
            // "true" in any letter case.
            _logging = logConfigSetting == null || logConfigSetting.ToString().ToLower() == "true";
            if (_logging)
            {
                string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalviDor");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                // The name has one-second resolution. Two loggers created in the same second
                // append to the same file, so it is opened shared for writing.
                string fileName = Path.Combine(dir, DateTime.Now.ToString("yyyyMMddHHmmss") + ".log");
                logStream = new StreamWriter(new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
            }
        }

        public void WriteDebug(string source, string text)
        {
            if (_logging)
            {
                // Both the managed thread id and the Win32 thread id are logged. For example,
                // Win32 thread id 0x1a4 prints as "[0x01a4]" because "x4" pads to at least four
                // hex digits.
                string line = $"{DateTime.Now.ToString("O")}, {source} * {text}, ManagedThreadId: {Thread.CurrentThread.ManagedThreadId} [0x{GetCurrentWin32ThreadId().ToString("x4")}], IsThreadPoolThread: {Thread.CurrentThread.IsThreadPoolThread}, IsBackground: {Thread.CurrentThread.IsBackground}, ApartmentState: {Thread.CurrentThread.ApartmentState}";

                // The stream is never closed or synchronized, so calls from several threads at
                // once can interleave or throw. Each line goes to the current end of the file, after
                // what another logger on the same file has written.
                logStream.BaseStream.Seek(0, SeekOrigin.End);
                logStream.WriteLine(line);
                logStream.Flush();
            }
        }
    }
}
