/*
 * Holds the CRM's activity types and history types once loaded, and records mail items as history
 * or creates activities. AddinAPIHelper.Load calls LoadActivityTypes and then LoadHistoryType2s,
 * and it treats false from either as a failed connection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DalviDor.Services;

public interface IActivityService
{
    Dictionary<string, Act.Outlook.WebAPI.Contracts.HistoryType2> HistoryType2s { get; }
    List<Act.Outlook.WebAPI.Contracts.ActivityType> ActivityTypes { get; }

    /// <summary>
    /// Records history from embedded contacts; AddHistory below takes full Contact objects. Both
    /// take the mail's data, the recording option and a privacy flag.
    /// </summary>
    Task<string> AddContactHistory(IEnumerable<Act.Outlook.WebAPI.Contracts.EmbeddedContact> contacts, OutlookApplication.MailItemData mailItemData,
        HistoryRecordingOptions.HistoryEmailRecordingOption historyEmailRecordingOption, bool isPrivate);
    Task<string> AddHistory(IEnumerable<Act.Outlook.WebAPI.Contracts.Contact> contacts, OutlookApplication.MailItemData mailItemData,
        HistoryRecordingOptions.HistoryEmailRecordingOption historyEmailRecordingOption, bool isPrivate);
    Task<string> AddActivityOccurrence(Act.Outlook.WebAPI.Contracts.ActivityOccurrence activityOccurrence);
    bool CreateActivity(object outlookItem);
    Task<bool> LoadHistoryType2s();
    Task<bool> LoadActivityTypes();
}
