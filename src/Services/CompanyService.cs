/*
 * Fetches all companies through the web API client and holds them in a public list for other code
 * to read. LoadCompanies replaces the list on success, and logs any failure instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DalviDor.Services
{
    public class CompanyService : ICompanyService
    {
        private Act.Outlook.WebAPI.ILogSupport _logSupport;
        private Act.Outlook.WebAPI.Repository.IApiClient _client;

        public List<Act.Outlook.WebAPI.Contracts.Company> Companies { get; set; } = new List<Act.Outlook.WebAPI.Contracts.Company>(); 

        public CompanyService(Act.Outlook.WebAPI.Repository.IApiClient client, Act.Outlook.WebAPI.ILogSupport logSupport)
        {
            _logSupport = logSupport;
            _client = client;
        }

        /// <summary>
        /// Returns true only when the request and the list copy both succeed. On an exception the
        /// previous Companies list stays as it was and false is returned.
        /// </summary>
        public async Task<bool> LoadCompanies()
        {
            bool success = false;
            _logSupport.BeginMethod("LoadCompanies");
            try
            {
                var result = await _client.CompaniesGetAsync();
                Companies = result.Result.ToList();
                success = true;
            }
            catch (Exception ex)
            {
                _logSupport.LogError(ex, "LoadCompanies");
            }
            _logSupport.EndMethod("LoadCompanies");
            return success;
        }


    }
}
