/*
 * Holds the CRM preferences keyed by name, and the history and activity recording options built
 * from them. Subscribers to OnPreferencesChanged are told of changes. LoadPreferences runs second
 * in AddinAPIHelper.Load.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;

namespace DalviDor.Services;

public interface IPreferenceService
{
    Dictionary<string, Preference> Preferences { get; }
    event EventHandler<PreferenceChangedEventArgs> OnPreferencesChanged;
    int HistoryRecordOption { get; set; }
    bool IsHistoryPrivate { get; set; }
    Dictionary<string, string> GetActivityRecordingOptions();
    Dictionary<string, string> GetHistoryRecordingOptions();
    Dictionary<string, string> GetHistoryContactsOptions();
    Task<bool> LoadPreferences();
    void SetRecordingOptions();
    Task<Dictionary<string, List<KeyValuePair<string, string>>>> SetPreferences(List<KeyValuePair<string, string>> setPreferences);
}
