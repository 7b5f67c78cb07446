using System;
using System.IO;
using System.Linq;
using System.Net;
using Act.Outlook.WebAPI;
using Act.Outlook.WebAPI.Repository;

namespace DalviDor
{
    /// <summary>
    /// Bulk test helper that pushes CSV rows to the web service, one request per line, and logs
    /// each outcome instead of throwing.
    /// </summary>
    public class ContactTesting
    {
        readonly ILogSupport _logger;

        public ContactTesting(ILogSupport logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Method to load test contacts in to the database.
        /// </summary>
        /// <param name="client">Api Client object</param>
        /// <param name="fileName">file path for test contacts </param>
        public void LoadTestContacts(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod();

                // ToList forces the lazy query to run; without it no line would be read or posted.
                // Each line is expected as "First,Last,Email".
                File.ReadLines(fileName).
                    Select(l =>
                    {
                        _logger.LogDebug($"{nameof(LoadTestContacts)} (l = {l})");
                        // Empty fields are kept, so "A,,B" leaves the last name empty. A line with
                        // fewer than three fields throws; the catch below then stops the
                        // remaining lines, but contacts already posted stay.
                        var f = l.Split(new[] { ',' }, StringSplitOptions.None);

                        return new Act.Outlook.WebAPI.Contracts.Contact
                        {
                            FirstName = f[0],
                            LastName = f[1],
                            EmailAddress = f[2],
                        };
                    })
                    .Select(c =>
                    {
                        _logger.LogDebug($"{nameof(client.ContactsPostAsync)} (c = {c})");
                        // Blocking on Result means each post finishes before the next line is
                        // read.
                        var httpResponse = client.ContactsPostAsync(c).Result;
                        // Only Created counts as success; any other status is logged and yields
                        // null.
                        if (httpResponse.StatusCode == HttpStatusCode.Created)
                        {
                            _logger.LogDebug($"Loaded contact: {c}");
                            return httpResponse.Result;
                        }
                        else
                        {
                            _logger.LogDebug($"Could not load contact: {c}");
                            return null;
                        }
                    })
                    .ToList();

                // Inside the try, so a failing line skips the end-of-method log entry.
                _logger.EndMethod();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
        }

        /// <summary>
        /// Method to load test preferences to database.
        /// </summary>
        /// <param name="client">Api client to run API calls</param>
        /// <param name="fileName">file path for preference file</param>
        public void LoadTestPreferences(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod();

                // Only the first 500 lines are sent; later lines are never read.
                File.ReadLines(fileName).Take(500).
                    Select(l =>
                    {
                        _logger.LogDebug($"{nameof(LoadTestPreferences)} (l = {l})");
                        // Empty fields are kept, so "Name," gives an empty value.
                        var f = l.Split(new[] { ',' }, StringSplitOptions.None);

                        return new Act.Outlook.WebAPI.Contracts.Preference
                        {
                            Name = f[0],
                            Value = f[1],
                        };
                    })
                    .Select(p =>
                    {
                        _logger.LogDebug($"{nameof(LoadTestPreferences)} (p = {p})");
                        var httpResponse = client.PreferencesPostAsync(p).Result;
                        // Preferences treat OK as success, unlike contacts, which expect Created.
                        if (httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            _logger.LogDebug($"Loaded preference: {p}");
                            return httpResponse.Result;
                        }
                        else
                        {
                            _logger.LogDebug($"Could not load preference: {p}");
                            return null;
                        }
                    })
                    .ToList();

                _logger.EndMethod();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }
        }

        /// <summary>
        /// Method to delete bulk test contacts
        /// </summary>
        /// <param name="client">API Client object</param>
        /// <param name="fileName">filepath of CSV file with contact ids</param>
        public void DeleteTestContacts(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod();
                // Only the first non-empty field of each line is used as the contact id; the rest
                // of the line is ignored.
                File.ReadLines(fileName).
                    Select(l =>
                    {
                        _logger.LogDebug($"{nameof(DeleteTestContacts)} (l = {l})");
                        return l.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
                    })
                    .Select(cId =>
                    {
                        _logger.LogDebug($"{nameof(client.ContactsDeleteAsync)} (id = {cId}");
                        var httpResponse = client.ContactsDeleteAsync(cId).Result;
                        // Delete succeeds only on NoContent.
                        if (httpResponse.StatusCode == HttpStatusCode.NoContent)
                        {
                            _logger.LogDebug($"Deleted contact: {cId}");
                            return httpResponse.Result;
                        }
                        else
                        {
                            _logger.LogDebug($"Could not delete contact: {cId}");
                            return null;
                        }
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }

            // Outside the try, so the end entry is logged even after a failure.
            _logger.EndMethod();
        }

        /// <summary>
        /// Method to edit test contacts in the database.
        /// </summary>
        /// <param name="client">Api Client object</param>
        /// <param name="fileName">file path for CSV of contacts to edit</param>
        public void EditTestContacts(IApiClient client, string fileName)
        {
            try
            {
                _logger.BeginMethod();

                File.ReadLines(fileName).
                    Select(l =>
                    {
                        _logger.LogDebug($"{nameof(EditTestContacts)} (l = {l})");
                        // Expects "Id,First,Last,Company,Email". Empty fields are kept, so a blank
                        // company stays blank and the email stays in place.
                        var f = l.Split(new[] { ',' }, StringSplitOptions.None);

                        return new Act.Outlook.WebAPI.Contracts.Contact
                        {
                            Id        = f[0],
                            FirstName = f[1],
                            LastName  = f[2],
                            Company   = f[3],
                            EmailAddress = f[4]
                        };
                    })
                    .Select(c =>
                    {
                        _logger.LogDebug($"{nameof(client.ContactsPatchAsync)} (c = {c})");
                        var httpResponse = client.ContactsPatchAsync(c.Id, c).Result;
                        // Patch success is OK; other statuses are logged as not edited.
                        if (httpResponse.StatusCode == HttpStatusCode.OK)
                        {
                            _logger.LogDebug($"Edited contact: {c}");
                            return httpResponse.Result;
                        }
                        else
                        {
                            _logger.LogDebug($"Could not edit contact: {c}");
                            return null;
                        }
                    })
                    .ToList();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex);
            }

            _logger.EndMethod();
        }

        /// <summary>
        /// Method to control all calls methods in bulk testing.
        /// </summary>
        /// <param name="apiClient">Api Client object</param>
        public void RunMethods(IApiClient apiClient)
        {
            // Paths are relative to the parent of the current working directory. Order matters:
            // load, then delete, then edit, then preferences.
            RunIfExists("..\\FakeNames.csv", apiClient, LoadTestContacts);
            RunIfExists("..\\DeleteTestContacts.csv", apiClient, DeleteTestContacts);
            RunIfExists("..\\EditTestContacts.csv", apiClient, EditTestContacts);
            RunIfExists("..\\Preferences.csv", apiClient, LoadTestPreferences);
        }

        /// <summary>
        /// Run a method only if a file exists
        /// </summary>
        /// <param name="path">Path of the file to check</param>
        /// <param name="client">API Client object</param>
        /// <param name="method">The method to call</param>
        void RunIfExists(string path, IApiClient client, Action<IApiClient, string> method)
        {
            // A missing file is skipped silently, so each step is optional.
            if (File.Exists(path))
            {
                method(client, path);
            }
        }
    }
}
