// Stand-in for the CRM's Web API server: an in-memory store seeded from a JSON file, served over
// HTTP on a loopback URL with the routes this add-in's client calls. There is no sign-in. See the
// README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebApiServer
{
    public class WebApiServer : IDisposable
    {
        private const string PagesHeader = "X-Total-Pages";
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, List<JObject>> _store = new Dictionary<string, List<JObject>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>Files posted to a history, by history id.</summary>
        public Dictionary<string, List<(string FileName, byte[] Data)>> Attachments { get; } = new Dictionary<string, List<(string, byte[])>>();

        /// <summary>The headers of every request, in order.</summary>
        public List<NameValueHeaders> Requests { get; } = new List<NameValueHeaders>();

        public WebApiServer(string prefix, string seedFile)
        {
            foreach (var property in JObject.Parse(File.ReadAllText(seedFile)).Properties())
                _store[property.Name] = property.Value.Children().Select(v => v as JObject ?? new JObject { ["name"] = v }).ToList();
            _listener.Prefixes.Add(prefix);
        }

        public List<JObject> Collection(string name)
        {
            lock (_store)
                return _store.TryGetValue(name, out var list) ? list.ToList() : new List<JObject>();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() => Handle(context));
                }
            });
        }

        public void Dispose() => _listener.Close();

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int status;
            object body = null;
            try
            {
                lock (_store)
                {
                    Requests.Add(new NameValueHeaders(request.HttpMethod, request.Url.AbsolutePath, request.Headers));
                    status = Route(request, context.Response, out body);
                }
            }
            catch (Exception ex)
            {
                status = 400;
                body = ex.Message;
            }
            context.Response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        private int Route(HttpListenerRequest request, HttpListenerResponse response, out object body)
        {
            body = null;
            var path = request.Url.AbsolutePath.Trim('/').Split('/').Skip(1).ToArray(); // after "api"
            var method = request.HttpMethod;
            var name = path.FirstOrDefault() ?? "";
            var id = path.Length > 1 ? Uri.UnescapeDataString(path[1]) : null;

            if (method == "GET" && string.Join("/", path) == "metadata/contact/emailfields")
                return Ok(_store["emailFields"], out body);
            if (!_store.TryGetValue(name, out var list))
                return 404;
            var item = id == null ? null : list.FirstOrDefault(o => (string)o["Id"] == id);
            if (id != null && item == null)
                return 404;

            if (path.Length == 3 && method == "GET" && path[2] == "contacts")
            {
                var ids = item["ContactIds"]?.Values<string>().ToList() ?? new List<string>();
                return Ok(_store["contacts"].Where(c => ids.Contains((string)c["Id"])), out body);
            }
            if (path.Length == 3 && method == "POST" && path[2] == "attachments")
            {
                var data = new MemoryStream();
                request.InputStream.CopyTo(data);
                var fileName = Regex.Match(request.Headers["Content-Disposition"] ?? "", "filename=\"?([^\";]*)").Groups[1].Value;
                if (!Attachments.TryGetValue(id, out var files))
                    Attachments[id] = files = new List<(string, byte[])>();
                files.Add((fileName, data.ToArray()));
                return 201;
            }
            if (path.Length > 2)
                return 404;

            switch (method)
            {
                case "GET" when id == null:
                    return Query(list, request.QueryString, response, out body);
                case "GET":
                    return Ok(item, out body);
                case "POST":
                    var posted = ReadBody(request);
                    // An activity must name one of the activity types.
                    if (name.Equals("activities", StringComparison.OrdinalIgnoreCase) && !_store["activitytypes"].Any(t => (string)t["Id"] == (string)posted["ActivityTypeId"]))
                        return 400;
                    posted["Id"] = Guid.NewGuid().ToString();
                    if (name.Equals("contacts", StringComparison.OrdinalIgnoreCase))
                        posted["Created"] = DateTimeOffset.Now;
                    list.Add(posted);
                    body = posted;
                    return name.Equals("preferences", StringComparison.OrdinalIgnoreCase) ? 200 : 201;
                case "PUT":
                case "PATCH":
                    var changes = ReadBody(request);
                    changes["Id"] = id;
                    item.Merge(changes, new JsonMergeSettings { MergeNullValueHandling = method == "PUT" ? MergeNullValueHandling.Merge : MergeNullValueHandling.Ignore });
                    return Ok(item, out body);
                case "DELETE":
                    list.Remove(item);
                    return 204;
            }
            return 405;
        }

        private static int Ok(object result, out object body)
        {
            body = result;
            return 200;
        }

        private static JObject ReadBody(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return JObject.Parse(reader.ReadToEnd());
        }

        /// <summary>Filters by $filter, orders by $orderby and pages by $top and $skip.</summary>
        private static int Query(List<JObject> list, System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response, out object body)
        {
            IEnumerable<JObject> items = list;
            if (!string.IsNullOrEmpty(query["$filter"]))
                items = items.Where(Filter(query["$filter"]));
            if (!string.IsNullOrEmpty(query["$orderby"]))
            {
                var order = query["$orderby"].Split(' ');
                items = order.Length > 1 && order[1] == "desc"
                    ? items.OrderByDescending(o => Field(o, order[0]), StringComparer.OrdinalIgnoreCase)
                    : items.OrderBy(o => Field(o, order[0]), StringComparer.OrdinalIgnoreCase);
            }
            var all = items.ToList();
            int top = int.TryParse(query["$top"], out var t) && t > 0 ? t : Math.Max(all.Count, 1);
            int skip = int.TryParse(query["$skip"], out var s) ? s : 0;
            if (skip < 0)
                throw new ArgumentException("$skip must not be negative");
            response.Headers[PagesHeader] = ((all.Count + top - 1) / top).ToString();
            return Ok(all.Skip(skip).Take(top), out body);
        }

        private static string Field(JObject item, string field) => (string)item.GetValue(field, StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// The forms the add-in builds: clauses joined by "or", each a conjunction ("and") of
        /// tolower(f) eq 'v', contains(f,'v') and f ne null.
        /// </summary>
        internal static Func<JObject, bool> Filter(string filter)
        {
            var any = SplitOutsideQuotes(filter, " or ").Select(clause =>
                SplitOutsideQuotes(clause, " and ").Select(Atom).ToList()).ToList();
            return item => any.Any(all => all.All(test => test(item)));
        }

        private static Func<JObject, bool> Atom(string atom)
        {
            atom = atom.Trim();
            Match m;
            if ((m = Regex.Match(atom, @"^tolower\((\w+)\) eq '(.*)'$")).Success)
                return o => Field(o, m.Groups[1].Value)?.ToLowerInvariant() == m.Groups[2].Value.Replace("''", "'");
            if ((m = Regex.Match(atom, @"^contains\((\w+),'(.*)'\)$")).Success)
                return o => Field(o, m.Groups[1].Value)?.IndexOf(m.Groups[2].Value.Replace("''", "'"), StringComparison.OrdinalIgnoreCase) >= 0;
            if ((m = Regex.Match(atom, @"^(\w+) ne null$")).Success)
                return o => Field(o, m.Groups[1].Value) != null;
            throw new ArgumentException($"Unsupported filter: {atom}");
        }

        private static IEnumerable<string> SplitOutsideQuotes(string text, string separator)
        {
            bool quoted = false;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\'')
                    quoted = !quoted;
                else if (!quoted && string.CompareOrdinal(text, i, separator, 0, separator.Length) == 0)
                {
                    yield return text.Substring(start, i - start);
                    start = i + separator.Length;
                    i = start - 1;
                }
            }
            yield return text.Substring(start);
        }

        public static void Main(string[] args)
        {
            var prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:5000/";
            var seed = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json");
            using (var server = new WebApiServer(prefix, seed))
            {
                server.Start();
                Console.WriteLine($"Web API stand-in listening on {prefix}");
                var stop = new System.Threading.ManualResetEvent(false);
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
    }

    public class NameValueHeaders
    {
        public NameValueHeaders(string method, string path, System.Collections.Specialized.NameValueCollection headers)
        {
            Method = method;
            Path = path;
            Headers = new System.Collections.Specialized.NameValueCollection(headers);
        }

        public string Method { get; }
        public string Path { get; }
        public System.Collections.Specialized.NameValueCollection Headers { get; }
    }
}
