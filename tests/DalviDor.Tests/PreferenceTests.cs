/*
 * Checks the preference service and the static recording options against the test server's seeded
 * preferences, where the current user's id u-1 is upper-cased into keys such as
 * U-1_EMAIL/ACTEMAIL/HISTORYOPTION. Tests that change shared state set it back. Extra cached
 * entries are removed in finally, the edited attachment preference is put back to cc, and the
 * configured default history type is reset to null. RecordingOptionTests read the same preferences
 * through the add-in's global helper and also load users, groups and companies from the server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;
using DalviDor.Properties;
using DalviDor.Services;
using Xunit;
using Option = DalviDor.HistoryRecordingOptions.HistoryEmailRecordingOption;

namespace DalviDor.Tests
{
    [Collection("AddIn")]
    public class PreferenceTests
    {
        private readonly AddInFixture _f;
        private readonly IPreferenceService _service = ServiceContainer.Current.Get<IPreferenceService>();

        public PreferenceTests(AddInFixture fixture) => _f = fixture;

        [Fact]
        public async Task LoadPreferences_keys_by_trimmed_upper_case_name_refreshes_the_options_and_tells_listeners()
        {
            var keys = new List<string>();
            // Records the key of every change notification the load raises.
            _service.OnPreferencesChanged += (s, e) => keys.Add(e.PreferenceKey);
            // An impossible value is set first, so the assert below shows that LoadPreferences
            // recomputed the option from the loaded preferences.
            _service.HistoryRecordOption = -5;

            Assert.True(await _service.LoadPreferences());

            // Preferences are keyed by their name trimmed and upper-cased, so the seeded entry
            // lands under this key.
            Assert.Equal("DateTimeSubjectMessage", _service.Preferences["U-1_EMAIL/ACTEMAIL/HISTORYOPTION"].Value);
            Assert.Equal((int)Option.DateTimeSubjectMessage, _service.HistoryRecordOption);
            // The privacy flag is expected to follow from the seeded preferences once they are
            // loaded.
            Assert.True(_service.IsHistoryPrivate);
            // Listeners are told once, with an empty key, for the whole load instead of once per
            // preference.
            Assert.Equal(new[] { "" }, keys);
        }

        [Fact]
        public async Task SetPreferences_updates_known_keys_adds_new_ones_and_sums_them_up()
        {
            // The existing key (server id p-4) is updated with a put, and NEW_SETTING is created.
            // The summary groups the keys under EDITED and ADDED.
            var summary = await _service.SetPreferences(new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("U-1_EMAIL/ACTEMAIL/HISTORYATTACHCONTACTTYPE", "To"),
                new KeyValuePair<string, string>("NEW_SETTING", "on")
            });

            Assert.Equal("U-1_EMAIL/ACTEMAIL/HISTORYATTACHCONTACTTYPE", summary["EDITED"].Single().Key);
            Assert.Equal("NEW_SETTING", summary["ADDED"].Single().Key);
            Assert.Equal("To", (string)_f.Server.Collection("preferences").Single(p => (string)p["Id"] == "p-4")["Value"]);
            // The new preference is cached locally as well as stored on the server.
            Assert.Equal("on", _service.Preferences["NEW_SETTING"].Value);
            Assert.Contains(_f.Server.Collection("preferences"), p => (string)p["Name"] == "NEW_SETTING");

            // Puts the edited preference back to cc for later tests in the collection.
            await _service.SetPreferences(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("U-1_EMAIL/ACTEMAIL/HISTORYATTACHCONTACTTYPE", "cc") });
        }

        [Fact]
        public async Task A_put_that_fails_keeps_the_cached_value_is_summed_up_as_failed_and_the_batch_goes_on()
        {
            // A cached entry whose id the server does not know, so the put for it fails.
            _service.Preferences["GONE_ON_SERVER"] = new Preference { Id = "p-gone", Name = "GONE_ON_SERVER", Value = "old" };
            try
            {
                var summary = await _service.SetPreferences(new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("GONE_ON_SERVER", "new"),
                    new KeyValuePair<string, string>("LATER_SETTING", "on")
                });

                // The failure is listed under FAILED and the next pair is still added, so one
                // failed put does not stop the batch. The cache keeps the old value.
                Assert.Equal("GONE_ON_SERVER", summary["FAILED"].Single().Key);
                Assert.Equal("LATER_SETTING", summary["ADDED"].Single().Key);
                Assert.Equal("old", _service.Preferences["GONE_ON_SERVER"].Value);
            }
            finally { _service.Preferences.Remove("GONE_ON_SERVER"); }
        }

        [Fact]
        public void The_option_lists_name_each_enum_value_with_its_text()
        {
            // Each enum name maps to its resource text, in enum order.
            Assert.Equal(new Dictionary<string, string> { { "None", Resources.Preferences_None }, { "AutoCreate", Resources.AppointmentEditCreateOption_AutoCreate }, { "EditAndCreate", Resources.AppointmentEditCreateOptions_EditAndCreate } },
                _service.GetActivityRecordingOptions());
            Assert.Equal(new[] { "None", "DateTimeSubject", "DateTimeSubjectMessage", "EmailAsAttachment" }, _service.GetHistoryRecordingOptions().Keys);
            Assert.Equal(Resources.Preferencs_DateTimeSubjectMessage, _service.GetHistoryRecordingOptions()["DateTimeSubjectMessage"]);
            // Only the display texts are compared here, in order: From, To, CC, All.
            Assert.Equal(new[] { Resources.Preferences_From, Resources.Preferences_To, Resources.Preferences_CC, Resources.Preferences_All }, _service.GetHistoryContactsOptions().Values);
        }
    }

    [Collection("AddIn")]
    public class RecordingOptionTests
    {
        public RecordingOptionTests(AddInFixture fixture) { }

        [Fact]
        public void Keys_carry_the_upper_case_user_id_and_only_true_in_any_case_reads_as_true()
        {
            // The key joins the current user's id in upper case with the preference path.
            Assert.Equal("U-1_EMAIL/ACTEMAIL/HISTORYOPTION", HistoryRecordingOptions.AASENTHISTORYTYPE);
            // These flags are read from the seeded preferences through the add-in's global helper.
            Assert.True(HistoryRecordingOptions.AASentHistoryIsPrivate);
            Assert.False(HistoryRecordingOptions.AARcvdHistoryIsPrivate);
            Assert.True(HistoryRecordingOptions.AdminAllowEmailAttachments);

            var preferences = Globals.ThisAddIn.addinAPIHelper.Preferences;
            // Only "true", in any case, counts as true, so "yes" reads as false.
            preferences["U-1_EMAIL/ACTEMAIL/HISTORYRECEIVEPRIVATE"] = new Act.Outlook.WebAPI.Contracts.Preference { Value = "yes" };
            try { Assert.False(HistoryRecordingOptions.AARcvdHistoryIsPrivate); }
            finally { preferences.Remove("U-1_EMAIL/ACTEMAIL/HISTORYRECEIVEPRIVATE"); }
        }

        [Fact]
        public void Enum_options_parse_ignoring_case_and_the_history_type_falls_back_to_the_configured_default()
        {
            // These values are parsed from the seeded preference strings, ignoring case.
            Assert.Equal(HistoryRecordingOptions.HistoryContactsOption.CC, HistoryRecordingOptions.QAContactsToBeAttached);
            Assert.Equal(HistoryRecordingOptions.AppointmentEditCreateOption.AutoCreate, HistoryRecordingOptions.AppointmentEditCreateOptions);
            Assert.Equal(Option.DateTimeSubjectMessage, HistoryRecordingOptions.AASentHistoryType);

            // When no preference gives the received history type, the configured default is parsed
            // instead, here written in lower case.
            AddinAPIHelper.apiConfiguration.ActDefaultRecordHistoryType = "emailasattachment";
            try { Assert.Equal(Option.EmailAsAttachment, HistoryRecordingOptions.AARcvdHistoryType); }
            finally { AddinAPIHelper.apiConfiguration.ActDefaultRecordHistoryType = null; }
        }

        [Fact]
        public async Task Users_groups_and_companies_load_and_the_current_user_matches_the_registry_user_ignoring_case()
        {
            var users = ServiceContainer.Current.Get<IUserService>();
            // The current user is picked by matching the bundle's user name against the loaded
            // users, ignoring case, which here gives u-1.
            Assert.True(await users.LoadUserInfos());
            Assert.Equal(2, users.UserInfos.Count);
            Assert.Equal("u-1", users.CurrentUserInfo.Id);

            Assert.True(await ServiceContainer.Current.Get<IGroupService>().LoadGroups(default));
            // Names are expected in the order the server returns them, not sorted.
            Assert.Equal(new[] { "Customers", "Suppliers" }, ServiceContainer.Current.Get<IGroupService>().Groups.Select(g => g.Name));
            Assert.True(await ServiceContainer.Current.Get<ICompanyService>().LoadCompanies());
            Assert.Equal(new[] { "Northwind Traders", "Fabrikam" }, ServiceContainer.Current.Get<ICompanyService>().Companies.Select(c => c.Name));
        }
    }
}
