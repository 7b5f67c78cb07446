/*
 * Checks that the activity service turns mail data into history records, attachments and
 * activities on the Web API. Each test calls the service, then reads what the fixture's in-process
 * server stored, usually looking a record up by the id the service returned. All tests in the
 * "AddIn" collection share one server and one service, so records pile up across tests. Tests that
 * check nothing was posted therefore compare counts taken before and after, and the preference
 * test restores its setting in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;
using DalviDor.Services;
using Newtonsoft.Json.Linq;
using Xunit;
using Option = DalviDor.HistoryRecordingOptions.HistoryEmailRecordingOption;
using Folder = DalviDor.OutlookApplication.MailItemRootFolder;

namespace DalviDor.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another and gives each the same
    /// AddInFixture, so the server store and the preferences are shared state.
    /// </summary>
    [Collection("AddIn")]
    public class ActivityServiceTests
    {
        private readonly AddInFixture _f;
        private readonly IActivityService _service = ServiceContainer.Current.Get<IActivityService>();
        /// <summary>
        /// Received and Sent differ in day and hour, so a start time equal to one of them shows
        /// which one the service chose. Assertions convert both sides with ToUniversalTime, so the
        /// check holds whatever offset the posted JSON carries.
        /// </summary>
        private static readonly DateTime Received = new DateTime(2026, 3, 4, 10, 0, 0);
        private static readonly DateTime Sent = new DateTime(2026, 3, 5, 11, 0, 0);

        public ActivityServiceTests(AddInFixture fixture) => _f = fixture;

        private static OutlookApplication.MailItemData Mail(Folder folder, bool manual = false, string msgFile = null) => new OutlookApplication.MailItemData
        {
            MailItemRootFolder = folder, ReceivedTime = Received, SentOn = Sent, manualAttach = manual,
            Subject = "Quote", HTMLBody = "<p>Hello</p>", MSGFileName = msgFile
        };

        private static readonly EmbeddedContact[] Anna = { new EmbeddedContact { Id = "c-1", DisplayName = "Anna Berg" } };

        /// <summary>
        /// Single throws when the id matches no record or several, so this lookup also asserts that
        /// the post reached the server exactly once.
        /// </summary>
        private JObject LastHistory(string id) => _f.Server.Collection("history").Single(h => (string)h["Id"] == id);

        [Fact]
        public async Task AddContactHistory_posts_inbox_mail_as_type_104_at_its_received_time()
        {
            // The last argument, true, is expected to arrive as IsPrivate, which is checked below.
            var id = await _service.AddContactHistory(Anna, Mail(Folder.Inbox), Option.DateTimeSubject, true);

            var history = LastHistory(id);
            Assert.Equal(104, (int)history["HistoryTypeID"]);
            Assert.Equal(Received.ToUniversalTime(), ((DateTime)history["StartTime"]).ToUniversalTime());
            Assert.Equal("c-1", (string)history["Contacts"][0]["Id"]);
            Assert.True((bool)history["IsPrivate"]);
        }

        [Theory]
        [InlineData(Folder.Sent, false, 16)]
        [InlineData(Folder.Sent, true, 102)]
        [InlineData(Folder.Other, false, null)]
        public async Task The_folder_and_a_manual_attach_pick_the_history_type_and_time(Folder folder, bool manual, int? type)
        {
            // Mail outside the Sent folder is expected to be stamped with the current time, so the
            // accepted window runs from one second before the call to one second after it.
            var before = DateTime.Now.AddSeconds(-1);
            var history = LastHistory(await _service.AddContactHistory(Anna, Mail(folder, manual), Option.DateTimeSubject, false));

            // Casting a missing or null HistoryTypeID to int? gives null, which is what the
            // Other-folder case expects.
            Assert.Equal(type, (int?)history["HistoryTypeID"]);
            var time = ((DateTime)history["StartTime"]).ToUniversalTime();
            if (folder == Folder.Sent)
                Assert.Equal(Sent.ToUniversalTime(), time);
            else
                Assert.InRange(time, before.ToUniversalTime(), DateTime.UtcNow.AddSeconds(1));
        }

        [Fact]
        public async Task The_recording_option_decides_what_is_posted()
        {
            var count = _f.Server.Collection("history").Count;
            // Option.None yields an empty string, not null, and the unchanged count shows that no
            // history was stored.
            Assert.Equal("", await _service.AddContactHistory(Anna, Mail(Folder.Inbox), Option.None, false));
            Assert.Equal(count, _f.Server.Collection("history").Count);

            var subjectOnly = LastHistory(await _service.AddContactHistory(Anna, Mail(Folder.Inbox), Option.EmailAsAttachment, false));
            Assert.Equal("Quote", (string)subjectOnly["Regarding"]);
            // EmailAsAttachment records the subject but leaves Details null; only
            // DateTimeSubjectMessage below copies the HTML body.
            Assert.Null((string)subjectOnly["Details"]);

            var withBody = LastHistory(await _service.AddContactHistory(Anna, Mail(Folder.Inbox), Option.DateTimeSubjectMessage, false));
            Assert.Equal("Quote", (string)withBody["Regarding"]);
            Assert.Equal("<p>Hello</p>", (string)withBody["Details"]);
        }

        [Fact]
        public async Task The_message_file_is_uploaded_only_while_email_attachments_are_allowed()
        {
            var msg = Path.GetTempFileName();
            File.WriteAllText(msg, "saved message");
            var preferences = ServiceContainer.Current.Get<IPreferenceService>();
            try
            {
                var allowed = await _service.AddContactHistory(Anna, Mail(Folder.Inbox, msgFile: msg), Option.EmailAsAttachment, false);
                // The server keeps the uploaded bytes under the history id, so reading them back
                // as UTF-8 shows the file's content was sent, not just its name.
                Assert.Equal("saved message", System.Text.Encoding.UTF8.GetString(_f.Server.Attachments[allowed].Single().Data));

                await preferences.SetPreferences(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("ALLOW_EMAIL_ATTACHMENTS", "false") });
                var refused = await _service.AddContactHistory(Anna, Mail(Folder.Inbox, msgFile: msg), Option.EmailAsAttachment, false);
                // With the preference off, the history is still posted and an id returned; only
                // the upload is skipped.
                Assert.NotNull(refused);
                Assert.False(_f.Server.Attachments.ContainsKey(refused));
            }
            finally
            {
                // Restoring the preference here keeps later tests in the shared collection from
                // running with attachments refused.
                await preferences.SetPreferences(new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("ALLOW_EMAIL_ATTACHMENTS", "true") });
                File.Delete(msg);
            }
        }

        [Fact]
        public async Task Without_contacts_nothing_is_posted_and_AddHistory_names_contacts_by_full_name()
        {
            var count = _f.Server.Collection("history").Count;
            // An empty contact list gives null, unlike Option.None above, which gives an empty
            // string.
            Assert.Null(await _service.AddContactHistory(new EmbeddedContact[0], Mail(Folder.Inbox), Option.DateTimeSubject, false));
            Assert.Equal(count, _f.Server.Collection("history").Count);

            var id = await _service.AddHistory(new[] { new Contact { Id = "c-2", FullName = "Ben Cole" } }, Mail(Folder.Inbox), Option.DateTimeSubject, false);
            Assert.Equal("Ben Cole", (string)LastHistory(id)["Contacts"][0]["DisplayName"]);
        }

        [Fact]
        public async Task AddActivityOccurrence_returns_the_new_id_and_null_when_the_post_is_refused()
        {
            var id = await _service.AddActivityOccurrence(new ActivityOccurrence { ActivityTypeId = "at-2", Subject = "Review" });
            Assert.Equal("Review", (string)_f.Server.Collection("activities").Single(a => (string)a["Id"] == id)["Subject"]);

            // The server refuses an activity whose type id is not one of its activity types, and
            // the service turns that refusal into null.
            Assert.Null(await _service.AddActivityOccurrence(new ActivityOccurrence { ActivityTypeId = "no-such-type", Subject = "Refused" }));
        }

        [Fact]
        public async Task Loading_types_replaces_the_activity_list_and_keys_history_types_by_trimmed_upper_case_name()
        {
            // Loading twice and still finding exactly three names shows the list is replaced
            // rather than appended to.
            Assert.True(await _service.LoadActivityTypes());
            Assert.True(await _service.LoadActivityTypes());
            Assert.Equal(new[] { "Call", "Meeting", "To-do" }, _service.ActivityTypes.Select(t => t.Name));

            Assert.True(await _service.LoadHistoryType2s());
            // Ids 16 and 102 are the types the theory above expects for sent mail and for manually
            // attached sent mail.
            Assert.Equal(16, _service.HistoryType2s["E-MAIL SENT"].Id);
            Assert.Equal(102, _service.HistoryType2s["E-MAIL ATTACHMENT"].Id);
            Assert.Equal(3, _service.HistoryType2s.Count);
        }
    }
}
