/*
 * Looks up contacts by company, group or email address, and adds new ones. The synchronous
 * Selected variants are the ones AddinAPIHelper maps to (name, id) pairs.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Act.Outlook.WebAPI.Contracts;

namespace DalviDor.Services;

public interface IContactService
{
    /// <summary>
    /// The asynchronous variants take a cancellation token; the Selected variants below take none.
    /// </summary>
    Task<ICollection<Contact>> LoadCompanyContacts(string companyId, CancellationToken cancellationToken);
    IEnumerable<Contact> LoadSelectedCompanyContacts(string companyId);
    Task<ICollection<Contact>> LoadGroupContacts(string groupId, CancellationToken cancellationToken);
    IEnumerable<Contact> LoadSelectedGroupContacts(string groupId);
    Task<string> AddContact(Contact contact);
    Task<List<Contact>> GetContactFromEmail(string emailAddress, List<string> additionalEmailAddresses);
    Task<List<Contact>> GetContactsFromEmail(List<string> contactEmails, List<string> additionalEmailAddresses);
    Task<List<string>> EmailFields();
}
