/*
 * Records Outlook mail as history entries and creates activities from Outlook appointments through
 * the web API client, and caches the server's history types and activity types in memory.
 * AddHistory converts contacts and defers to AddContactHistory, which posts the history and can
 * then upload the saved message file through the attachments client. CreateActivity reads an
 * appointment, looks up contacts by recipient address, and builds an occurrence either from the
 * dialog or straight from the appointment before posting it through AddActivityOccurrence.
 * ActivityTypes must be loaded by LoadActivityTypes first, since CreateActivity hands it to the
 * dialog and reads positions 1 and 2. API failures are caught and logged, and the caller gets back
 * null or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Interop;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;

namespace DalviDor.Services
{
    public class ActivityService : IActivityService
    {
        /// <summary>
        /// History type ids sent as HistoryTypeID by AddContactHistory: inbox mail gets the first,
        /// sent mail the second, and a manually attached item overrides either with the third.
        /// </summary>
        private const int HISTORYTYPE2_EMAILAUTOATTACHED = 104;
        private const int HISTORYTYPE2_EMAILSENT = 16;
        private const int HISTORYTYPE2_EMAIL_ATTACHMENT = 102;

        private Act.Outlook.WebAPI.ILogSupport _logSupport;
        private Act.Outlook.WebAPI.Repository.IApiClient _apiClient;
        private Act.Outlook.WebAPI.Repository.IAttachmentsClient _attachmentsClient;
        private IPreferenceService _preferenceService;

        /// <summary>
        /// Keyed by the type name upper-cased and trimmed. Only LoadHistoryType2s fills it, and it
        /// adds without clearing, so repeated loads keep the first entry for each key.
        /// </summary>
        public Dictionary<string, Act.Outlook.WebAPI.Contracts.HistoryType2> HistoryType2s { get; private set; } = new Dictionary<string, Act.Outlook.WebAPI.Contracts.HistoryType2>();
        /// <summary>
        /// Replaced wholesale by LoadActivityTypes. CreateActivity passes it to the dialog and
        /// indexes positions 1 and 2, so it has to be loaded before any appointment is handled.
        /// </summary>
        public List<Act.Outlook.WebAPI.Contracts.ActivityType> ActivityTypes { get; private set; } = new List<Act.Outlook.WebAPI.Contracts.ActivityType>();

        public ActivityService(Act.Outlook.WebAPI.Repository.IApiClient client, Act.Outlook.WebAPI.Repository.IAttachmentsClient attachments, IPreferenceService preferenceService, Act.Outlook.WebAPI.ILogSupport logSupport)
        {
            _logSupport = logSupport;
            _apiClient = client;
            _attachmentsClient = attachments;
            _preferenceService = preferenceService;
        }

        /// <summary>
        /// Builds one history record from the mail item and posts it. Returns the new history id;
        /// null when there are no contacts or the post fails; an empty string when the recording
        /// option is None. Exceptions are logged and not rethrown.
        /// </summary>
        public async Task<string> AddContactHistory(IEnumerable<Act.Outlook.WebAPI.Contracts.EmbeddedContact> contacts, OutlookApplication.MailItemData mailItemData,
                    HistoryRecordingOptions.HistoryEmailRecordingOption historyEmailRecordingOption, bool isPrivate)
        {
            string historyId = null;
            _logSupport.BeginMethod("AddContactHistory");

            try
            {
                _logSupport.LogDebug($"MailItemRootFolder {mailItemData.MailItemRootFolder.ToString()} historyEmailRecordingOption {historyEmailRecordingOption.ToString()} isPrivate {isPrivate}");

                // The default timestamp is local now. Only the Inbox and Sent roots replace it and
                // set a type, so mail under any other root posts with a null HistoryTypeID unless
                // manualAttach is set.
                DateTimeOffset activityDateTimeUtc = new DateTimeOffset(DateTime.Now);
                int? historyType = null;
                switch (mailItemData.MailItemRootFolder)
                {
                    case OutlookApplication.MailItemRootFolder.Inbox:
                        activityDateTimeUtc = new DateTimeOffset(mailItemData.ReceivedTime);
                        historyType = HISTORYTYPE2_EMAILAUTOATTACHED;
                        break;
                    case OutlookApplication.MailItemRootFolder.Sent:
                        activityDateTimeUtc = new DateTimeOffset(mailItemData.SentOn);
                        historyType = HISTORYTYPE2_EMAILSENT;
                        break;
                }

                // Manual attach takes priority over the folder choice. For example, a Sent item
                // attached by hand gets 102 rather than 16.
                if (mailItemData.manualAttach)
                    historyType = HISTORYTYPE2_EMAIL_ATTACHMENT;

                _logSupport.LogDebug("build history");
                // Contacts are copied into new EmbeddedContact objects that carry only Id and
                // DisplayName. Start and end are the same instant.
                var history = new Act.Outlook.WebAPI.Contracts.History
                {
                    Contacts = contacts.Select(ab => new Act.Outlook.WebAPI.Contracts.EmbeddedContact
                    {
                        Id = ab.Id,
                        DisplayName = ab.DisplayName
                    }).ToList(),
                    EndTime = activityDateTimeUtc,
                    HistoryTypeID = historyType,
                    IsPrivate = isPrivate,
                    StartTime = activityDateTimeUtc
                };

                // The contact check runs before the option check, so empty contacts with option
                // None return null, not an empty string.
                if (!history.Contacts.Any())
                {
                    _logSupport.LogDebug("No History Contacts");
                    return historyId; // <-- EARLY RETURN
                }

                // Options not listed here fall through and post with neither Regarding nor Details
                // set.
                switch (historyEmailRecordingOption)
                {
                    case HistoryRecordingOptions.HistoryEmailRecordingOption.DateTimeSubject:
                    case HistoryRecordingOptions.HistoryEmailRecordingOption.EmailAsAttachment:
                        history.Regarding = mailItemData.Subject;
                        break;
                    case HistoryRecordingOptions.HistoryEmailRecordingOption.DateTimeSubjectMessage:
                        history.Regarding = mailItemData.Subject;
                        history.Details = mailItemData.HTMLBody;
                        break;
                    case HistoryRecordingOptions.HistoryEmailRecordingOption.None:
                        return string.Empty; // <-- EARLY RETURN
                }

                #region Add Add History
                _logSupport.LogDebug("HistoryPostAsync(history)");
                // Any exception from the post or from reading Result lands in the catch below. In
                // that case historyId stays null and no attachment is attempted.
                var historyResponse = await _apiClient.HistoryPostAsync(history).ConfigureAwait(false);
                _logSupport.LogDebug($"historyResponse.StatusCode {historyResponse.StatusCode} - Id {historyResponse.Result.Id}");
                historyId = historyResponse.Result.Id;
                #endregion

                // The message file is uploaded only when the option, the admin flag and the
                // ALLOW_EMAIL_ATTACHMENTS preference all agree. The preference is upper-cased
                // before comparison, so "true" passes. If the upload throws, the history id set
                // above is still returned.
                if (historyEmailRecordingOption == HistoryRecordingOptions.HistoryEmailRecordingOption.EmailAsAttachment && HistoryRecordingOptions.AdminAllowEmailAttachments)
                {
                    _logSupport.LogDebug($"HistoryPostAsync({historyId}): EmailAsAttachment");
                    if (_preferenceService.Preferences["ALLOW_EMAIL_ATTACHMENTS"].Value.ToString().ToUpper() == "TRUE")
                    {
                        _logSupport.LogDebug($"HistoryPostAsync({historyId}): ALLOW_EMAIL_ATTACHMENTS");
                        #region Add Attachment
                        _logSupport.LogDebug($"HistoryPostAsync({mailItemData.MSGFileName})");

                        // Opens the saved MSG file read-only. It is disposed at the end of the
                        // enclosing block, after the upload await has finished.
                        using var stream = new System.IO.FileStream(mailItemData.MSGFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                        var fileParameter = new Act.Outlook.WebAPI.Contracts.FileParameter(stream, mailItemData.MSGFileName, "application/x-www-form-urlencoded");

                        _ = await _attachmentsClient.HistoryPostAsync(historyId, fileParameter).ConfigureAwait(false);
                        #endregion
                    }
                    else
                    {
                        _logSupport.LogDebug($"HistoryPostAsync({historyId}): ALLOW_EMAIL_ATTACHMENTS does not allow EmailAsAttachment");
                    }
                }
            }
            catch (Exception ex)
            {
                _logSupport.LogError(ex, "AddContactHistory");
            }

            _logSupport.EndMethod("AddContactHistory");

            return historyId;
        }

        /// <summary>
        /// Maps full contacts to embedded ones, using FullName as the display name.
        /// AddContactHistory then applies all the rules and supplies the return values.
        /// </summary>
        public async Task<string> AddHistory(IEnumerable<Act.Outlook.WebAPI.Contracts.Contact> contacts, OutlookApplication.MailItemData mailItemData,
                    HistoryRecordingOptions.HistoryEmailRecordingOption historyEmailRecordingOption, bool isPrivate)
        {
            var embeddedContacts = contacts.Select(ab => new Act.Outlook.WebAPI.Contracts.EmbeddedContact { Id = ab.Id, DisplayName = ab.FullName }).ToList();
            return await AddContactHistory(embeddedContacts, mailItemData, historyEmailRecordingOption, isPrivate);
        }

  
        /// <summary>
        /// Posts the occurrence and returns the id the server assigns. Any exception is logged and
        /// null is returned, which CreateActivity treats as nothing created.
        /// </summary>
        public async Task<string> AddActivityOccurrence(Act.Outlook.WebAPI.Contracts.ActivityOccurrence activityOccurrence)
        {
            _logSupport.BeginMethod("AddActivityOccurrence");
            string activityOccurrenceId = null;

            try
            {
                _logSupport.LogDebug($"{activityOccurrence.ActivityTypeName} {activityOccurrence.Location} {activityOccurrence.Subject} {activityOccurrence.StartTime} {activityOccurrence.EndTime}");

                _logSupport.LogDebug($"ContactPostAsync(contact)");
                var activityOccurrenceResponse = await _apiClient.ActivitiesPostAsync(activityOccurrence).ConfigureAwait(false);

                _logSupport.LogDebug($"contactResponse.StatusCode {activityOccurrenceResponse.StatusCode} - Id {activityOccurrenceResponse.Result.Id}");

                activityOccurrenceId = activityOccurrenceResponse.Result.Id;
            }
            catch (Exception ex)
            {
                _logSupport.LogError(ex, "AddActivityOccurrence");
            }

            _logSupport.EndMethod("AddActivityOccurrence");

            return activityOccurrenceId;
        }

        /// <summary>
        /// Create Activity
        /// </summary>
        /// <param name="outlookItem"></param>
        /// <returns></returns>
        public bool CreateActivity(object outlookItem)
        {
            // Returns true on every path, so success shows only through the notification. Items
            // that are not appointments return before the try, so the COM release in finally runs
            // only for appointments.
            _logSupport.BeginMethod("CreateActivity");

            // Get the Appointment details.
            string details = string.Empty; // make NOT null
            string subject = string.Empty; // make NOT null
            DateTime activityDate = DateTime.Now;
            List<string> emailaddresses = new List<string>();
            AppointmentItem meeting = null;

            if (outlookItem is AppointmentItem)
            {
                meeting = outlookItem as AppointmentItem;

                activityDate = meeting.Start;

                // Get who the email is to.  
                if (meeting.Recipients.Count > 0)
                {
                    // Outlook's Recipients collection is 1-based, so the loop runs from 1 to Count
                    // inclusive. A recipient that throws is logged and skipped, and the rest are
                    // still collected.
                    for (int recipientIndex = 1; recipientIndex <= meeting.Recipients.Count; recipientIndex++)
                    {
                        try
                        {
                            Recipient recipient = meeting.Recipients[recipientIndex];
                            emailaddresses.Add(recipient.Address);
                        }
                        catch (Exception ex)
                        {
                            _logSupport.LogError(ex, "CreateActivity");
                        }
                    }
                }

                subject = meeting.Subject;
                details = meeting.Body;
            }
            else
                return true;

            try
            {
                // None exits before any contact lookup. EditAndCreate shows the dialog, and any
                // other option builds the activity straight from the appointment.
                var optn = HistoryRecordingOptions.AppointmentEditCreateOptions;

                if (optn == HistoryRecordingOptions.AppointmentEditCreateOption.None)
                    return true;

                // Blocks on the async contact service with Result: first for the email fields,
                // then for the contacts matching the recipient addresses.
                List<Act.Outlook.WebAPI.Contracts.Contact> contacts = ServiceContainer.Current.Get<IContactService>().GetContactsFromEmail(emailaddresses, ServiceContainer.Current.Get<IContactService>().EmailFields().Result).Result;
                _logSupport.LogDebug("CreateActivity_Click * Creating an Activity");

                var activityOccurrence = new Act.Outlook.WebAPI.Contracts.ActivityOccurrence
                {
                    ActivityPriorityName = "Medium",
                    IsAlarmCleared = false,
                    IsCleared = false,
                };

                // The dialog gets the loaded activity types, the appointment text and (name, id)
                // pairs for the matched contacts. It is built even when it will not be shown.
                var dlg = new Dialogs.CreateActivity(ActivityTypes, subject, details, contacts.Select(c => Tuple.Create(c.FullName, c.Id)).ToList());

                if (optn == HistoryRecordingOptions.AppointmentEditCreateOption.EditAndCreate)
                {
                    // Values are copied only when the dialog returns true; false or null counts as
                    // cancel and nothing is posted. IsAlarmed follows AlarmMinutes: 15 gives an
                    // alarm with 15 lead minutes, and 0 gives none.
                    bool? ok = dlg.ShowDialog(true);
                    if (ok == true)
                    {
                        activityOccurrence.ActivityTypeId = dlg.ChosenActivityType?.Id;
                        activityOccurrence.ActivityTypeName = dlg.ChosenActivityType?.Name;
                        activityOccurrence.Contacts = dlg.ActivityContacts;
                        activityOccurrence.Details = dlg.Details;
                        activityOccurrence.EndTime = dlg.EndDateTime;
                        activityOccurrence.IsAlarmed = (dlg.AlarmMinutes != 0);
                        activityOccurrence.IsPrivate = dlg.Private;
                        activityOccurrence.IsTimeless = dlg.allDayCheck.IsChecked;
                        activityOccurrence.LeadMinutes = dlg.AlarmMinutes;
                        activityOccurrence.Location = dlg.Location;
                        activityOccurrence.StartTime = dlg.StartDateTime;
                        activityOccurrence.Subject = dlg.Regarding;
                    }
                    else
                    {
                        // Cancel pressed
                        return true;
                    }
                }
                else
                {
                    // Without the dialog the matched recipients are the only source of contacts,
                    // so an appointment with none creates nothing.
                    if (contacts.Count == 0)
                    {
                        _logSupport.LogDebug("No matching contacts to insert activity with");
                        return true;
                    }
                    activityOccurrence.Subject = subject;
                    activityOccurrence.Details = details;
                    List<Act.Outlook.WebAPI.Contracts.EmbeddedActivityContact> actContacts = new List<Act.Outlook.WebAPI.Contracts.EmbeddedActivityContact>();
                    foreach (var c in contacts)
                    {
                        actContacts.Add(new Act.Outlook.WebAPI.Contracts.EmbeddedActivityContact() { Id = c.Id, DisplayName = c.FullName });
                    }
                    activityOccurrence.Contacts = actContacts;
                    activityOccurrence.StartTime = meeting.Start;

                    // All-day appointments are marked timeless, have no EndTime, and take the type
                    // at position 2. Timed ones copy End and take position 1, so ActivityTypes
                    // needs at least three entries.
                    if (meeting.AllDayEvent)
                    {
                        activityOccurrence.IsTimeless = true;
                        var actType = ActivityTypes[2];
                        activityOccurrence.ActivityTypeId = actType.Id;
                        activityOccurrence.ActivityTypeName = actType.Name;
                    }
                    else
                    {
                        activityOccurrence.EndTime = meeting.End;
                        var actType = ActivityTypes[1];
                        activityOccurrence.ActivityTypeId = actType.Id;
                        activityOccurrence.ActivityTypeName = actType.Name;
                    }
                }

                // Blocks on the post. A null id means the failure was already logged, so the
                // notification appears only on success.
                var activity = AddActivityOccurrence(activityOccurrence).Result;
                if (activity != null)
                {
                    ServiceContainer.Current.Get<INotificationService>().ShowNotification("Create Activity", Properties.Resources.ActivityCreated);
                }

            }
            catch (Exception ex)
            {
                _logSupport.LogError(ex, "CreateActivity");
            }
            finally
            {
                // Releases the COM reference to the appointment passed in after success, failure
                // or an early return inside the try.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(outlookItem);
            }

            return true;
        }

        /// <summary>
        /// Adds each server history type under its upper-cased, trimmed name. Duplicate keys such
        /// as "Call" and "CALL " keep the first entry. Returns false if the request or the loop
        /// throws, but types added before the exception stay in the dictionary.
        /// </summary>
        public async Task<bool> LoadHistoryType2s()
        {
            bool success = false;
            _logSupport.BeginMethod("LoadHistoryType2s");
            try
            {
                var result = await _apiClient.HistoryTypesGetAsync().ConfigureAwait(false);

                foreach (var t in result.Result)
                {
                    //we trim Name value to strip the sometimes present trailing space
                    var key = t.Name.ToUpper().Trim(); 
                    if (!HistoryType2s.Keys.Contains(key))
                    {
                        HistoryType2s.Add(key, t);
                    }
                }
                success = true;
            }
            catch (Exception ex)
            {
                _logSupport.LogError(ex, "LoadHistoryType2s");
            }
            _logSupport.EndMethod("LoadHistoryType2s");
            return success;
        }
        
        /// <summary>
        /// On success, replaces ActivityTypes with the server list. On failure the previous list is
        /// kept and false is returned.
        /// </summary>
        public async Task<bool> LoadActivityTypes()
        {
            bool success = false;
            _logSupport.BeginMethod("LoadActivityTypes");
            try
            {
                var result = await _apiClient.ActivityTypesGetAsync().ConfigureAwait(false);
                ActivityTypes = result.Result.ToList();
                success = true;
            }
            catch (Exception ex)
            {
                _logSupport.LogError(ex, "LoadActivityTypes");
            }
            _logSupport.EndMethod("LoadActivityTypes");
            return success;
        }

    }
}
