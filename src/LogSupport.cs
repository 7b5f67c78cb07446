/*
 * Routes all diagnostic output through a single Logger, writing every message as a debug entry
 * under the same category string. BeginMethod and EndMethod bracket a call with the caller's name,
 * LogDebug passes text through, and LogError formats an exception by its type without rethrowing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Exceptions;

namespace DalviDor
{
    public class LogSupport : ILogSupport
    {
        public Logger LogWriter => _log;

        readonly Logger _log;

        public LogSupport()
        {
            _log = new Logger();
        }

        public void LogError(Exception exception, [CallerMemberName] string method = "")
        {
            // A WebApiException logs its status code and message and then returns, so it skips the
            // generic failed line below.
            if (exception is WebApiException webApiException)
            {
                _log.WriteDebug("HistoryRecordingOptions", $"{method} * WebApiException: {webApiException.StatusCode} {webApiException.Message}");
                return;
            }
            else if (exception is System.Runtime.InteropServices.COMException comException)
            {
                _log.WriteDebug("HistoryRecordingOptions", $"{method} * COMException: {comException.ErrorCode} {comException.Message}");
            }

            // A COMException or TaskCanceledException logs its own line and then falls through to
            // the generic failed line, so it produces two entries.
            if (exception is TaskCanceledException)
            {
                _log.WriteDebug("HistoryRecordingOptions", $"{method} @ TaskCanceledException: No Token (Task Cancelled)");
            }

            _log.WriteDebug("HistoryRecordingOptions", $"{method} @ failed: {exception.Message}");

            // Do Not Throw.
        }

        public void BeginMethod([CallerMemberName] string methodName = "")
        {
            _log.WriteDebug("HistoryRecordingOptions", $">>{methodName}()");
        }

        public void LogDebug(string message)
        {
            _log.WriteDebug("HistoryRecordingOptions", message);
        }

        public void EndMethod([CallerMemberName] string methodName = "")
        {
            _log.WriteDebug("HistoryRecordingOptions", $"<<{methodName}");
        }
    }
}
