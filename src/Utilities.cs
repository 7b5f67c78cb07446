/*
 * Static helpers that read and write string values under the SOFTWARE key of the local-machine and
 * current-user registry hives, tracing each step to the add-in log. Each helper catches its own
 * exceptions, so a denied access shows up as a log line and a default result instead of an error.
 * The registry views differ: machine reads always use the 32-bit view, current-user reads follow
 * the process bitness, and the writer uses the 32-bit view.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using Win32 = Microsoft.Win32;

namespace DalviDor
{
    class Utilities
    {
        const string LOG_SOURCE = "Utilities";
        private static readonly Logger _log = Globals.ThisAddIn._log;

        #region [ Logging Windows Registry/WINAPI shortcuts ]
        /// <summary>
        /// Returns the string stored as value under HKLM\SOFTWARE\path. A missing key, a missing
        /// value or a non-string value such as a DWORD gives null, and so does an exception, since
        /// value_ret is still null at that point.
        /// </summary>
        public static string HKLMSOFTWARE_KeyValue(string path, string value)
        {
            string value_ret = null;

            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>HKLMSOFTWARE_KeyValue * Is64BitOperatingSystem {Environment.Is64BitOperatingSystem} Is64BitProcess {Environment.Is64BitProcess} {path}");
                // Registry32 makes a 64-bit process see the same keys a 32-bit process would,
                // which is the WOW6432Node branch on 64-bit Windows.
                using (Win32.RegistryKey hklmKey = Win32.RegistryKey.OpenBaseKey(Win32.RegistryHive.LocalMachine, Win32.RegistryView.Registry32))
                {
                    _log.WriteDebug(LOG_SOURCE, $">>HKLMSOFTWARE_KeyValue * hklmKey= {hklmKey}");
                    // Each step uses ?. so that a missing key leaves the later keys null instead
                    // of throwing. A using block accepts null and disposes each key that was
                    // opened.
                    using (Win32.RegistryKey softwareKey = hklmKey?.OpenSubKey(@"SOFTWARE"))
                    {
                        _log.WriteDebug(LOG_SOURCE, $">>HKLMSOFTWARE_KeyValue * softwareKey= {softwareKey}");
                        using (Win32.RegistryKey regKey = softwareKey?.OpenSubKey(path))
                        {
                            _log.WriteDebug(LOG_SOURCE, $">>HKLMSOFTWARE_KeyValue * regKey= {regKey}");
                            value_ret = regKey?.GetValue(value) as string;
                        }
                    }
                }
                _log.WriteDebug(LOG_SOURCE, $"<<HKLMSOFTWARE_KeyValue * value {value_ret}");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! HKLMSOFTWARE_KeyValue * value {path}\\{value} not found: {exc.Message}");
            }
            return value_ret;
        }

        /// <summary>
        /// The same lookup under HKCU, with the view matching the process. Missing keys or values
        /// return null, because the as cast overwrites the initial empty string. string.Empty is
        /// returned only when something throws before that assignment, for example when OpenBaseKey
        /// fails.
        /// </summary>
        public static string HKCUSOFTWARE_KeyValue(string path, string value)
        {
            string value_ret = string.Empty;

            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>HKCUSOFTWARE_KeyValue * Is64BitOperatingSystem {Environment.Is64BitOperatingSystem} Is64BitProcess {Environment.Is64BitProcess} {path}");
                using (Win32.RegistryKey hkcuKey = Win32.RegistryKey.OpenBaseKey(Win32.RegistryHive.CurrentUser, Environment.Is64BitProcess ? Win32.RegistryView.Registry64 : Win32.RegistryView.Registry32))
                {
                    using (Win32.RegistryKey softwareKey = hkcuKey?.OpenSubKey(@"SOFTWARE"))
                    {
                        using (Win32.RegistryKey regKey = softwareKey?.OpenSubKey(path))
                        {
                            value_ret = regKey?.GetValue(value) as string;
                        }
                    }
                }
                _log.WriteDebug(LOG_SOURCE, $"<<HKCUSOFTWARE_KeyValue * value {value_ret}");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! HKCUSOFTWARE_KeyValue * value {path}\\{value} not found: {exc.Message}");
            }
            return value_ret;
        }

        /// <summary>
        /// Writes value as a string named key into HKCU\SOFTWARE\ACT\APFWOutlookAddressBooks\1 when
        /// that key exists. Otherwise it makes sure APFWOutlookAddressBooks\2 exists under ACT and
        /// writes there.
        /// </summary>
        public static void HKCUSOFTWARE_SetKeyValue(string key, string value)
        {
            string value_ret = string.Empty;

            try
            {
                _log.WriteDebug(LOG_SOURCE, $">>HKCUSOFTWARE_SetKeyValue");

                using (Win32.RegistryKey hkcuKey = Win32.RegistryKey.OpenBaseKey(Win32.RegistryHive.CurrentUser, Win32.RegistryView.Registry32))
                {
                    using (Win32.RegistryKey softwareKey = hkcuKey?.OpenSubKey(@"SOFTWARE"))
                    {
                        Win32.RegistryKey regKey = softwareKey?.OpenSubKey(@"ACT\APFWOutlookAddressBooks\1", true);
                        // Each missing level is created and then reopened with write access,
                        // because OpenSubKey without true returns a read-only key.
                        if (regKey == null)
                        {
                            // SOFTWARE\ACT itself is never created. If it is absent, actKey is
                            // null, the CreateSubKey call below throws NullReferenceException, the
                            // catch logs it and no value is written.
                            Win32.RegistryKey actKey = softwareKey?.OpenSubKey(@"ACT", true);

                            if (actKey?.OpenSubKey("APFWOutlookAddressBooks") == null)
                            {
                                actKey.CreateSubKey("APFWOutlookAddressBooks");
                            }
                            Win32.RegistryKey apfwKey = actKey?.OpenSubKey("APFWOutlookAddressBooks", true);
                            if (apfwKey?.OpenSubKey("2") == null)
                            {
                                apfwKey.CreateSubKey("2");
                            }
                            regKey = apfwKey?.OpenSubKey("2", true);
                        }

                        // RegistryValueKind.String stores the value as REG_SZ.
                        using (regKey)
                        {
                            regKey.SetValue(key, value, Win32.RegistryValueKind.String);
                        }
                    }
                }
                _log.WriteDebug(LOG_SOURCE, $"<<HKCUSOFTWARE_SetKeyValue * value {value_ret}");
            }
            catch (Exception exc)
            {
                _log.WriteDebug(LOG_SOURCE, $"!!! HKCUSOFTWARE_SetKeyValue * value \\{value} not found: {exc.Message}");
            }
        }
        #endregion
    }
}
