using System.Collections.Generic;
using Act.Outlook.WebAPI.Contracts;

namespace DalviDor
{
    /// <summary>
    /// Stores input from the CreateAction WPF form
    /// </summary>
    public class CreateAction
    {
        // Was the user's operation successful?
        public CreateStatus Status { get; set; }

        // Contacts selected in CreateAction form
        public List<Contact> Contacts { get; set; }

        // Subject Line of Appointment
        public string SubjectLine { get; set; }
    }
}
