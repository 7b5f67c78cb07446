/*
 * Loads, creates and looks up contacts through a web API. The async loaders go through the
 * injected companies and groups clients, log any exception and return null in its place. The
 * "Selected" loaders build their own HttpClient from a runtime auth bundle and the API client's
 * bearer token, block on the request, and yield contacts lazily. Email lookup builds an
 * OData-style filter over one or more email fields. EmailFields caches the field names returned by
 * the metadata client in _fields.
 */
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Repository;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace DalviDor.Services
{
        public class ContactService : IContactService
        {
                private ICompaniesClient _companiesClient;
                private ILogSupport _logSupport;
                private IApiClient _apiClient;
                private IGroupsClient _groupsClient;
                /// <summary>
                /// Email field names cached by EmailFields; stays null until a fetch returns OK,
                /// and an empty list counts as not cached.
                /// </summary>
                private List<string> _fields;

                public ContactService(IApiClient apiClient, ICompaniesClient companiesClient, IGroupsClient groupsClient, ILogSupport logSupport)
                {
                        _apiClient = apiClient;
                        _companiesClient = companiesClient;
                        _groupsClient = groupsClient;
                        _logSupport = logSupport;
                }

                /// <summary>
                /// Any exception from the companies client is logged and swallowed, so callers get
                /// null both on failure and when the response carries no result.
                /// </summary>
                public async Task<ICollection<Contact>> LoadCompanyContacts(string companyId, CancellationToken cancellationToken)
                {
                        ICollection<Contact> companyContacts = null;
                        _logSupport.BeginMethod("LoadCompanyContacts");

                        try
                        {
                                var response = await _companiesClient.ContactsGetAsync(companyId, cancellationToken).ConfigureAwait(false);
                                companyContacts = response.Result;
                        }
                        catch (Exception ex)
                        {
                                _logSupport.LogError(ex, "LoadCompanyContacts");
                        }

                        _logSupport.EndMethod("LoadCompanyContacts");
                        return companyContacts;
                }

                /// <summary>
                /// Being an iterator, nothing here runs until enumeration starts, BeginMethod
                /// included, and EndMethod is logged only if the caller enumerates to the end. Both
                /// the request and the body read block with .Result.
                /// </summary>
                public IEnumerable<Contact> LoadSelectedCompanyContacts(string companyId)
                {
                        _logSupport.BeginMethod("LoadSelectedCompanyContacts");

                        using HttpClient client = new HttpClient();
                        // The bundle is dynamic, so Database, Host and WebAPIUrl are resolved at
                        // runtime and a missing member throws only when it is read.
                        dynamic bundle = Crypto.GetAuthBundle();
                        if (bundle != null)
                        {
                                // The token comes from the shared API client configuration, so it
                                // tracks whatever that client currently holds.
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _apiClient.Configuration.BearerToken);
                                client.DefaultRequestHeaders.Add("Act-Database-Name", bundle.Database);
                                client.DefaultRequestHeaders.Add("Act-Server-Name", bundle.Host);
                        }
                        var querystring = $"{bundle.WebAPIUrl}/api/companies/{companyId}/contacts";
                        // A non-success status yields an empty sequence without logging or
                        // throwing.
                        using var response = client.GetAsync(querystring).Result;

                        if (response.IsSuccessStatusCode)
                        {
                                var jsonSerializerSettings = new JsonSerializerSettings();
                                if (response.Content != null)
                                {
                                        HttpHelpers.ExtractHeaders(response);
                                        // Default serializer settings; the body is read as a
                                        // string first, blocking, then parsed as a contact
                                        // collection.
                                        var responseData = JsonConvert.DeserializeObject<ICollection<Contact>>(response.Content.ReadAsStringAsync().Result, jsonSerializerSettings);
                                        // The response is wrapped as an ApiResponse, but only its
                                        // Result is read below.
                                        var result = new ApiResponse<ICollection<Contact>>(response, responseData);
                                        foreach (var item in result.Result)
                                        {
                                                yield return item;
                                        }
                                }
                        }
                        _logSupport.EndMethod("LoadSelectedCompanyContacts");
                }

                /// <summary>
                /// Same contract as LoadCompanyContacts but for a group: exceptions are logged and
                /// the method returns null.
                /// </summary>
                public async Task<ICollection<Contact>> LoadGroupContacts(string groupId, CancellationToken cancellationToken)
                {
                        _logSupport.BeginMethod("LoadGroupContacts");

                        ICollection<Contact> groupContacts = null;

                        try
                        {
                                var response = await _groupsClient.ContactsGetAsync(groupId, cancellationToken).ConfigureAwait(false);
                                groupContacts = response.Result;
                        }
                        catch (Exception ex)
                        {
                                _logSupport.LogError(ex, "LoadGroupContacts");
                        }

                        _logSupport.EndMethod("LoadGroupContacts");
                        return groupContacts;
                }

                /// <summary>
                /// Group counterpart of LoadSelectedCompanyContacts, with the same lazy, blocking
                /// and header behaviour; only the request path differs.
                /// </summary>
                public IEnumerable<Contact> LoadSelectedGroupContacts(string groupId)
                {
                        _logSupport.BeginMethod("LoadSelectedGroupContacts");

                        using HttpClient client = new HttpClient();
                        dynamic bundle = Crypto.GetAuthBundle();
                        if (bundle != null)
                        {
                                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _apiClient.Configuration.BearerToken);
                                client.DefaultRequestHeaders.Add("Act-Database-Name", bundle.Database);
                                client.DefaultRequestHeaders.Add("Act-Server-Name", bundle.Host);
                        }
                        var querystring = $"{bundle.WebAPIUrl}/api/groups/{groupId}/contacts";
                        using var response = client.GetAsync(querystring).Result;

                        if (response.IsSuccessStatusCode)
                        {
                                var jsonSerializerSettings = new JsonSerializerSettings();
                                if (response.Content != null)
                                {
                                        HttpHelpers.ExtractHeaders(response);
                                        var responseData = JsonConvert.DeserializeObject<ICollection<Contact>>(response.Content.ReadAsStringAsync().Result, jsonSerializerSettings);
                                        var result = new ApiResponse<ICollection<Contact>>(response, responseData);
                                        foreach (var item in result.Result)
                                        {
                                                yield return item;
                                        }
                                }
                        }
                        _logSupport.EndMethod("LoadSelectedGroupContacts");
                }

                /// <summary>
                /// Returns the new contact's Id, or null if the post throws. A null Result also
                /// throws inside the try when the debug line reads Id, so it ends the same way.
                /// </summary>
                public async Task<string> AddContact(Contact contact)
                {
                        _logSupport.BeginMethod("AddContact");

                        string contactId = null;
                        try
                        {
                                _logSupport.LogDebug($"{contact.FullName} {contact.EmailAddress}");
                                _logSupport.LogDebug("ContactPostAsync(contact)");
                                var response = await _apiClient.ContactsPostAsync(contact).ConfigureAwait(false);
                                _logSupport.LogDebug($"AddContact @ contactResponse.StatusCode {response.StatusCode} - Id {response.Result.Id}");
                                contactId = response.Result.Id;
                        }
                        catch (Exception ex)
                        {
                                _logSupport.LogError(ex, "AddContact");
                        }

                        _logSupport.EndMethod("AddContact");
                        return contactId;
                }

                public async Task<List<Contact>> GetContactFromEmail(string emailAddress, List<string> additionalEmailAddresses)
                {
                        var queryOptions = new QueryOptions();
                        List<string> queryEmailAddress = new List<string>();
                        if (additionalEmailAddresses == null || additionalEmailAddresses.Count == 0)
                        {
                                // Lowering both sides makes the match case-insensitive, and
                                // doubling single quotes keeps the address inside its quoted
                                // literal.
                                queryOptions.Filter = $"tolower(emailaddress) eq '{emailAddress.ToLower().Replace("'", "''")}'";
                        }
                        else
                        {
                                _logSupport.LogDebug($"Multiple Email fields searched = {String.Join(",", additionalEmailAddresses)}");
                                foreach (var field in additionalEmailAddresses)
                                {
                                        // Names containing "customFields" are dropped. For
                                        // ["emailaddress", "customFields.alt"] only the first
                                        // yields a clause; if every field is dropped, Filter
                                        // becomes an empty string.
                                        if (!field.Contains("customFields"))
                                                queryEmailAddress.Add($"tolower({field}) eq '{emailAddress.ToLower().Replace("'", "''")}'");
                                }
                                queryOptions.Filter = String.Join(" or ", queryEmailAddress);
                        }

                        // Unlike the loaders there is no try/catch here, so client exceptions
                        // reach the caller.
                        var queryResult = await _apiClient.ContactsGetAsync(queryOptions);
                        if (queryResult.StatusCode == System.Net.HttpStatusCode.OK && queryResult.Result.Count > 0)
                        {
                                return queryResult.Result.ToList();
                        }
                        return null;
                }

                /// <summary>
                /// Runs one query per address, one after another. Results are concatenated without
                /// removing duplicates, so a contact matching two addresses appears twice. Returns
                /// an empty list, never null, when nothing matches.
                /// </summary>
                public async Task<List<Contact>> GetContactsFromEmail(List<string> contactEmails, List<string> additionalEmailAddresses)
                {
                        List<Contact> contacts = new List<Contact>();

                        foreach (var contactEmail in contactEmails)
                        {
                                var contactFound = await GetContactFromEmail(contactEmail, additionalEmailAddresses);
                                if (contactFound != null && contactFound.Count > 0)
                                {
                                        contacts.AddRange(contactFound);
                                }
                        }
                        return contacts;
                }

                /// <summary>
                /// Returns the cached list when it has entries; otherwise it fetches from the
                /// metadata client resolved through ServiceContainer rather than an injected
                /// client.
                /// </summary>
                public async Task<List<string>> EmailFields()
                {
                        if (_fields != null && _fields.Count > 0)
                                return _fields;

                        // Uses the shared AddinAPIHelper cancellation token, not one passed by the
                        // caller.
                        var result = await ServiceContainer.Current.Get<IMetadataClient>().GetContactEmailFields(AddinAPIHelper.CancellationToken);
                        // Only an OK status fills the cache. Otherwise _fields stays as it was,
                        // null on a first call, and the next call tries again.
                        if(result.StatusCode == HttpStatusCode.OK)
                                _fields = result.Result.Select(f => f.name).ToList();
                        return _fields;
                }
        }
}
