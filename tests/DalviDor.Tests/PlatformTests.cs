/*
 * Covers the add-in's supporting pieces: the file logger and LogSupport, the toast and
 * connection-failure windows, the registry helpers, the async command, and the Linq extensions.
 * Logging tests find their lines by writing a fresh GUID and scanning every .log file in the
 * DalviDor folder under local application data, so earlier lines in those files cannot interfere.
 * Window tests look up forms through Application.OpenForms, and the toast test pumps messages with
 * Application.DoEvents while it waits for the toast to close.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Act.Outlook.WebAPI.Exceptions;
using DalviDor.Dialogs;
using DalviDor.Services;
using Microsoft.Win32;
using Xunit;

namespace DalviDor.Tests
{
    [Collection("AddIn")]
    public class PlatformTests
    {
        private static readonly string LogDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DalviDor");

        public PlatformTests(AddInFixture fixture) { }

        /// <summary>
        /// Opens each file with FileShare.ReadWrite so that a logger still holding it open does not
        /// block the read. Each matching line is prefixed with its file name, which the first test
        /// uses to tell which file a line went to.
        /// </summary>
        private static string[] LogLines(string text) => Directory.GetFiles(LogDir, "*.log").SelectMany(path =>
        {
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd().Split('\n').Where(l => l.Contains(text)).Select(l => Path.GetFileName(path) + " " + l).ToArray();
        }).ToArray();

        /// <summary>Writes a line with a new Logger in an application domain whose configuration sets DebugLog.</summary>
        private static void WriteInDomainWithDebugLog(string value, string text)
        {
            // A new AppDomain reads its own configuration file, so DebugLog can be set for one
            // Logger without touching this process's settings.
            var config = Path.GetTempFileName();
            File.WriteAllText(config, $"<configuration><appSettings><add key=\"DebugLog\" value=\"{value}\" /></appSettings></configuration>");
            var domain = AppDomain.CreateDomain("DebugLog", null, new AppDomainSetup { ApplicationBase = AddInFixture.Dir, ConfigurationFile = config });
            try
            {
                // The text is passed with SetData and read back inside the domain, so the callback
                // captures no local variable.
                domain.SetData("text", text);
                domain.DoCallBack(() => new Logger().WriteDebug("Probe", (string)AppDomain.CurrentDomain.GetData("text")));
            }
            finally { AppDomain.Unload(domain); }
        }

        [Fact]
        public void Loggers_made_in_the_same_second_write_their_lines_into_one_file_named_by_the_time_unless_DebugLog_is_not_true()
        {
            var texts = new[] { Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), Guid.NewGuid().ToString() };
            // Waits until the first half of a second so the three writes will most likely fall
            // within the same second, whose time names the file.
            while (DateTime.Now.Millisecond > 500)
                Thread.Sleep(10);
            var first = new Logger();
            var second = new Logger();
            first.WriteDebug("Probe", texts[0]);
            second.WriteDebug("Probe", texts[1]);
            first.WriteDebug("Probe", texts[2]);

            // Each GUID must appear on exactly one line across all log files.
            var lines = texts.Select(text => LogLines(text).Single()).ToArray();
            for (int i = 0; i < 3; i++)
                Assert.Matches(@"^\d{14}\.log \S+, Probe \* " + texts[i] + ", ManagedThreadId", lines[i]);
            // The first 18 characters are the file name (14 digits plus ".log"), so a single
            // distinct value means all three lines, from two loggers, share one file.
            Assert.Single(lines.Select(l => l.Substring(0, 18)).Distinct());

            var quiet = Guid.NewGuid().ToString();
            // With DebugLog set to False in the other domain, nothing is written.
            WriteInDomainWithDebugLog("False", quiet);
            Assert.Empty(LogLines(quiet));
        }

        [Fact]
        public void LogSupport_writes_the_WebApiException_and_TaskCanceledException_forms()
        {
            var log = new LogSupport();
            var id = Guid.NewGuid().ToString("N");

            log.LogError(new WebApiException(HttpStatusCode.NotFound, "gone"), "Web" + id);
            log.LogError(new TaskCanceledException(), "Cancel" + id);

            // A WebApiException is logged as one "*" line with its status and message and no
            // "failed" line. A TaskCanceledException gives a "@" line reading "No Token (Task
            // Cancelled)" plus a "failed" line.
            var lines = LogLines(id);
            Assert.Single(lines, l => l.Contains($"Web{id} * WebApiException: NotFound gone"));
            Assert.DoesNotContain(lines, l => l.Contains($"Web{id} @ failed"));
            Assert.Single(lines, l => l.Contains($"Cancel{id} @ TaskCanceledException: No Token (Task Cancelled)"));
            Assert.Single(lines, l => l.Contains($"Cancel{id} @ failed"));
        }

        [Fact]
        public void A_toast_shows_closes_by_itself_and_leaves_the_open_set()
        {
            ServiceContainer.Current.Get<INotificationService>().ShowNotification("Create Activity", "Done");
            var toast = Application.OpenForms.OfType<ToastForm>().Single();
            Assert.True(toast.Visible);

            // Polls up to 100 times at 100 ms, about ten seconds, pumping messages so the toast
            // can close and dispose itself.
            for (int i = 0; i < 100 && !toast.IsDisposed; i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }

            Assert.True(toast.IsDisposed);
            // Disposal also removes the toast from OpenForms.
            Assert.Empty(Application.OpenForms.OfType<ToastForm>());
        }

        [Fact]
        public void The_unable_to_connect_window_shows_and_is_released_when_it_closes()
        {
            ServiceContainer.Current.Get<INotificationService>().ShowUnableToConnectNotification();
            var window = Application.OpenForms.OfType<FailedToConnectMessageForm>().Single();
            Assert.True(window.Visible);

            // Closing must dispose the window straight away, with no message pumping.
            window.Close();

            Assert.True(window.IsDisposed);
        }

        [Fact]
        public void Registry_helpers_read_HKLM_and_HKCU_and_write_the_sign_on_key()
        {
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DalviDorTest"))
                key.SetValue("InstallPath", @"C:\Program Files\CRM");

            // The path is relative to SOFTWARE, and a missing value gives null.
            Assert.Equal(@"C:\Program Files\CRM", Utilities.HKLMSOFTWARE_KeyValue("DalviDorTest", "InstallPath"));
            Assert.Null(Utilities.HKLMSOFTWARE_KeyValue("DalviDorTest", "Missing"));
            // Reads the user value the fixture wrote into the sign-on bundle.
            Assert.Equal("chris", Utilities.HKCUSOFTWARE_KeyValue(@"ACT\APFWOutlookAddressBooks\1", "user"));

            // The setter takes no path; the value is expected under the same bundle key the
            // fixture wrote.
            Utilities.HKCUSOFTWARE_SetKeyValue("probe", "42");
            Assert.Equal("42", Utilities.HKCUSOFTWARE_KeyValue(@"ACT\APFWOutlookAddressBooks\1", "probe"));
        }

        [Fact]
        public void An_async_command_without_a_predicate_is_enabled_and_one_with_a_predicate_asks_it()
        {
            // A null predicate means the command can always execute; when a predicate is given,
            // CanExecute returns its answer for the parameter.
            Assert.True(new DalviDor.WPF.CommandBaseAsync(null, p => Task.CompletedTask).CanExecute(null));
            Assert.False(new DalviDor.WPF.CommandBaseAsync(p => p != null, p => Task.CompletedTask).CanExecute(null));
        }

        [Fact]
        public void LinqExtensions_keep_the_items_matching_none_some_or_exactly_one()
        {
            var first = new[] { "a", "b", "c", "d" };
            var second = new[] { 'a', 'b', 'b' };
            // Each string is compared with each char by its first letter. Except keeps strings
            // matching no char ("c", "d"), and Contains keeps those matching any. Intersect keeps
            // those matching exactly one: "b" matches both 'b's and is dropped, which leaves only
            // "a".
            Func<string, char, bool> same = (x, y) => x[0] == y;

            Assert.Equal(new[] { "c", "d" }, first.Except(second, same));
            Assert.Equal(new[] { "a", "b" }, first.Contains(second, same));
            Assert.Equal(new[] { "a" }, first.Intersect(second, same));
        }
    }
}
