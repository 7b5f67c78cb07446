// Stand-in for the CRM's Web API client library (Act.Outlook.WebAPI and its Contracts, Repository
// and Exceptions namespaces): the members this add-in calls, working over HTTP against the
// configured WebAPIUrl. See the README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;
using Act.Outlook.WebAPI.Exceptions;
using Newtonsoft.Json;

namespace Act.Outlook.WebAPI
{
    public interface ILogSupport
    {
        void BeginMethod(string methodName = "");
        void EndMethod(string methodName = "");
        void LogDebug(string message);
        void LogError(Exception ex, string method = "");
    }

    public class ActWebApiConfiguration
    {
        public string WebAPIUrl { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Host { get; set; }
        public string Database { get; set; }
        public string BearerToken { get; set; }
        public string ActDefaultRecordHistoryType { get; set; }
    }

    public class ApiResponse<T>
    {
        public const string PagesHeader = "X-Total-Pages";

        public ApiResponse(HttpResponseMessage response, T result)
        {
            StatusCode = response.StatusCode;
            Result = result;
            if (HttpHelpers.ExtractHeaders(response).TryGetValue(PagesHeader, out var pages))
                Pages = int.Parse(pages.First());
        }

        public HttpStatusCode StatusCode { get; }
        public T Result { get; }
        public int Pages { get; }
    }

    public static class HttpHelpers
    {
        public static Dictionary<string, IEnumerable<string>> ExtractHeaders(HttpResponseMessage response)
        {
            var headers = response.Headers.ToDictionary(h => h.Key, h => h.Value, StringComparer.OrdinalIgnoreCase);
            if (response.Content != null)
                foreach (var h in response.Content.Headers)
                    headers[h.Key] = h.Value;
            return headers;
        }
    }

    public class QueryOptions
    {
        public string Filter { get; set; }
        public string OrderBy { get; set; }
        public int Top { get; set; }
        public int Skip { get; set; }

        internal string ToQueryString()
        {
            var parts = new List<string>();
            if (!string.IsNullOrEmpty(Filter)) parts.Add("$filter=" + Uri.EscapeDataString(Filter));
            if (!string.IsNullOrEmpty(OrderBy)) parts.Add("$orderby=" + Uri.EscapeDataString(OrderBy));
            if (Top > 0) parts.Add("$top=" + Top);
            if (Skip != 0) parts.Add("$skip=" + Skip);
            return parts.Count == 0 ? "" : "?" + string.Join("&", parts);
        }
    }

    public class ODataExpression
    {
        private readonly string _text;
        internal ODataExpression(string text) => _text = text;
        public string Render() => _text;
    }

    public static class OData
    {
        private static string Literal(string value) => value == null ? "null" : $"'{value.Replace("'", "''")}'";

        public static ODataExpression And(ODataExpression left, ODataExpression right) => new ODataExpression($"{left.Render()} and {right.Render()}");
        public static ODataExpression Contains(string field, string value) => new ODataExpression($"contains({field},{Literal(value)})");
        public static ODataExpression NotEqual(string field, string value) => new ODataExpression($"{field} ne {Literal(value)}");
    }
}

namespace Act.Outlook.WebAPI.Exceptions
{
    public class WebApiException : Exception
    {
        public WebApiException(HttpStatusCode statusCode, string message) : base(message) => StatusCode = statusCode;

        public HttpStatusCode StatusCode { get; }
    }
}

namespace Act.Outlook.WebAPI.Contracts
{
    public class Address
    {
        public string Line1 { get; set; }
        public string Line2 { get; set; }
        public string Line3 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }
        public string Country { get; set; }
    }

    public class Contact
    {
        public string Id { get; set; }
        public DateTimeOffset? Created { get; set; }
        public bool? IsUser { get; set; }
        public string FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Company { get; set; }
        public string JobTitle { get; set; }
        public string EmailAddress { get; set; }
        public string BusinessPhone { get; set; }
        public string BusinessExtension { get; set; }
        public string MobilePhone { get; set; }
        public string FaxPhone { get; set; }
        public string Website { get; set; }
        public Address BusinessAddress { get; set; }
        public bool? IsPrivate { get; set; }
    }

    public class EmbeddedContact
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class EmbeddedActivityContact
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class History
    {
        public string Id { get; set; }
        public List<EmbeddedContact> Contacts { get; set; }
        public DateTimeOffset? StartTime { get; set; }
        public DateTimeOffset? EndTime { get; set; }
        public int? HistoryTypeID { get; set; }
        public bool IsPrivate { get; set; }
        public string Regarding { get; set; }
        public string Details { get; set; }
    }

    public class HistoryType2
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class ActivityType
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public override string ToString() => Name;
    }

    public class ActivityOccurrence
    {
        public string Id { get; set; }
        public string ActivityPriorityName { get; set; }
        public bool IsAlarmCleared { get; set; }
        public bool IsCleared { get; set; }
        public bool IsAlarmed { get; set; }
        public bool IsPrivate { get; set; }
        public bool? IsTimeless { get; set; }
        public string ActivityTypeId { get; set; }
        public string ActivityTypeName { get; set; }
        public List<EmbeddedActivityContact> Contacts { get; set; }
        public string Subject { get; set; }
        public string Details { get; set; }
        public string Location { get; set; }
        public DateTime? StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public int? LeadMinutes { get; set; }
    }

    public class Company
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class Group
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class Preference
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class UserInfo
    {
        public string Id { get; set; }
        public string Username { get; set; }
    }

    public class FieldMetadata
    {
        public string name { get; set; }
    }

    public class FileParameter
    {
        public FileParameter(Stream data, string fileName, string contentType)
        {
            Data = data;
            FileName = fileName;
            ContentType = contentType;
        }

        public Stream Data { get; }
        public string FileName { get; }
        public string ContentType { get; }
    }
}

namespace Act.Outlook.WebAPI.Repository
{
    public interface IApiClient
    {
        ActWebApiConfiguration Configuration { get; }
        Task<ApiResponse<History>> HistoryPostAsync(History history);
        Task<ApiResponse<ActivityOccurrence>> ActivitiesPostAsync(ActivityOccurrence activity);
        Task<ApiResponse<ICollection<HistoryType2>>> HistoryTypesGetAsync();
        Task<ApiResponse<ICollection<ActivityType>>> ActivityTypesGetAsync();
        Task<ApiResponse<ICollection<Company>>> CompaniesGetAsync();
        Task<ApiResponse<Contact>> ContactsPostAsync(Contact contact);
        Task<ApiResponse<ICollection<Contact>>> ContactsGetAsync(QueryOptions options);
        Task<ApiResponse<Contact>> ContactsDeleteAsync(string id);
        Task<ApiResponse<Contact>> ContactsPatchAsync(string id, Contact contact);
        Task<ApiResponse<ICollection<Group>>> GroupsGetAsync(CancellationToken token);
        Task<ApiResponse<ICollection<Preference>>> PreferencesGetAsync(QueryOptions options);
        Task<ApiResponse<Preference>> PreferencesPutAsync(string id, Preference preference);
        Task<ApiResponse<Preference>> PreferencesPostAsync(Preference preference);
        Task<ApiResponse<ICollection<UserInfo>>> UsersGetAsync();
    }

    public interface ICompaniesClient
    {
        Task<ApiResponse<ICollection<Contact>>> ContactsGetAsync(string companyId, CancellationToken token);
    }

    public interface IGroupsClient
    {
        Task<ApiResponse<ICollection<Contact>>> ContactsGetAsync(string groupId, CancellationToken token = default);
    }

    public interface IAttachmentsClient
    {
        Task<ApiResponse<string>> HistoryPostAsync(string historyId, FileParameter file);
    }

    public interface IContactsClient { }

    public interface IMetadataClient
    {
        Task<ApiResponse<ICollection<FieldMetadata>>> GetContactEmailFields(CancellationToken token);
    }

    /// <summary>Sends one request to {WebAPIUrl}/api/... and reads the JSON answer; a non-success status throws WebApiException.</summary>
    public abstract class ClientBase
    {
        private static readonly HttpClient Http = new HttpClient();
        private readonly ILogSupport _log;

        protected ClientBase(ActWebApiConfiguration configuration, ILogSupport log)
        {
            Configuration = configuration;
            _log = log;
        }

        public ActWebApiConfiguration Configuration { get; }

        protected Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, string path, object body = null, CancellationToken token = default) =>
            SendAsync<T>(method, path, body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"), token);

        protected async Task<ApiResponse<T>> SendAsync<T>(HttpMethod method, string path, HttpContent content, CancellationToken token)
        {
            var request = new HttpRequestMessage(method, $"{Configuration.WebAPIUrl?.TrimEnd('/')}/api/{path}") { Content = content };
            if (!string.IsNullOrEmpty(Configuration.BearerToken))
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Configuration.BearerToken);
            request.Headers.Add("Act-Database-Name", Configuration.Database ?? "");
            request.Headers.Add("Act-Server-Name", Configuration.Host ?? "");
            _log?.LogDebug($"{method} {request.RequestUri}");

            using (var response = await Http.SendAsync(request, token).ConfigureAwait(false))
            {
                var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new WebApiException(response.StatusCode, $"{method} {path}: {(int)response.StatusCode} {text}");
                return new ApiResponse<T>(response, string.IsNullOrEmpty(text) ? default : JsonConvert.DeserializeObject<T>(text));
            }
        }
    }

    public class ApiClient : ClientBase, IApiClient
    {
        public ApiClient(ActWebApiConfiguration configuration, ILogSupport log) : base(configuration, log) { }

        public Task<ApiResponse<History>> HistoryPostAsync(History history) => SendAsync<History>(HttpMethod.Post, "history", history);
        public Task<ApiResponse<ActivityOccurrence>> ActivitiesPostAsync(ActivityOccurrence activity) => SendAsync<ActivityOccurrence>(HttpMethod.Post, "activities", activity);
        public Task<ApiResponse<ICollection<HistoryType2>>> HistoryTypesGetAsync() => SendAsync<ICollection<HistoryType2>>(HttpMethod.Get, "historytypes");
        public Task<ApiResponse<ICollection<ActivityType>>> ActivityTypesGetAsync() => SendAsync<ICollection<ActivityType>>(HttpMethod.Get, "activitytypes");
        public Task<ApiResponse<ICollection<Company>>> CompaniesGetAsync() => SendAsync<ICollection<Company>>(HttpMethod.Get, "companies");
        public Task<ApiResponse<Contact>> ContactsPostAsync(Contact contact) => SendAsync<Contact>(HttpMethod.Post, "contacts", contact);
        public Task<ApiResponse<ICollection<Contact>>> ContactsGetAsync(QueryOptions options) => SendAsync<ICollection<Contact>>(HttpMethod.Get, "contacts" + options.ToQueryString());
        public Task<ApiResponse<Contact>> ContactsDeleteAsync(string id) => SendAsync<Contact>(HttpMethod.Delete, "contacts/" + id);
        public Task<ApiResponse<Contact>> ContactsPatchAsync(string id, Contact contact) => SendAsync<Contact>(new HttpMethod("PATCH"), "contacts/" + id, contact);
        public Task<ApiResponse<ICollection<Group>>> GroupsGetAsync(CancellationToken token) => SendAsync<ICollection<Group>>(HttpMethod.Get, "groups", null, token);
        public Task<ApiResponse<ICollection<Preference>>> PreferencesGetAsync(QueryOptions options) => SendAsync<ICollection<Preference>>(HttpMethod.Get, "preferences" + options?.ToQueryString());
        public Task<ApiResponse<Preference>> PreferencesPutAsync(string id, Preference preference) => SendAsync<Preference>(HttpMethod.Put, "preferences/" + id, preference);
        public Task<ApiResponse<Preference>> PreferencesPostAsync(Preference preference) => SendAsync<Preference>(HttpMethod.Post, "preferences", preference);
        public Task<ApiResponse<ICollection<UserInfo>>> UsersGetAsync() => SendAsync<ICollection<UserInfo>>(HttpMethod.Get, "users");
    }

    public class CompaniesClient : ClientBase, ICompaniesClient
    {
        public CompaniesClient(ActWebApiConfiguration configuration, ILogSupport log) : base(configuration, log) { }

        public Task<ApiResponse<ICollection<Contact>>> ContactsGetAsync(string companyId, CancellationToken token) =>
            SendAsync<ICollection<Contact>>(HttpMethod.Get, $"companies/{companyId}/contacts", null, token);
    }

    public class GroupsClient : ClientBase, IGroupsClient
    {
        public GroupsClient(ActWebApiConfiguration configuration, ILogSupport log) : base(configuration, log) { }

        public Task<ApiResponse<ICollection<Contact>>> ContactsGetAsync(string groupId, CancellationToken token = default) =>
            SendAsync<ICollection<Contact>>(HttpMethod.Get, $"groups/{groupId}/contacts", null, token);
    }

    public class AttachmentsClient : ClientBase, IAttachmentsClient
    {
        public AttachmentsClient(ActWebApiConfiguration configuration, ILogSupport log) : base(configuration, log) { }

        public Task<ApiResponse<string>> HistoryPostAsync(string historyId, FileParameter file)
        {
            var content = new StreamContent(file.Data);
            content.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
            content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment") { FileName = Path.GetFileName(file.FileName) };
            return SendAsync<string>(HttpMethod.Post, $"history/{historyId}/attachments", content, default);
        }
    }

    public class ContactsClient : ClientBase, IContactsClient
    {
        public ContactsClient(ActWebApiConfiguration configuration, ILogSupport log) : base(configuration, log) { }
    }

    public class MetadataClient : ClientBase, IMetadataClient
    {
        public MetadataClient(ActWebApiConfiguration configuration, ILogSupport log) : base(configuration, log) { }

        public Task<ApiResponse<ICollection<FieldMetadata>>> GetContactEmailFields(CancellationToken token) =>
            SendAsync<ICollection<FieldMetadata>>(HttpMethod.Get, "metadata/contact/emailfields", null, token);
    }
}
