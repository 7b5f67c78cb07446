/*
 * Links Outlook meetings, e-mails and addresses to an Act database for an Outlook add-in. It
 * creates, updates and deletes activities and occurrences, clears alarms, looks up and creates
 * contacts, and starts contact and calendar sync. Most public actions first log on through
 * FrameworkHelperLogon, using a shared FrameworkHelper that is built lazily, and the configured
 * database; they stop quietly unless the result is LoginSuccessful. After changing data they ask
 * the running desktop application to refresh its views through a TCP remoting URI.
 * GetAttachContacts instead logs on a fresh framework inside a retry loop. SelectContactsToCreate
 * stores its form in a field that CreateMultipleContacts then reads, so those two calls must come
 * in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

// Import what we need from the PADII dlls
using Act.Framework;
using DalviDor.Dialogs;
using Act.Framework.Activities;  // public reference activity stuff
using Act.Framework.CalendarDelegates;
using Act.Framework.Lookups;
using Act.Framework.Users;

using ActOutlook90;

using Act.Outlook.Win.Integration;  
using Act.Outlook.Sync.Common;

using Act.Outlook.Service.Interfaces;
using Microsoft.Practices.Unity;
using System.ComponentModel;

using Act.Shared.Sync;
using Act.Outlook.Service.Desktop;
using System.Windows.Forms;
using System.Resources;
using Act.Shared.Localization;
using System.Threading;
using System.Globalization;
using Act.Shared.Windows.Forms;
using Act.Outlook.Integration;
using Act.Framework.Contacts;
using Act.Outlook.Addin.Shared;
using Act.Shared.Utilities;

namespace DalviDor
{

	/// <summary>
	/// Serves the add-in's requests and also acts as an IACTExceptionLogger, passing every logged
	/// exception to an ACTExceptionLogger created on first use.
	/// </summary>
	internal class ACTAddinActionHandler : IACTAddinActionHandler, IACTExceptionLogger
    {
		/// <summary>
		/// Result of FrameworkHelperLogon. LoginFail comes from a null database info or a LogOn
		/// call that returns false. LoginException is the starting value, and it is what callers
		/// get when an exception is caught and not rethrown.
		/// </summary>
		internal enum LoginResult {LoginSuccessful, LoginFail, LoginException}
        /// <summary>
        /// Stays null until the ExceptionLogger property first runs.
        /// </summary>
        private ACTExceptionLogger exceptionLogger;
        /// <summary>
        /// Backing field for FrameworkHelper. AddinCleanup reads this field directly, so cleanup
        /// never creates a helper just to log it off.
        /// </summary>
        private FrameworkHelper frmHelper;

        public ACTAddinActionHandler()
        {
        }

        #region ResourceManager
        /// <summary>
        /// Static, so all instances and static helpers such as DisplayAnnoyingConfirmation share
        /// one manager; null until GlobalResource is first read.
        /// </summary>
        private static ResourceManager globalResource = null;
        public static ResourceManager GlobalResource
        {
            get
            {
                if (globalResource != null)
                {
                    return globalResource;
                }
                // Built from the assembly that holds ProgressControl, and kept for every later
                // read.
                globalResource = new ActResourceManager("DalviDor.GlobalResource",
                    typeof(ProgressControl).Assembly);
                return globalResource;
            }
        }

        #endregion

        #region Const Prperties

        #region QueuePath
        /// <summary>
        /// Comes from a static on HistoryQueuePath, so every handler reports the same path.
        /// </summary>
        public string QueuePath
        {
            get { return HistoryQueuePath.StaticQueuePath; }
        }
        #endregion

        #region CalendarIntegrationIsSupported
        public bool CalendarIntegrationIsSupported
        {
            get { return true; }
        }
        #endregion

        #region framework
        /// <summary>
        /// One helper per handler: every action on this instance that logs on through this property
        /// shares the same framework session.
        /// </summary>
        internal FrameworkHelper FrameworkHelper
        {
            get
            {
                if (frmHelper == null)
                {
                    // Resolves the framework from the Unity container held by the global service
                    // provider; only the first read does this.
                    IUnityContainer uc = Services.GetServiceProvider().GetService(typeof(IUnityContainer)) as IUnityContainer;
                    ActFramework framework = uc.Resolve<ActFramework>();
                    frmHelper = new FrameworkHelper(framework);
                }
                return frmHelper;
            }
        }
        #endregion
        #endregion

        #region Does what the plug-in does in the API

        #region IsAddinUpToDate
        /// <summary>
        /// Performs no update check and reports true on every call.
        /// </summary>
        public bool IsAddinUpToDate(IWin32Window parentWindow)
        {
            #region check for Updates
            // ACT!09 doesn't have update requirement
            #endregion
            return true;
        }
        #endregion

        #region AddinCleanup
        /// <summary>
        /// Logs off only when a helper was created and its framework reports being logged on;
        /// otherwise nothing happens.
        /// </summary>
        public void AddinCleanup()
        {
            if (frmHelper != null)
            {
                if (frmHelper.Framework.IsLoggedOn)
                {
                    frmHelper.Framework.LogOff();
                }
            }
        }
        #endregion

        #region SetCulture
        public void SetLocalizedCulture()
        {
            // The installed culture comes from a resource manager built for this handler's type.
            Act.Shared.Localization.ComponentResourceManager mgr = new Act.Shared.Localization.ComponentResourceManager(GetType());
            // Sets formatting and UI culture on the calling thread only; other threads keep their
            // own cultures.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(mgr.GetInstalledCulture());
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture;
        }
        #endregion

        #region DismissActAlarm
        /// <summary>
        /// Clears the alarm on the activity linked to the meeting. It does nothing if logon fails,
        /// the meeting holds no activity ID, or no instance is found. Views are refreshed only
        /// after an alarm was cleared.
        /// </summary>
        public void DismissActAlarm(OutlookMeeting outlookMeeting)
        {
            LoginResult loginResult = FrameworkHelperLogon(null, FrameworkHelper, ConfigurationService.Database, false);
            if (loginResult == LoginResult.LoginSuccessful)
            {
                #region try to get the corresponding activity
                if (outlookMeeting.ActActivityID != null)
                {
                    // The lookup can return several instances for one ID; only the first has its
                    // alarm cleared.
                    ActivityList actList = FrameworkHelper.Framework.Activities.GetActivityInstancesByActivityId(new Guid[] {outlookMeeting.ActActivityID.Value}, null);

                    if (actList.Count > 0)
                    {
                        FrameworkHelper.Framework.Activities.ClearAlarm(new Activity[] { actList[0] });
                        OfficeAddinRefreshActViews();
                    }
                }
                #endregion
            }
        }

        #endregion

        #region DeleteOccurrence

        /// <summary>
        /// Deletes chosen occurrences of one activity. Matching is by calendar day: each occurrence
        /// time is cut to its date, giving midnight, so entries in the list must be midnight values
        /// to match anything.
        /// </summary>
        public void DeleteOccurrences(List<DateTime> occurrenceToBeDeletedList, Guid activityID)
        {
            LoginResult loginResult = FrameworkHelperLogon(null, FrameworkHelper, ConfigurationService.Database, false);
            if (loginResult == LoginResult.LoginSuccessful)
            {
                // Finds the earliest and latest requested dates to bound the query. Example: 3 Mar
                // and 7 Mar give min 3 Mar 00:00 and max 7 Mar 00:00.
                DateTime min = DateTime.MaxValue;
                DateTime max = DateTime.MinValue;

                foreach (DateTime occurrenceDate in occurrenceToBeDeletedList)
                {
                    if (min > occurrenceDate)
                    {
                        min = occurrenceDate;
                    }
                    if (max < occurrenceDate)
                    {
                        max = occurrenceDate;
                    }
                }
                // Moves the end one day on, so occurrences later on the last day fall in range; 7
                // Mar 00:00 becomes 8 Mar 00:00.
                max = max.AddDays(1);

                List<IActivityFilterCriteria> criterias = new List<IActivityFilterCriteria>();
                // Limits the list to instances of the given activity ID; the date range alone
                // would also return other activities.
                criterias.Add(new ActivityComparisonFilterCriteria(new ActivityFieldDescriptor(ActivityField.ActivityId), ComparisonFilterCriteria.Operation.Equals, activityID));

                ActivityList actList = FrameworkHelper.Framework.Activities.GetActivityList(null, criterias.ToArray(), min, max);

                List<Activity> actToBeDeletedList = new List<Activity>();
                foreach (Activity act in actList)
                {
                    // Turning the time into a short date string and parsing it back drops the
                    // time, using the current culture's format. Example: an occurrence at 7 Mar
                    // 14:30 becomes 7 Mar 00:00 and matches that entry.
                    if (occurrenceToBeDeletedList.Contains(DateTime.Parse(act.OccurTime.ToShortDateString())))
                    {
                        actToBeDeletedList.Add(act);
                    }
                }

                // Deletes and refreshes only when at least one occurrence matched. The third
                // argument is false here, while DeleteActivity passes true.
                if (actToBeDeletedList.Count > 0)
                {
                    CalendarDelegateGrantor accessor = FrameworkHelper.Framework.CalendarDelegates.UserAsDelegationGrantor();
                    FrameworkHelper.Framework.Activities.DeleteActivities(actToBeDeletedList.ToArray(), accessor, false);
                    OfficeAddinRefreshActViews();
                }
            }
        }
        #endregion

        #region DeleteActivity
        /// <summary>
        /// Deletes the activity linked to a meeting removed in Outlook. Every guard must hold:
        /// meeting not null, source Outlook, host, database and activity ID set, logon successful,
        /// and the stored host and database equal to the current session's. A meeting linked to
        /// another database is left alone.
        /// </summary>
        public void DeleteActivity(OutlookMeeting outlookMeeting)
        {
            if (outlookMeeting != null &&
                outlookMeeting.Source == Act.Shared.Sync.SourceType.Outlook &&
                !string.IsNullOrEmpty(outlookMeeting.ActHost) &&
                !string.IsNullOrEmpty(outlookMeeting.ActDatabase))
            {
                #region load Act!
                if (outlookMeeting.ActActivityID != null)
                {
                    #region try to get the corresponding activity
                    // The initial false value is overwritten on the next line.
                    bool loggedOn = false;
                    loggedOn = FrameworkHelperLogon(null, FrameworkHelper, ConfigurationService.Database, false) == LoginResult.LoginSuccessful;
                    if (loggedOn)
                    {
                        if (outlookMeeting.ActHost.Equals(FrameworkHelper.Framework.CurrentHost)
                            && outlookMeeting.ActDatabase.Equals(FrameworkHelper.Framework.CurrentDatabase))
                        {
                            ActivityList actList = FrameworkHelper.Framework.Activities.GetActivityInstancesByActivityId(new Guid[] {outlookMeeting.ActActivityID.Value}, null);

                            if (actList.Count > 0)
                            {
                                User user = FrameworkHelper.Framework.CurrentUser;
                                Activity actToBeRemoved = actList[0];
                                // Deletes only an uncleared activity whose accessor is the current
                                // user; cleared activities and other users' activities stay.
                                if (!actToBeRemoved.IsCleared &&
                                    actToBeRemoved.AccessorId == user.ID)
                                {
                                    CalendarDelegateGrantor accessor = FrameworkHelper.Framework.CalendarDelegates.UserAsDelegationGrantor();
                                    FrameworkHelper.Framework.Activities.DeleteActivity(actToBeRemoved, accessor, true);
                                    OfficeAddinRefreshActViews();
                                }
                            }
                        }
                    }
                    #endregion
                }
                #endregion
            }
        }
        #endregion

        #region CreateActivity
        /// <summary>
        /// Creates or updates the activity for an Outlook invitation, following the configured
        /// options. doNotCreateActivity returns before logon. Otherwise the linked activity is
        /// reused if it belongs to the current host and database; if not, a new appointment is made
        /// and linked. Meeting data, attachments and the alarm flag are then copied in, and the
        /// activity is saved through the scheduling dialog or directly. Last, the Outlook reminder
        /// is adjusted, the meeting is saved and views are refreshed.
        /// </summary>
        public void CreateActivity(IServiceProvider serviceProvider, OutlookMeeting outlookMeeting)
        {
            // Stays false when the dialog is cancelled, when the organizer lacks Edit access, or
            // when the option matches neither create branch; the reminder logic below reads it.
            bool createdOrUpdated = false;

            if (ConfigurationService.OutlookInvitationCreateActivityOption == OutlookInvitationCreateActivityOptions.doNotCreateActivity)
            {
                #region do nothing
                return;     // ***** EXIT EARLY *****
                #endregion
            }

            LoginResult loginResult = FrameworkHelperLogon(null, FrameworkHelper, ConfigurationService.Database, false);
            if (loginResult == LoginResult.LoginSuccessful)
            {
                #region get corresponding activity
                IActivity activity = null;

                bool activityCreated = false;
                // A stored ID is used only when its host and database equal the current session's,
                // so an ID from another database is never looked up here.
                if (outlookMeeting.ActActivityID != null
                    && !string.IsNullOrEmpty(outlookMeeting.ActDatabase)
                    && !string.IsNullOrEmpty(outlookMeeting.ActHost) &&
                    outlookMeeting.ActDatabase.Equals(FrameworkHelper.Framework.CurrentDatabase)
                    && outlookMeeting.ActHost.Equals(FrameworkHelper.Framework.CurrentHost))
                {
                    ActivityList actList = FrameworkHelper.Framework.Activities.GetActivityInstancesByActivityId(new Guid[] {outlookMeeting.ActActivityID.Value}, null);
                    if (actList.Count > 0)
                    {
                        activity = actList[0];
                    }
                }
                if (activity == null)
                {
                    #region if corresponding activity is not got, create a new one
                    ActivityType actType = FrameworkHelper.Framework.Activities.GetActivityType(StandardActivityType.Appointment);
                    activity = FrameworkHelper.Framework.Activities.CreateActivity(actType, outlookMeeting.Start, outlookMeeting.End);
                    // The link is written before the user confirms anything. The meeting is saved
                    // at the end on every logged-on path, so the link stays even if the dialog is
                    // cancelled.
                    outlookMeeting.ActActivityID = activity.ActivityId;
                    outlookMeeting.ActDatabase = FrameworkHelper.Framework.CurrentDatabase;
                    outlookMeeting.ActHost = FrameworkHelper.Framework.CurrentHost;

                    activityCreated = true;
                    #endregion
                }
                #endregion

                // The wrapper is disposed at the end of the block; the changes are made on the
                // activity itself.
                using (ActAppointment act = new ActAppointment(activity, FrameworkHelper.Framework))
                {
                    #region load outlook appointment into activity
                    outlookMeeting.CopyToAct(act, ConfigurationService.IsOutlookInvitationCreateContacts);
                    // True only when the meeting had attachments; decides below whether a
                    // cancelled new activity is looked up and deleted.
                    bool attachmentsChanged = SetAttachments(outlookMeeting, activity);
                    // Turns the activity alarm on for actOnly and actAndOutlook; any other option
                    // turns it off.
                    activity.IsAlarmed = (ConfigurationService.OutlookInvitationAlarmsOption == OutlookInvitationAlarmsOptions.actOnly ||
                                            ConfigurationService.OutlookInvitationAlarmsOption == OutlookInvitationAlarmsOptions.actAndOutlook);
                    #endregion

                    #region create activity according to options
                    if (ConfigurationService.OutlookInvitationCreateActivityOption == OutlookInvitationCreateActivityOptions.createActivityWithDialog)
                    {
                        // The dialog appears only when the organizer has at least Edit access;
                        // otherwise nothing is saved and createdOrUpdated stays false.
                        if (activity.Organizer.CalendarAccessLevel >= CalendarAccessLevel.Edit)
                        {
                            IUnityContainer uc = serviceProvider.GetService(typeof(IUnityContainer)) as IUnityContainer;
                            using (Act.UI.SchedDialogOwnerEdit schedDlg = uc.Resolve<Act.UI.SchedDialogOwnerEdit>())
                            {
                                schedDlg.EnableSendInvitation = false;
                                if (DialogResult.OK == schedDlg.ShowForNewPrefilledActivity(activity, false))
                                {
                                    createdOrUpdated = true;
                                }
                                else
                                {
                                    // On cancel, deletion is tried only for an activity created in
                                    // this call that had attachments set; a reused activity, or a
                                    // new one without attachments, is not deleted here.
                                    if (activityCreated)
                                    {
                                        if (attachmentsChanged)
                                        {
                                            ActivityList actList = FrameworkHelper.Framework.Activities.GetActivityInstancesByActivityId(new Guid[] {activity.ActivityId}, null);

                                            if (actList.Count > 0)
                                            {
                                                Activity actToBeRemoved = actList[0];
                                                CalendarDelegateGrantor accessor = FrameworkHelper.Framework.CalendarDelegates.UserAsDelegationGrantor();
                                                FrameworkHelper.Framework.Activities.DeleteActivity(actToBeRemoved, accessor, true);

                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    else if (ConfigurationService.OutlookInvitationCreateActivityOption == OutlookInvitationCreateActivityOptions.createActivityWithoutDialog)
                    {
                        // Without the dialog, an activity with no contacts gets the user's own
                        // record before Update saves it.
                        if (activity.ActivityContacts.Count == 0)
                        {
                            #region add "MyRecord" as the contact
                            Contact contact = FrameworkHelper.Framework.Contacts.GetMyRecord();
                            activity.ActivityContacts.Add(contact);
                            #endregion
                        }

                        activity.Update();
                        createdOrUpdated = true;
                    }
                    #endregion
                }

                #region check if need to send reminder to Outlook
                // Examples: outlookOnly gives true, so the Outlook reminder is left as it is.
                // actOnly with a saved activity gives false, so SetAlarm(false, -1) turns the
                // Outlook reminder off. A cancelled dialog gives true through the last term.
                // SetAlarm is only ever called here with false.
                bool createAlarm = ConfigurationService.OutlookInvitationAlarmsOption == OutlookInvitationAlarmsOptions.outlookOnly ||
                                            ConfigurationService.OutlookInvitationAlarmsOption == OutlookInvitationAlarmsOptions.actAndOutlook ||
                                            !createdOrUpdated;
                if (!createAlarm)
                {
                    outlookMeeting.SetAlarm(createAlarm, -1);
                }
                #endregion

                // Runs on every logged-on path, including cancel and no-access, so the ID, host
                // and database written above persist.
                outlookMeeting.Save();
                OfficeAddinRefreshActViews();
            }
        }
        #endregion

        #region UpdateOccurrence
        /// <summary>
        /// Does not log on; it uses whatever session the shared framework holds. It builds a fresh
        /// ApplicationService and ActivityService on each call and hands the occurrence update to
        /// them.
        /// </summary>
        public void UpdateOccurrences(Guid actActivityId, DateTime occurrenceDate, OutlookAppointment occurrence)
        {
            ApplicationService applicationService = new ApplicationService(FrameworkHelper.Framework, ConfigurationService.Database);
            Act.Outlook.Win.Integration.ActivityService activityService = new Act.Outlook.Win.Integration.ActivityService(applicationService);
            activityService.UpdateOccurrence(occurrenceDate, actActivityId, occurrence.GetAppointment());
        }
        #endregion

        #region SetAttachments
        /// <summary>
        /// Copies Outlook attachments into the activity as path and display-name pairs. Returns
        /// true only when the list is non-null and non-empty and the activity is not null;
        /// otherwise it changes nothing and returns false.
        /// </summary>
        private bool SetAttachments(OutlookAppointment outlookAppointment, IActivity activity)
        {
            List<IAttachment> attachments = outlookAppointment.GetAttachments();
            if (attachments != null && attachments.Count > 0 && activity != null)
            {
                List<Attachment> refinedAttachments = new List<Attachment>();
                foreach (IAttachment attachment in attachments)
                {
                    refinedAttachments.Add(new Attachment(attachment.FilePath, attachment.DisplayName));
                }

                Act.Outlook.Win.Integration.ActivityService.SetAttachment(refinedAttachments, activity, FrameworkHelper.Framework);
                return true;
            }

            return false;
        }
        #endregion

        #region GetAttachContacts
        /// <summary>
        /// Lets the user attach Outlook senders to contacts. It uses its own new framework, not the
        /// shared helper, so this logon leaves other actions' session alone. On OK it returns the
        /// wrapped contacts and updates bPrivate and databaseInfo; in every other case it returns
        /// null and leaves both ref arguments unchanged.
        /// </summary>
        public IContact[] GetAttachContacts(IServiceProvider serviceProvider, IWin32Window parentWindow, ActOutlook90.AddressStruct[] senderEmails, ref bool bPrivate, ref IDatabaseInfo databaseInfo)
        {
            bool bLoggedOn = false;
            ActFramework framework = new ActFramework();
            framework.WriteOutPrefs = false;

            // Repeats logon after an invalid-logon answer of Yes and address-book setup. It stops
            // with null on No, on an empty address-book list, on a refused logon, or on any other
            // exception.
            while (!bLoggedOn)
            {
                // Read again on each pass, so a retry uses whatever the configuration holds after
                // the address-book setup below.
                IDatabaseInfo dbi = ConfigurationService.Database;
                try
                {
                    // A logon refused without an exception ends with null, as the other failures do.
                    if (!GetAttachContactsLogonFramework(parentWindow, framework, dbi))
                    {
                        return null;
                    }
                    bLoggedOn = true;
                }
                // if PAD password or PAD UID is invalid, the InvalidLogonException will be thrown
                catch (InvalidLogonException)
                {
                    if (DialogResult.No == MessageBox.Show(
                        parentWindow,
                        GlobalResource.GetString("InvalidLogonCorrectPrompt"),
                        GlobalResource.GetString("ACT"),
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Warning))
                    {
                        return null;
                    }

                    // After a Yes, the user gets address-book setup; if no address books are left
                    // afterwards, the method gives up, otherwise the loop tries logon again.
                    OutlookAddressBook.ConfigureAddressBooks(parentWindow, false);
                    if ((this.AddressBookService.AddressBooks == null) || (AddressBookService.AddressBooks.Count == 0))
                    {
                        return null;
                    }
                }
                catch (Exception)
                {
                    // other exception will be catched and returned false
                    return null;
                }
            }
            AttachContacts attachContactsDialog = new AttachContacts();
            string[] senders = new string[senderEmails.Length];
            // Copies the addresses index by index, so the order matches senderEmails even though
            // the loop counts down.
            for (int i = senderEmails.Length - 1; i >= 0; i--)
            {
                senders[i] = senderEmails[i].EmailAddress;
            }

            if (attachContactsDialog.Display(framework, bPrivate, senders, parentWindow) == DialogResult.OK)
            {
                // The as cast gives null when the selected item is not an ABDatabaseItem.
                databaseInfo = attachContactsDialog.SelectedDatabaseItem as ABDatabaseItem;
                bPrivate = attachContactsDialog.PrivateHistory;
                return FrameworkContactWrapper.CreateWrappedContactArray(attachContactsDialog.Contacts);
            }

            return null;
        }

        #endregion

        #region AllowEmailAttachments
        public bool AllowEmailAttachments
        {
            get
            {
                // Stays true when logon fails, so a failed logon never disallows e-mail
                // attachments; otherwise the framework's setting is returned.
                bool allow = true;
                LoginResult loginResult = FrameworkHelperLogon(null, FrameworkHelper, ConfigurationService.Database, false);
                if (loginResult == LoginResult.LoginSuccessful)
                {
                    #region call allowEmailAttachments
                    allow = FrameworkHelper.Framework.SupplementalFileManager.AllowEmailAttachments;
                    #endregion
                }
                return allow;

            }
        }
        #endregion

        #region AllowFileAttachments
        public bool AllowFileAttachments
        {
            get
            {
                // Same rule as AllowEmailAttachments: true unless a successful logon reports
                // otherwise.
                bool allow = true;
                LoginResult loginResult = FrameworkHelperLogon(null, FrameworkHelper, ConfigurationService.Database, false);
                if (loginResult == LoginResult.LoginSuccessful)
                {
                    #region call allowFileAttachment
                    allow = FrameworkHelper.Framework.SupplementalFileManager.AllowFileAttachments;
                    #endregion
                }
                return allow;
            }
        }
        #endregion

        #region Database
        public IDatabaseInfo DefaultDatabase
        {
            get
            {
                // Returns null when the configured database is not an ABDatabaseItem.
                return DatabaseControlHelper.ConfiguredDatabase(Services.GetServiceProvider()) as ABDatabaseItem;
            }
        }
        #endregion

        #region New Contact
        /// <summary>
        /// Shows the new-contact dialog. On OK it shows the duplicates dialog when duplicates were
        /// found, and otherwise the saved-contact confirmation. It clears selectContactsForm first,
        /// so running this between SelectContactsToCreate and CreateMultipleContacts discards the
        /// stored form.
        /// </summary>
        public void DisplayNewContactDialog(IWin32Window parentWindow, ActOutlook90.AddressStruct contactInfo)
        {
            NewContact newContact = null;
            DupesControl dupesControl = null;

            selectContactsForm = null;
            newContact = new NewContact();

            try
            {
                newContact.Display(parentWindow, contactInfo);
                if (newContact.DialogResult == DialogResult.OK)
                {
                    // dupesControl is still null at this point, so the outcome depends only on the
                    // duplicates list.
                    if (newContact.dupesList != null &&
                        newContact.dupesList.Count > 0 &&
                        dupesControl == null)
                    {
                        dupesControl = new DupesControl();
                        dupesControl.Display(parentWindow, newContact.dupesList);
                        dupesControl.Dispose();
                        dupesControl = null;
                    }
                    else
                    {
                        DisplayAnnoyingConfirmation();
                    }
                }
            }
            catch (Exception err)
            {
                // Exceptions are logged without a message to the user and are not rethrown.
                LogException(err, false);  // Logs exception to error log file
            }
            // Runs whether or not the dialog threw, since every exception above is logged, not
            // rethrown.
            newContact.Cleanup();
            newContact.Dispose();
            newContact = null;
        }
        #endregion

        #region Select Contacts
        /// <summary>
        /// Set by SelectContactsToCreate on OK and read by CreateMultipleContacts for its
        /// framework; cleared on cancel, in CreateMultipleContacts' finally, and at the start of
        /// DisplayNewContactDialog.
        /// </summary>
        private SelectContacts selectContactsForm = null;
        /// <summary>
        /// On OK it sets selectedDatabase, appends the chosen items to selectedAddresses, keeps the
        /// form for CreateMultipleContacts and returns true. The caller must pass a non-null list,
        /// and existing entries stay. On cancel it clears the form and returns false, leaving both
        /// ref arguments unchanged.
        /// </summary>
        public bool SelectContactsToCreate(IWin32Window parentWindow, List<ActOutlook90.AddressStruct> emailAddresses,
            ref IDatabaseInfo selectedDatabase, ref List<ActOutlook90.AddressStruct> selectedAddresses)
        {
            // The form takes a list of objects, so the addresses are copied into one in their
            // original order.
            List<Object> temp = new List<Object>();

            for (int pos = 0; pos < emailAddresses.Count; pos++)
            {
                temp.Add(emailAddresses[pos]);
            }

            selectContactsForm = new SelectContacts(temp);
            if (selectContactsForm.ShowDialog(parentWindow) == DialogResult.OK)
            {
                selectedDatabase = selectContactsForm.selectActDatabaseControl.SelectedItem;
                foreach (Object item in selectContactsForm.SelectedItems)
                {
                    // The as cast adds null for any selected item that is not an AddressStruct.
                    selectedAddresses.Add(item as ActOutlook90.AddressStruct);
                }
                return true;
            }
            selectContactsForm = null;
            return false;
        }

        /// <summary>
        /// Creates contacts in the framework of the form stored by SelectContactsToCreate. It
        /// returns true once the progress run finishes and false after an exception is logged; the
        /// stored form is cleared either way.
        /// </summary>
        public bool CreateMultipleContacts(IWin32Window parentWindow, List<ActOutlook90.AddressStruct> emailAddresses, IDatabaseInfo databaseInfo)
        {
            try
            {
                ProgressControl progressControl = null;

                progressControl = new ProgressControl(emailAddresses, selectContactsForm.FrameworkHelper.Framework);
                progressControl.Run();

                // Shows any duplicates found; otherwise shows the confirmation, unless the run was
                // cancelled.
                if (progressControl != null && progressControl.Dupes != null && progressControl.Dupes.Count > 0)
                {
                    DupesControl dupesControl = new DupesControl();
                    dupesControl.Display(parentWindow, progressControl.Dupes);
                    dupesControl.Dispose();
                    dupesControl = null;
                }
                else if (progressControl != null && !progressControl.Cancelled)
                {
                    DisplayAnnoyingConfirmation();
                }
                return true;
            }
            catch (Exception err)
            {
                LogException(err, false);  // Logs exception to error log file
            }
            finally
            {
                selectContactsForm = null;
            }
            return false;
        }
        #endregion

        #region CreateActivity
        /// <summary>
        /// Turns an e-mail into an appointment for a contact and, if the user sends it as e-mail,
        /// into an Outlook meeting. After logon the contact is chosen, the activity is prefilled
        /// and shown in the scheduling dialog. On OK with SendAsEmail, the meeting gets the
        /// activity's data, its attachments and an exported activity file, plus a reminder, and is
        /// then saved and displayed.
        /// </summary>
        public void CreateActivity(IServiceProvider serviceProvider, IWin32Window parentWindow, bool useMyRecord,
            string contactName, string emailAddress, DateTime activityDate, string subject, string bodyText, string bodyHTML,
            bool messageIsHTML)
        {
            try
            {
                LoginResult result = FrameworkHelperLogon(parentWindow, FrameworkHelper, ConfigurationService.Database, false);
                if (result == LoginResult.LoginSuccessful)
                {
                    //Check if we need a contact
                    Contact myContact = null;
                    // useMyRecord picks the user's own record; otherwise LookupContact searches by
                    // e-mail and name and may ask the user to choose.
                    if (useMyRecord)
                    {
                        myContact = FrameworkHelper.Framework.Contacts.GetMyRecord();
                    }
                    else
                    {
                        myContact = LookupContact(FrameworkHelper.Framework, emailAddress, contactName, parentWindow);
                    }

                    // Null means the lookup had nothing to offer, for example when both e-mail and
                    // name are blank; no activity is created then.
                    if (myContact == null)
                    {
                        // User didn't select a contact.
                        return;
                    }

                    ContactList contactList = FrameworkHelper.Framework.Contacts.GetContactAsContactList(myContact);
                    ActivityType type = FrameworkHelper.Framework.Activities.GetActivityType(StandardActivityType.Appointment);

                    ActivityTemplate newActivity = FrameworkHelper.Framework.Activities.CreateActivity(type, activityDate);
                    newActivity.ActivityContacts = new ActivityContactCollection(contactList);
                    // A blank body becomes three spaces rather than an empty string.
                    newActivity.Details = string.IsNullOrEmpty(bodyText) ? "   " : bodyText;
                    newActivity.Regarding = subject;

                    IUnityContainer uc = serviceProvider.GetService(typeof(IUnityContainer)) as IUnityContainer;
                    using (Act.UI.SchedDialogOwnerEdit schedDlg = uc.Resolve<Act.UI.SchedDialogOwnerEdit>())
                    {
                        // The Outlook meeting is built only when the dialog returns OK and the
                        // activity is marked to send as e-mail; otherwise nothing more happens
                        // here.
                        if (schedDlg.ShowForNewPrefilledActivity(newActivity, true) == DialogResult.OK && newActivity.SendAsEmail)
                        {
                            using (OutlookMeeting appointment = OutlookEntityFactory<OutlookMeeting>.Create())
                            {
                                ActAppointment act = new ActAppointment(newActivity, FrameworkHelper.Framework);
                                appointment.CopyFromAct(act);
                                appointment.SetCustomBody();

                                List<IAttachment> attachments = new List<IAttachment>(act.Attachments.ToArray());

                                // Exports the activity to a file to attach. The file is deleted
                                // after AddAttachments, and both steps check that it exists in
                                // case no file was written.
                                string activityFile = Act.Framework.DataExchange.EntitiesToFileConvertor.ConvertActivitiesToFile(
                                    new string[] { newActivity.ActivityId.ToString() },
                                    FrameworkHelper.Framework);

                                if (File.Exists(activityFile))
                                {
                                    FileInfo fileInfo = new FileInfo(activityFile);
                                    attachments.Add(new Attachment(fileInfo.FullName, fileInfo.Name));
                                }
                                appointment.AddAttachments(attachments);
                                
                                if (File.Exists(activityFile))
                                {
                                    File.Delete(activityFile);
                                }

                                IConfigurationService service = ConfigurationService;
                                bool createAlarm = service.OutlookInvitationAlarmsOption == OutlookInvitationAlarmsOptions.outlookOnly ||
                                                service.OutlookInvitationAlarmsOption == OutlookInvitationAlarmsOptions.actAndOutlook;

                                // Uses the activity's lead minutes; createAlarm is false unless
                                // the option is outlookOnly or actAndOutlook.
                                appointment.SetAlarm(createAlarm, newActivity.LeadMinutes);

                                appointment.Save();
                                appointment.Display();
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure in the whole flow is logged silently, since logon here is called
                // without rethrow.
                LogException(err, false);
            }
        }
        #endregion

        #region SynchronizeActivity
        /// <summary>
        /// Runs contact sync if it is enabled. Otherwise it asks, and on Yes only opens the sync
        /// preferences asynchronously; no sync runs during that call.
        /// </summary>
        public void SyncContacts()
        {
            #region check synchronizer setting
            ISyncInfo syncInfo = OutlookSyncHelper.GetSyncInfo(ServiceProviderType.Act);
            if (syncInfo.IsContactSyncEnabled)
            {
                OutlookSyncHelper.SynchronizeContacts(ServiceProviderType.Act);
            }
            else
            {
                #region if synchronizer is not enabled, ask user if they want to enable it
                bool enable = DialogResult.Yes == MessageBox.Show(
                    GlobalResource.GetString("ContactSyncNotEnabled"),
					GlobalResource.GetString("ACT"), MessageBoxButtons.YesNo);
                    
                if (enable)
                {
                    OutlookSyncHelper.ShowPreferencesAsynchronously(ServiceProviderType.Act);
                }
                #endregion
            }
            #endregion
        }

        /// <summary>
        /// Same flow as SyncContacts, but for activity sync and its own prompt text.
        /// </summary>
        public void SyncCalendar()
        {
            #region check synchronizer setting
            ISyncInfo syncInfo = OutlookSyncHelper.GetSyncInfo(ServiceProviderType.Act);
            if (syncInfo.IsActivitySyncEnabled)
            {
                OutlookSyncHelper.SynchronizeActivities(ServiceProviderType.Act);
            }
            else
            {
                #region if synchronizer is not enabled, ask user if they want to enable it
                bool enable = DialogResult.Yes == MessageBox.Show(
                    GlobalResource.GetString("CalendarSyncNotEnabled"),
					GlobalResource.GetString("ACT"), MessageBoxButtons.YesNo);

                if (enable)
                {
                    OutlookSyncHelper.ShowPreferencesAsynchronously(ServiceProviderType.Act);
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #endregion

        #region Exception Logging Methods

        #region LogException
        /// <summary>
        /// Created on first use from the global service provider and reused after that.
        /// </summary>
        private ACTExceptionLogger ExceptionLogger
        {
            get 
            {
                if (exceptionLogger == null)
                {
                    exceptionLogger = new ACTExceptionLogger(Services.GetServiceProvider());
                }
                return exceptionLogger;
            }
        }

        public void LogException(Exception se)
        {
            ExceptionLogger.LogException(se);
        }

        public void LogException(Exception se, bool showMessage)
        {
            ExceptionLogger.LogException(se, showMessage);
        }
        #endregion
        #region shortcuts to Services
        #region ConfigurationService
        /// <summary>
        /// Fetched from the service provider on every access, not cached; the as cast gives null if
        /// the service is missing or of another type.
        /// </summary>
        private IConfigurationService ConfigurationService
        {
            get 
            {
                IConfigurationService configurationService = Services.GetServiceProvider().GetService(typeof(IConfigurationService)) as IConfigurationService;
                return configurationService;
            }
        }
        #endregion

        #region AddressBookService
        /// <summary>
        /// Like ConfigurationService, resolved anew on every access.
        /// </summary>
        internal IOutlookAddressBookService AddressBookService
        {
            get 
            {
                IOutlookAddressBookService addressBookService = Services.GetServiceProvider().GetService(typeof(IOutlookAddressBookService)) as IOutlookAddressBookService;
                return addressBookService;
            }
        }
        #endregion
        #endregion
        #region OfficeAddinRefreshActViews
        /// <summary>
        /// Asks the running desktop application, through its remoting object at LibraryTabURI, to
        /// refresh its views. Every exception is swallowed, so a failed refresh never fails the
        /// action that called it.
        /// </summary>
        protected void OfficeAddinRefreshActViews()
        {
            try
            {
                // Get reference to the remoting object.
                Act.UI.Remoting.Common.IOfficeAddin iact = (Act.UI.Remoting.Common.IOfficeAddin)Activator.GetObject(
                typeof(Act.UI.Remoting.Common.IOfficeAddin),
                LibraryTabURI);

                iact.RefreshActViews();
            }
            catch
            {
            }
        }
        #endregion
        #endregion

        #region Helper methods

        #region LibraryTabURI
        private string LibraryTabURI
        {
            get
            {
                if (tcpPortNumber == null)
                {
                    #region initialize tcp channel
                    // get tcp port number
                    tcpPortNumber = new TcpPortNumber(TCPChannelName);

                    #endregion
                }
                return string.Concat("tcp://localhost:" + tcpPortNumber.Number + "/" + SOAPFullPath);
            }
        }
        readonly static string TCPChannelName = "InternetServicesLibraryTab";
        readonly static string SOAPFullPath = "LibraryTab.soap";
        private TcpPortNumber tcpPortNumber;
        #endregion

        #region GetAttachContactsLogonFramework

        /// <summary>
        /// Wraps the given framework in a new helper and logs it on with rethrow enabled, so logon
        /// exceptions reach the retry loop in GetAttachContacts.
        /// </summary>
        private bool GetAttachContactsLogonFramework(IWin32Window parentWindow, ActFramework framework, IDatabaseInfo dbi)
        {
            FrameworkHelper helper = new FrameworkHelper(framework);
            // Passes true so logon exceptions reach the retry loop in GetAttachContacts. Returns
            // whether the logon succeeded.
            LoginResult loginResult = FrameworkHelperLogon(parentWindow, helper, dbi, true);
            return loginResult == LoginResult.LoginSuccessful;
        }
        #endregion

        #region DisplayAnnoyingConfirmation
        /// <summary>
        /// Shows the saved-contact notice only while the preference allows it. Ticking the check
        /// box stores false, which silences later notices.
        /// </summary>
        private static void DisplayAnnoyingConfirmation()
        {
            string text = GlobalResource.GetString("SavedNotification");
            string caption = GlobalResource.GetString("ACT");
            string checkText = GlobalResource.GetString("DoNotShow");

            if (ShowConfirmMessage)
            {
                ExtendedMessageBox messageBox = new ExtendedMessageBox();
                messageBox.Message = text;
                messageBox.Caption = caption;
                messageBox.CheckText = checkText;

                messageBox.MessageBoxButtons = MessageBoxButtons.OK;
                messageBox.MessageBoxDefaultButton = MessageBoxDefaultButton.Button1;
                messageBox.MessageBoxIcon = MessageBoxIcon.Information;

                messageBox.ShowDialog();
                // Checked means the do-not-show box was ticked; the setter saves the preference at
                // once.
                ShowConfirmMessage = !messageBox.Checked;
            }
        }
        #endregion

        #region ShowConfirmMessage
        /// <summary>
        /// Backed by the shared application preferences; every set is saved straight away.
        /// </summary>
        private static bool ShowConfirmMessage
        {
            get { return AppPreferences.ShowContactCreatedMessage; }
            set
            {
                AppPreferences.ShowContactCreatedMessage = value;
                AppPreferences.Save();
            }
        }
        #endregion

        #region launch Act! setting
        /// <summary>
        /// Also stored in the shared preferences and saved on every set.
        /// </summary>
        internal static bool AlwaysLaunchAct
        {
            get
            {
                return AppPreferences.AlwaysLaunchAct;
            }
            set
            {
                AppPreferences.AlwaysLaunchAct = value;
                AppPreferences.Save();
            }
        }
        #endregion
        #endregion

        #region AppPreferences
        /// <summary>
        /// Static and built on first access. Its exception logger is the handler registered in the
        /// service provider, which need not be this instance.
        /// </summary>
        internal static ApplicationStorage AppPreferences
        {
            get 
            {
                if (applicationStorage == null)
                {
                    applicationStorage = new ApplicationStorage(
                        (IACTExceptionLogger)(Services.GetServiceProvider().GetService(typeof(IACTAddinActionHandler)) as IACTAddinActionHandler));
                }
                return applicationStorage;
            }
        }

        static ApplicationStorage applicationStorage = null;
        #endregion

        #region LaunchACT
        /// <summary>
        /// Starts the desktop application with the configured PAD file as its quoted first
        /// argument. It then polls every five seconds until the application reports a completed
        /// logon or the configured wait runs out, and returns whether logon was seen. actInterop is
        /// created inside the loop if it is null, and a failed creation is retried on the next
        /// pass.
        /// </summary>
        private bool LaunchACT(ref Act.Application.Interop.ActApplicationInterop actInterop)
        {
            // Launch Act!
            // Note: use PAD file as first arg
            string actInstallPath = CommonUtility.GetActInstallPath(ServiceProviderType.Act);
            // Quotes keep a PAD path that contains spaces as one argument.
            System.Diagnostics.Process.Start(Path.GetFullPath(actInstallPath + @"\Act!.exe"),   // Quotes around PAD path in case their are embedded spaces
                "\"" + ConfigurationService.Database.PadFile + "\"");

            bool loggedOn = false;
            // use stopwatch to wait at most the configured number of minutes.
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            IConfigLaunchAct configLaunchAct = Services.GetServiceProvider().GetService(typeof(IConfigLaunchAct)) as IConfigLaunchAct;
            sw.Start();
            // Elapsed.Minutes counts whole minutes, so with a wait setting of 2 the loop ends once
            // 2:00 has elapsed.
            while (!loggedOn && sw.Elapsed.Minutes < configLaunchAct.WaitForACTToStartTime)
            {
                try
                {
                    if (actInterop == null)
                    {
                        actInterop = new Act.Application.Interop.ActApplicationInterop();
                    }
                    
                }
                catch (Exception)
                {
                }

                // Logon state is read only once the interop object and its Application both exist.
                if (actInterop != null && actInterop.Application != null)
                {
                    loggedOn = actInterop.Application.IsAfterLoggedOn;
                }

                if (!loggedOn)
                {
                    // Blocks the calling thread for five seconds between polls.
                    System.Threading.Thread.Sleep(5000);
                }
            }

            return loggedOn;
        }
        #endregion

        #region LookupContact
        /// <summary>
        /// First searches by any e-mail address: one match is returned, none leads to a name
        /// search, and several lead to a name search that narrows those matches. A blank e-mail
        /// with a name goes straight to a name search. Several results lead to a selection dialog.
        /// A name search with no result falls back to the user's own record. The method returns
        /// null when no search is possible, for example when the e-mail matches nobody and the name
        /// is blank.
        /// </summary>
        private Contact LookupContact(
            ActFramework framework,
            string emailAddressToLookup,
            string contactNameToLookup,
            IWin32Window owner)
        {
            // True only for a name with non-blank characters after trimming.
            bool lookupContactName = (contactNameToLookup != null && contactNameToLookup.Trim().Length > 0);

            bool doContactLookup = false;
            bool doEmailLookup = false;
            ContactList matchingContacts = null;

            List<Criteria> searchCriteria = new List<Criteria>();
            ContactLookup lookup = null;

            CriteriaColumn emailColumn = framework.Lookups.GetCriteriaColumn("TBL_CONTACT.ANY_ADDRESS", true);
            CriteriaColumn nameColumn = framework.Lookups.GetCriteriaColumn("TBL_CONTACT.FULLNAME", true);

            if ((emailAddressToLookup != null) && (emailAddressToLookup.Trim().Equals(string.Empty) == false))
            {
                // First lookup contact by email.
                searchCriteria.Add(new Criteria(LogicalOperator.And, 0, 0, emailColumn, OperatorEnum.EqualTo, emailAddressToLookup));
                lookup = framework.Lookups.LookupContactsReplace(searchCriteria.ToArray(), true, true);
                matchingContacts = lookup.GetContacts(null);

                if (matchingContacts != null)
                {
                    switch (matchingContacts.Count)
                    {
                        case 0:
                            // Don't have matching email to existing contact.
                            // Must look up by the name
                            doContactLookup = true;

                            break;
                        case 1:
                            // Exactly 1 contact matched email address.
                            return matchingContacts[0];
                        default:
                            // More than a 1 contact matched email address
                            doEmailLookup = true;
                            break;
                    }
                }
            }
            else if ((contactNameToLookup != null) && (contactNameToLookup.Trim().Equals(string.Empty) == false))
            {
                doContactLookup = true;
            }

            // With several e-mail matches but no name to narrow them, the user picks from the
            // e-mail matches.
            if (lookupContactName == false && doEmailLookup == true)
            {
                return GetSelectionFromMultipleLookupResults(owner, matchingContacts, framework);
            }

            // && binds before ||, so this reads (name given and name search wanted) or several
            // e-mail matches. Because of the return above, reaching here by doEmailLookup means a
            // name is given too.
            if (lookupContactName && doContactLookup != false || doEmailLookup)
            {
                // Second pass - Lookup contact by first and last name

                searchCriteria = new List<Criteria>();

                searchCriteria.Add(new Criteria(LogicalOperator.And, 0, 0, nameColumn, OperatorEnum.EqualTo, contactNameToLookup));

                ContactLookup retryLookup = null;
                if (doEmailLookup)
                {
                    // had more than one lookup result
                    // narrow those results based on name
                    retryLookup = framework.Lookups.LookupContactsNarrow(searchCriteria.ToArray(), lookup);
                }
                else
                {
                    retryLookup = framework.Lookups.LookupContactsReplace(searchCriteria.ToArray(), true, true);
                }

                ContactList retryContacts = retryLookup.GetContacts(null);
                if (retryContacts != null)
                {
                    switch (retryContacts.Count)
                    {
                        case 0:
                            // If the name removes every e-mail match, the user picks from the
                            // original e-mail matches.
                            if (doEmailLookup)
                            {
                                return GetSelectionFromMultipleLookupResults(owner, matchingContacts, framework);
                            }
                            else
                            {
                                // Instead of returning null, return mine by default.
                                return framework.Contacts.GetMyRecord();
                            }
                        case 1:
                            return retryContacts[0];
                        default:
                            // Several name matches: the user picks one, or cancelling returns the
                            // user's own record.
                            return GetSelectionFromMultipleLookupResults(owner, retryContacts, framework);
                    }
                }
                else
                {
                    // Instead of returning null, return mine by default.
                    return framework.Contacts.GetMyRecord();
                }
            }

            return null;
        }

        /// <summary>
        /// On OK it returns the contact at the index chosen in the dialog; on cancel it returns the
        /// user's own record instead of null.
        /// </summary>
        private Contact GetSelectionFromMultipleLookupResults(IWin32Window owner, ContactList matchingContacts, ActFramework framework)
        {
            SelectDuplicateContact selectContactForm = new SelectDuplicateContact(matchingContacts, framework);
            if (selectContactForm.ShowDialog(owner) == DialogResult.OK)
            {
                return matchingContacts[selectContactForm.SelectedItem];
            }
            else
            {
                // Instead of returning null, return mine by default.
                return framework.Contacts.GetMyRecord();
            }
        }

        #endregion

        #region FrameworkHelperLogon
        /// <summary>
        /// Logs the helper on with dbi's user name, password, host and database. With a null dbi it
        /// throws PADObjectException when rethrowException is set and returns LoginFail otherwise.
        /// Lock, PAD, schema and permission errors show a message box owned by parentWindow, even
        /// when the exception is rethrown afterwards. Version-mismatch and invalid-logon errors are
        /// silent, and any other exception is logged. Without rethrow, each caught exception ends
        /// in LoginException.
        /// </summary>
        internal LoginResult FrameworkHelperLogon(IWin32Window parentWindow, FrameworkHelper frameworkHelper, IDatabaseInfo dbi, bool rethrowException)
        {
            LoginResult result = LoginResult.LoginException;
            if (dbi == null)
            {
                if (rethrowException)
                {
                    throw new Act.Framework.PADObjectException(string.Empty);
                }
                else
                {
                    return LoginResult.LoginFail;
                }
            }

            try
            {
                if (frameworkHelper.LogOn(dbi.UserName, dbi.Password, dbi.Host, dbi.Database))
                {
                    result = LoginResult.LoginSuccessful;
                }
                else
                {
                    result = LoginResult.LoginFail;
                }
            }
            catch (ActVersionMismatchException e)
            {
                if (rethrowException)
                {
                    throw e;
                }
            }
            // Catch product version exceptions
            catch (ProductVersionMismatchException pe)
            {
                if (rethrowException)
                {
                    throw pe;
                }
            }
            catch (PendingLockDatabaseException de)
            {
                // Pending and current locks show the same message.
                MessageBox.Show(parentWindow,
                    GlobalResource.GetString("LockedDatabase"),
                    GlobalResource.GetString("ACT"), 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                if (rethrowException)
                {
                    throw de;
                }
            }
            catch (LockedDatabaseException de)
            {
                MessageBox.Show(parentWindow,
                    GlobalResource.GetString("LockedDatabase"),
                    GlobalResource.GetString("ACT"), 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                if (rethrowException)
                {
                    throw de;
                }
            }
            catch (PADObjectException poe)
            {
                MessageBox.Show(parentWindow,
                    GlobalResource.GetString("PADObject"),
                    GlobalResource.GetString("ACT"), 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                if (rethrowException)
                {
                    throw poe;
                }
            }
            catch (InvalidLogonException ile)
            {
                if (rethrowException)
                {
                    throw ile;
                }
            }
            catch (SchemaVersionMismatchException se)
            {
                MessageBox.Show(parentWindow,
                    GlobalResource.GetString("SchemaVersionMismatch"),
                    GlobalResource.GetString("ACT"), 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                if (rethrowException)
                {
                    throw se;
                }
            }
            catch (PermissionDeniedException pde)
            {
                MessageBox.Show(parentWindow,
                    GlobalResource.GetString("PermissionDenied"),
                    GlobalResource.GetString("ACT"), 
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                if (rethrowException)
                {
                    throw pde;
                }
            }
            catch (Exception e)
            {
                // Exceptions of any other type are logged without a message box before the rethrow
                // check.
                LogException(e, false);
                if(rethrowException)
                {
                    throw e;
                }
            }

            return result;
        }
        #endregion
    }

}
