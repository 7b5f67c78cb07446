/*
 * Creates Act contacts from a list of display name and email pairs on a worker thread while a
 * modal progress dialog is shown. Run builds the thread and the dialog, passing this object as the
 * background task, starts the worker, then shows the dialog. CreateContacts raises Progress once
 * per processed record and Done at the end, and records skipped as duplicates are collected for
 * Dupes. HaltWorker sets a flag the loop checks before each record, and the same flag backs
 * Cancelled.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Resources;
using System.Threading;

using ActOutlook90;
using Act.Framework;
using Act.Framework.Contacts;
using Act.Shared.Windows.Forms;
using Act.Shared.Localization;


namespace DalviDor
{
    class ProgressControl : IBackgroundTask
    {
        #region Data Members
        private ActFramework m_framework = null;
        private List<AddressStruct> m_AddressRecords = null;

        private BackgroundTaskProgressDialog m_progressDialog = null;
        private bool m_halt = false;
        private System.Threading.Thread m_ContactCreaterThread = null;
        private ThreadStart m_threadProc;
        /// <summary>
        /// Built fresh at the start of CreateContacts, so Dupes is null before a run and afterwards
        /// holds only the last run's skipped records.
        /// </summary>
        private List<AddressStruct> m_dupeList;

        private ResourceManager globalResource = null;
        #endregion


        #region Construction

        public ProgressControl( List<AddressStruct> records, ActFramework framework )
        {
            m_AddressRecords = records;
            m_framework = framework;

            //Set Up Threading
            m_threadProc = new ThreadStart( CreateContacts );
        }

        #endregion


        #region IBackgroundTask Members

        public bool Cancelled
        {
            get// return true to cancel the process
            {
                return m_halt;
            }
        }

        public int Count
        {
            get//return the number of records in the backgroundprocess
            {
                return m_AddressRecords.Count;
            }
        }

        public List<AddressStruct> Dupes
        {
            get
            {
                return m_dupeList;
            }
        }

        public ResourceManager GlobalResource
        {
            get
            {
                if (globalResource != null)
                    return globalResource;

                globalResource = new ActResourceManager("DalviDor.GlobalResource", typeof(ProgressControl).Assembly);

                return globalResource;
            }
        }

        public void HaltWorker()
        {
            m_halt = true;
        }

        public event EventHandler Progress;
        public event EventHandler Done;

        public void Run()
        {
            // Clearing the flag lets the same object run again after an earlier halt.
            m_halt = false;
            m_ContactCreaterThread = new System.Threading.Thread(m_threadProc);

            string label = GlobalResource.GetString("ProgressLabel");
            string caption = GlobalResource.GetString("ProgressCaption");
            m_progressDialog = new BackgroundTaskProgressDialog(this, Count, caption, label);
            m_progressDialog.ControlBox = true;

            m_ContactCreaterThread.Start();
            // The dialog is shown only if the worker has not already finished; a run that ends
            // before this check returns without showing it.
            if (m_ContactCreaterThread.ThreadState == ThreadState.Unstarted || m_ContactCreaterThread.IsAlive)
                m_progressDialog.ShowDialog();
        }

        #endregion


        #region Routines

        /// <summary>
        /// Create Contacts for selected emails....
        /// </summary>
        protected void CreateContacts()
        {
            if (m_AddressRecords != null)
            {
                try
                {
                    ContactManager cMgr = m_framework.Contacts;
                    m_dupeList = new List<AddressStruct>();

                    for (int iIndex = 0; iIndex < this.Count; iIndex++)
                    {
                        // Setting the index to Count ends the loop after the increment, so no
                        // further record is touched once halted.
                        if (m_halt)
                            iIndex = Count;
                        else
                        {

                            try
                            {
                                // create the contact...
                                Contact contact = cMgr.CreateContact();

                                //set the name...
                                contact.FullName = m_AddressRecords[iIndex].DisplayName;

                                //set the email address
                                var emailDescr = m_framework.Contacts.GetContactFieldDescriptor("TBL_CONTACT.BUSINESS_EMAIL", true);
                                emailDescr.SetValue(contact, m_AddressRecords[iIndex].EmailAddress);

                                // if duplicates avoided, and they exist, push to dupelist
                                // else save contact
                                bool bAvoidDupes = m_framework.Preferences.UserPreferences.GetBoolValue("GENERAL/DUPLICATECHECKING/ENABLE", true, true);
                                int iDupeCount = 0;

                                if (bAvoidDupes)
                                {
                                    ContactList dupesList = cMgr.GetDuplicateContacts(contact, true);
                                    iDupeCount = dupesList.Count;
                                }

                                // A record with any match is added to the duplicate list and its
                                // new contact is never saved. For example, with three records
                                // where only the second matches an existing contact, the first and
                                // third are saved, Dupes holds the second, and Progress is raised
                                // with 0, 1 and 2.
                                if (iDupeCount > 0)
                                    m_dupeList.Add(m_AddressRecords[iIndex]);
                                else
                                    contact.Update();

                                // The sender is the boxed zero-based record index, not this
                                // object, so handlers must cast it back to int.
                                if (Progress != null)
                                    Progress(iIndex, null);
                            }
                            catch (Exception e)
                            {
                                // A record that fails is shown and stops the run, as a failure
                                // outside the loop does, so the caller does not report success.
                                MessageBox.Show(e.Message);
                                HaltWorker();
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                    HaltWorker();
                }

            }
            // Done is raised even when the record list is null or the run was halted, always with
            // a boxed 0 as sender.
            if( Done != null )
              Done( 0, null );
        }

        #endregion
    }
}
