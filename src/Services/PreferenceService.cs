/*
 * Caches the user's preferences from the web API keyed by name, builds option lists from
 * HistoryRecordingOptions enum names and localized labels, and writes preference changes back to
 * the API. LoadPreferences should run first, since SetPreferences chooses between an update and an
 * add by looking the key up in the cached Preferences dictionary. After a load,
 * SetRecordingOptions copies the history privacy and type settings into fields and raises
 * OnPreferencesChanged. SetPreferences returns a summary grouping each requested pair under
 * EDITED, ADDED or FAILED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Repository;
using DalviDor.Properties;

namespace DalviDor.Services;

public class PreferenceService : IPreferenceService
{
    private ILogSupport _logSupport;
    private IApiClient _apiClient;
    /// <summary>
    /// After LoadPreferences the keys are the upper-cased, trimmed preference names; SetPreferences
    /// looks up the caller's key exactly as given.
    /// </summary>
    public Dictionary<string, Preference> Preferences { get; private set; } = new();

    /// <summary>
    /// Hold the values last copied by SetRecordingOptions; the two properties below read and write
    /// them directly and raise no event.
    /// </summary>
    private bool _isPrivate;
    private int _sendOptions;

    public event EventHandler<PreferenceChangedEventArgs> OnPreferencesChanged;

    public PreferenceService(IApiClient client, ILogSupport logSupport)
    {
        _logSupport = logSupport;
        _apiClient = client;
    }

    /// <summary>
    /// Maps each AppointmentEditCreateOption name to its display label, in the order None,
    /// AutoCreate, EditAndCreate; a new dictionary is built on every call.
    /// </summary>
    public Dictionary<string, string> GetActivityRecordingOptions()
    {
        var options = new Dictionary<string, string>
        {
            {
                HistoryRecordingOptions.AppointmentEditCreateOption.None.ToString(), Resources.Preferences_None
            },
            {
                HistoryRecordingOptions.AppointmentEditCreateOption.AutoCreate.ToString(),
                Resources.AppointmentEditCreateOption_AutoCreate
            },
            {
                HistoryRecordingOptions.AppointmentEditCreateOption.EditAndCreate.ToString(),
                Resources.AppointmentEditCreateOptions_EditAndCreate
            }
        };

        return options;
    }

    public int HistoryRecordOption
    {
        get => _sendOptions;
        set => _sendOptions = value;
    } 

    public bool IsHistoryPrivate
    {
        get => _isPrivate;
        set => _isPrivate = value;
    }

    /// <summary>
    /// Same pattern with four entries keyed by HistoryEmailRecordingOption names, from None up to
    /// EmailAsAttachment.
    /// </summary>
    public Dictionary<string, string> GetHistoryRecordingOptions()
    {
        var options = new Dictionary<string, string>
        {
            {
                HistoryRecordingOptions.HistoryEmailRecordingOption.None.ToString(),
                Resources.Preferences_None
            },
            {
                HistoryRecordingOptions.HistoryEmailRecordingOption.DateTimeSubject.ToString(),
                Resources.Preferences_DateTimeSubject
            },
            {
                HistoryRecordingOptions.HistoryEmailRecordingOption.DateTimeSubjectMessage.ToString(),
                Resources.Preferencs_DateTimeSubjectMessage
            },
            {
                HistoryRecordingOptions.HistoryEmailRecordingOption.EmailAsAttachment.ToString(),
                Resources.Preferences_EmailAsAttachment
            }
        };

        return options;
    }

    /// <summary>
    /// Keys are HistoryContactsOption names, each paired with the label for From, To, CC or All.
    /// </summary>
    public Dictionary<string, string> GetHistoryContactsOptions()
    {
        var options = new Dictionary<string, string>
        {
            { HistoryRecordingOptions.HistoryContactsOption.From.ToString(), Resources.Preferences_From },
            { HistoryRecordingOptions.HistoryContactsOption.To.ToString(), Resources.Preferences_To },
            { HistoryRecordingOptions.HistoryContactsOption.CC.ToString(), Resources.Preferences_CC },
            { HistoryRecordingOptions.HistoryContactsOption.All.ToString(), Resources.Preferences_All }
        };

        return options;
    }

    private void PreferenceChanged(string key, string value)
    {
        // The null-conditional invoke means nothing happens when no handler is attached.
        OnPreferencesChanged?.Invoke(this, new PreferenceChangedEventArgs() { PreferenceKey = key, Value = value });
    }

    public async Task<bool> LoadPreferences()
    {
        bool success = false;

        _logSupport.BeginMethod("LoadPreferences");

        try
        {
            // Because of ConfigureAwait(false) the rest of this method can resume off the calling
            // thread, so handlers raised through SetRecordingOptions can run there too.
            var response = await _apiClient.PreferencesGetAsync(null).ConfigureAwait(false);
            // ToDictionary throws when two names collide after upper-casing and trimming, e.g.
            // "Sort" and " SORT"; the catch then keeps the old cache and the method returns false.
            Preferences =
                response.Result.ToDictionary(p => p.Name.ToUpper().Trim(), p => p);
            // success is set before SetRecordingOptions, so an exception from it or from a
            // subscriber is logged but the method still returns true.
            success = true;
            SetRecordingOptions();
            _logSupport.LogDebug("<<LoadPreferences");
        }
        catch (Exception ex)
        {
            _logSupport.LogError(ex, "LoadPreferences");
        }


        return success;
    }

    public void SetRecordingOptions()
    {
        // Reads the current static values on HistoryRecordingOptions, not the loaded dictionary;
        // the event then carries an empty key and value instead of naming one preference.
        _isPrivate = HistoryRecordingOptions.AASentHistoryIsPrivate;
        _sendOptions = (int)HistoryRecordingOptions.AASentHistoryType;

        PreferenceChanged("", "");
    }

    /// <summary>
    /// Applies each pair in order with one API call per pair and returns a summary keyed by
    /// category; a category appears only once a pair lands in it, so an empty list yields an empty
    /// dictionary.
    /// </summary>
    public async Task<Dictionary<string, List<KeyValuePair<string, string>>>> SetPreferences(
        List<KeyValuePair<string, string>> setPreferences)
    {
        _logSupport.BeginMethod("SetPreferences");
        var changeSummary = new Dictionary<string, List<KeyValuePair<string, string>>>();

        try
        {
            // A null list throws here, is caught by the outer handler, and an empty summary is
            // returned.
            _logSupport.LogDebug(string.Format("({0}",
                                               string.Join(", ", setPreferences.Select(np => np.Key))));

            foreach (var chgPreference in setPreferences)
            {
                var preference = new Preference();
                // The cached preference of an update and its value before it, put back when the
                // update fails.
                Preference cached = null;
                string cachedValue = null;
                try
                {
                    // A hit means an update: the cached object itself is changed before the put,
                    // so the cache already shows the new value while the call is in flight.
                    if (Preferences.TryGetValue(chgPreference.Key, out preference))
                    {
                        // preference already exists so we're doing an UPDATE
                        cached = preference;
                        cachedValue = preference.Value;
                         preference.Value = chgPreference.Value;
                        _logSupport.LogDebug(string.Format("PreferencesPutAsync({0} [{1}])", preference.Name,
                            preference.Value));
                         var preferencesResponse = await _apiClient.PreferencesPutAsync(preference.Id, preference)
                                                                .ConfigureAwait(false);
                        // Only a 200 status counts as success, e.g. a 204 response would still sum
                        // the pair up as FAILED.
                        if (preferencesResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            _logSupport.LogDebug(string.Format("preferencesResponse.StatusCode {0} - Id {1}",
                                preferencesResponse.StatusCode, preferencesResponse.Result.Id));
                            AddToChangeSummary(ref changeSummary, "EDITED", chgPreference);
                            // Re-stores the same object under its Name.
                            Preferences[preference.Name] = preference;
                        }
                        else
                        {
                            _logSupport.LogDebug(string.Format("preferencesResponse.StatusCode {0}",
                                preferencesResponse.StatusCode));
                            // Restores the old value on the cached object, since it was changed in
                            // place before the put.
                            preference.Value = cachedValue;
                            AddToChangeSummary(ref changeSummary, "FAILED", chgPreference);
                        }
                    }
                    else
                    {
                        _logSupport.LogDebug(string.Format("Preference {0} NOT found - adding", chgPreference.Key));
                        // Preferece not found so we're doing an ADD
                        preference = new Preference() { Name = chgPreference.Key, Value = chgPreference.Value };
                        _logSupport.LogDebug(string.Format("PreferencesPostAsync({0}/{1})", preference.Name,
                            preference.Value));
                        // The new preference is posted without an Id; it joins the cache only
                        // after a 200 response, so a failed add leaves Preferences untouched.
                        var preferencePostResponse = await _apiClient.PreferencesPostAsync(preference)
                                                                      .ConfigureAwait(false);
                        if (preferencePostResponse.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            _logSupport.LogDebug(string.Format("preferencesResponse.StatusCode {0} - Id {1}",
                                preferencePostResponse.StatusCode, preferencePostResponse.Result.Id));
                            AddToChangeSummary(ref changeSummary, "ADDED", chgPreference);
                            // Add throws if the key already exists; the catch then sums the pair up
                            // as FAILED as well.
                            Preferences.Add(preference.Name, preference);
                        }
                        else
                        {
                            _logSupport.LogDebug(string.Format("preferencesResponse.StatusCode {0}",
                                preferencePostResponse.StatusCode));
                            AddToChangeSummary(ref changeSummary, "FAILED", chgPreference);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A put or post that throws is summed up as FAILED, and the rest of the batch
                    // still runs.
                    _logSupport.LogError(ex, "SetPreferences");
                    // cached is set only on the update path, so an exception during an add has
                    // nothing to restore.
                    if (cached != null)
                        cached.Value = cachedValue;
                    AddToChangeSummary(ref changeSummary, "FAILED", chgPreference);
                }
            }
        }
        catch (Exception ex)
        {
            // Reached only by errors outside the per-pair handler, such as a null list; whatever
            // summary was built so far is still returned.
            _logSupport.LogError(ex, "SetPreferences");
        }

        _logSupport.EndMethod("SetPreferences");
        return changeSummary;
    }

    /// <summary>
    /// changeSummary is never reassigned here, only filled, so the caller's dictionary receives
    /// every entry.
    /// </summary>
    private void AddToChangeSummary(ref Dictionary<string, List<KeyValuePair<string, string>>> changeSummary,
        string category, KeyValuePair<string, string> preference)
    {
        _logSupport.BeginMethod("AddToChangeSummary");
        _logSupport.LogDebug(string.Format("category {0} preference {1}/{2}", category, preference.Key, preference.Value));
        List<KeyValuePair<string, string>> list;
        // The first pair in a category creates its list and later pairs append in request order,
        // e.g. two failed pairs give FAILED with both pairs, first one first.
        if (changeSummary.TryGetValue(category, out list))
        {
            _logSupport.LogDebug(string.Format("category {0} exists adding preference {1}/{2} to list", category, preference.Key,
                preference.Value));
            list.Add(preference);
        }
        else
        {
            _logSupport.LogDebug(string.Format("adding category {0} and creating list with preference {1}/{2}", category,
                preference.Key, preference.Value));
            changeSummary.Add(category, new List<KeyValuePair<string, string>> { preference });
        }
    }
}
