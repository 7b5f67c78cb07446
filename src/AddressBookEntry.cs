using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace DalviDor
{
    /// <summary>
    /// One contact of the Outlook address-book folder. The id is the CRM contact's id, kept in the
    /// Outlook item's CustomerID.
    /// </summary>
    public class AddressBookEntry
    {
        public DateTimeOffset? created;
        public string id;
        public bool? isUser;
        public string fullName;
        public string company;
        public string emailAddress;

        public AddressBookEntry(DateTimeOffset? created, string id, bool? isUser, string fullName, string company, string emailAddress)
        {
            this.created = created;
            this.id = id;
            this.isUser = isUser;
            this.fullName = fullName;
            this.company = company;
            this.emailAddress = emailAddress;
        }

        public void CopyToContactItem(ContactItem contactItem)
        {
            contactItem.CustomerID = id;
            contactItem.FullName = fullName;
            contactItem.CompanyName = company;
            contactItem.Email1Address = emailAddress;
        }

        /// <summary>
        /// Outlook keeps no created date or user flag, so those stay null.
        /// </summary>
        public static AddressBookEntry FromContactItem(ContactItem contactItem)
        {
            return new AddressBookEntry(null, contactItem.CustomerID, null, contactItem.FullName, contactItem.CompanyName, contactItem.Email1Address);
        }
    }

    public class AddressBookEntryCompareById : IEqualityComparer<AddressBookEntry>
    {
        public bool Equals(AddressBookEntry x, AddressBookEntry y) => x?.id == y?.id;

        public int GetHashCode(AddressBookEntry entry) => entry.id?.GetHashCode() ?? 0;
    }

    /// <summary>
    /// Compares what Outlook keeps of an entry: id, name, company and email address.
    /// </summary>
    public class AddressBookEntryCompareByValues : IEqualityComparer<AddressBookEntry>
    {
        public bool Equals(AddressBookEntry x, AddressBookEntry y) =>
            x?.id == y?.id && x?.fullName == y?.fullName && x?.company == y?.company && x?.emailAddress == y?.emailAddress;

        public int GetHashCode(AddressBookEntry entry) => entry.id?.GetHashCode() ?? 0;
    }
}
