/*
 * Keeps the add-in's user preferences in a StorageData object and persists them as XML in
 * per-user, per-assembly, roaming isolated storage. The constructor derives the file name from the
 * assembly name and loads at once, so the accessors work straight away. ReLoad re-reads the file
 * and Save overwrites it with the values in memory. Read and serialization failures are logged
 * through LogException rather than thrown. XEventArgs is an event argument that carries only an
 * integer hash code.
 */
namespace DalviDor
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;
    using System.Windows.Forms;
    using Act.Outlook.Service.Shared;
    using Act.Outlook.Service.Interfaces;

    public class ApplicationStorage
    {
        /// <summary>
        /// Load and save both use this name, so they address the same file.
        /// </summary>
        private readonly string settingsFileName;
        /// <summary>
        /// Starts from the StorageData defaults, so a missing or unreadable file leaves
        /// ShowContactCreatedMessage true.
        /// </summary>
        private StorageData storageData = new StorageData();

        /// <summary>
        /// Constructor
        /// </summary>
        public ApplicationStorage()
        {
            // set settings file name
            settingsFileName = Assembly.GetAssembly(GetType()).GetName().Name + ".prefs";
            LoadData();
        }

        /// <summary>
        /// Charge les préférences
        /// </summary>
        private void LoadData()
        {
            IsolatedStorageFile storage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Roaming, null, null);
            // With no file, the defaults stay on first load; on ReLoad, the values already in
            // memory stay.
            if (storage.GetFileNames(settingsFileName).Count() == 0)
                return;

            try
            {
                using (Stream stream = new IsolatedStorageFileStream(settingsFileName, FileMode.OpenOrCreate, storage))
                {
                    if (stream != null)
                    {
                        try
                        {
                            XmlSerializer serializer = new XmlSerializer(typeof(StorageData));
                            // The field is replaced only when deserialization succeeds; a corrupt
                            // file is logged and the previous object is kept.
                            storageData = (StorageData)serializer.Deserialize(stream);
                        }
                        catch (Exception ex)
                        {
                            LogException(ex, false);
                        }
                        finally
                        {
                            stream.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogException(ex, false);
            }
        }

        /// <summary>
        /// Relit les préférences
        /// </summary>
        internal void ReLoad()
        {
            LoadData();
        }

        /// <summary>
        /// Sauve les préférences
        /// </summary>
        internal void Save()
        {
            // Uses the same scope flags as LoadData, so the file is written to the store that
            // LoadData reads.
            IsolatedStorageFile storage = IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly | IsolatedStorageScope.Roaming, null, null);

            // FileMode.Create truncates any existing file, so each save replaces the whole
            // document. Only serialization errors are caught here; failures opening the store or
            // stream reach the caller.
            using (Stream stream = new IsolatedStorageFileStream(settingsFileName, FileMode.Create, storage))
            {
                if (stream != null)
                {
                    try
                    {
                        var serializer = new XmlSerializer(storageData.GetType());
                        serializer.Serialize(stream, storageData);
                    }
                    catch (Exception ex)
                    {
                        LogException(ex, false);
                    }
                    finally
                    {
                        stream.Close();
                    }
                }
            }
        }

        #region Accessors
        /// <summary>
        /// Changes the in-memory value only; the value reaches disk only when Save is called.
        /// </summary>
        internal bool ShowContactCreatedMessage
        {
            get { return storageData.ShowContactCreatedMessage; }
            set { storageData.ShowContactCreatedMessage = value;}
        }

        /// <summary>
        /// Without a registered logging service nothing is logged or shown. In debug configuration
        /// the full exception text, including the stack trace, replaces the plain message.
        /// </summary>
        private void LogException(System.Exception se, bool showMessage)
        {
            ILoggingService ls = (ILoggingService)Services.GetServiceProvider().GetService(typeof(ILoggingService));
            if (ls != null)
            {
                IConfigDebug config = null;
                try
                {
                    // The lookup is wrapped because the cast to IConfigDebug can fail; in that
                    // case plain messages are used.
                    config = (IConfigDebug)Services.GetServiceProvider().GetService(typeof(IConfigurationService));
                }
                catch
                {
                    // do nothing
                }

                string message = se.Message;
                if (config != null)
                {
                    if (config.IsDebug.Equals(true))
                    {
                        message = se.ToString();
                    }
                }

                if (showMessage)
                {
                    MessageBox.Show(message, GlobalResource.ACT, MessageBoxButtons.OK, MessageBoxIcon.Error);                    
                }

                try
                {
                    ls.LogMessage(new LogInfo(message, se.Source, EventLogEntryType.Error));
                }
                catch
                {
                    // ok very odd but if we get an exception because we cannot connect to the database
                    // dont stop the caller just dont log the exception
                }
            }
        }
        #endregion


        #region Nested type: StorageData

        [Serializable]
        [XmlType(Namespace = "http://settings.example/DalviDor")]
        public class StorageData
        {
            /// <summary>
            /// XmlSerializer only overwrites fields whose elements are present, so a file without
            /// this element keeps it true.
            /// </summary>
            public bool ShowContactCreatedMessage = true;
        }

        #endregion


    }

    public class XEventArgs : EventArgs
    {
        /// <summary>
        /// Set once by the internal constructor and read-only afterwards.
        /// </summary>
        readonly int myHashCode;

        public int HashCode
        {
            get { return myHashCode; }
        }

        internal XEventArgs(int hashCode)
        {
            myHashCode = hashCode;
        }
    }

}
