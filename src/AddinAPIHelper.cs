/*
 * Gives the dialogs and the recording options one place to read CRM data. Most members forward to
 * services resolved from ServiceContainer.Current on every call, while the contact list is fetched
 * here page by page and kept in Contacts. Load asks each service to load in a fixed order, and
 * because the awaited calls are joined with &&, the first false skips the rest and shows the
 * unable-to-connect notification. The cancellation source is static and shared by the whole
 * process; in Load only the group load receives its token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Repository;
using DalviDor.Services;

namespace DalviDor
{
    /// <summary>
    /// What the dialogs and the recording options read of the CRM: views of the services that
    /// ServiceContainer registers, plus the contact list, which no service holds.
    /// </summary>
    public class AddinAPIHelper
    {
        /// <summary>
        /// Both the page size requested through Top and the step added to Skip after each page, so
        /// pages neither overlap nor leave gaps.
        /// </summary>
        private const int PageSize = 100;
        /// <summary>
        /// There is no reset: once Cancel has run, every later read of CancellationToken gives an
        /// already-cancelled token.
        /// </summary>
        private static readonly CancellationTokenSource _cancellation = new CancellationTokenSource();

        public static CancellationToken CancellationToken => _cancellation.Token;

        /// <summary>
        /// ThisAddIn assigns this at startup, before it calls ServiceContainer.Startup with it.
        /// </summary>
        public static ActWebApiConfiguration apiConfiguration;

        /// <summary>
        /// Stays an empty list until LoadContacts succeeds; a failed load leaves the previous list
        /// in place.
        /// </summary>
        public List<Contact> Contacts { get; private set; } = new List<Contact>();

        public List<Company> Companies => Get<ICompanyService>().Companies;

        public List<Group> Groups => Get<IGroupService>().Groups;

        public UserInfo CurrentUserInfo => Get<IUserService>().CurrentUserInfo;

        public Dictionary<string, Preference> Preferences => Get<IPreferenceService>().Preferences;

        public Task<string> AddContact(Contact contact) => Get<IContactService>().AddContact(contact);

        /// <summary>
        /// Each contact becomes a (FullName, Id) pair.
        /// </summary>
        public IEnumerable<(string, string)> LoadSelectedCompanyContacts(string companyId) =>
            Get<IContactService>().LoadSelectedCompanyContacts(companyId).Select(c => (c.FullName, c.Id));

        public IEnumerable<(string, string)> LoadSelectedGroupContacts(string groupId) =>
            Get<IContactService>().LoadSelectedGroupContacts(groupId).Select(c => (c.FullName, c.Id));

        internal static void Cancel() => _cancellation.Cancel();

        /// <summary>
        /// Loads everything in turn and stops at the first failure; then the unable-to-connect
        /// window is shown and false returned.
        /// </summary>
        public async Task<bool> Load()
        {
            var activityService = Get<IActivityService>();
            // Order matters: with &&, a false from any step means the steps after it are never
            // awaited. For example, if LoadGroups fails, companies, activity types, history types
            // and contacts are not loaded.
            bool loaded = await Get<IUserService>().LoadUserInfos()
                && await Get<IPreferenceService>().LoadPreferences()
                && await Get<IGroupService>().LoadGroups(CancellationToken)
                && await Get<ICompanyService>().LoadCompanies()
                && await activityService.LoadActivityTypes()
                && await activityService.LoadHistoryType2s()
                && await LoadContacts();

            if (!loaded)
                Get<INotificationService>().ShowUnableToConnectNotification();
            return loaded;
        }

        /// <summary>
        /// Reads every page of contacts, ordered by name.
        /// </summary>
        private async Task<bool> LoadContacts()
        {
            try
            {
                var contacts = new List<Contact>();
                var options = new QueryOptions { OrderBy = "fullName", Top = PageSize };
                ApiResponse<ICollection<Contact>> page;
                do
                {
                    // Paging example: Pages = 3 gives requests at Skip 0, 100 and 200; Skip then
                    // reaches 300, which is not below 3 × 100, so the loop stops. With Pages 0 or
                    // 1, only one request is made.
                    page = await Get<IApiClient>().ContactsGetAsync(options);
                    contacts.AddRange(page.Result);
                    options.Skip += PageSize;
                } while (options.Skip < page.Pages * PageSize);

                // Contacts is replaced only after every page has arrived, so readers never see a
                // partly filled list.
                Contacts = contacts;
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a null page result that makes AddRange throw, is logged
                // and turned into false, so Load shows the notification instead of throwing.
                Get<ILogSupport>().LogError(ex, "LoadContacts");
                return false;
            }
        }

        /// <summary>
        /// Resolves the service anew on each call instead of caching it.
        /// </summary>
        private static T Get<T>() where T : class => ServiceContainer.Current.Get<T>();
    }
}
