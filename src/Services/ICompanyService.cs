/*
 * Holds the company list, which LoadCompanies fills and which AddinAPIHelper exposes as Companies.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;

namespace DalviDor.Services;

public interface ICompanyService
{
    List<Company> Companies { get; }
    Task<bool> LoadCompanies();
}
