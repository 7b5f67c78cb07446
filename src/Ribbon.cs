/*
 * Holds plain data classes for activities, attachments, recurrence rules, contacts, addresses and
 * linked-record id/name pairs, plus the Ribbon class that Office uses to load this add-in's custom
 * ribbon. The data classes have only public auto-properties, with no behaviour, defaults or
 * validation. Office first calls GetCustomUI, which returns the text of the embedded resource
 * "DalviDor.Ribbon.xml" through GetResourceText. Later Ribbon_Load stores the IRibbonUI that
 * Office passes in, and RibbonUI returns it; before that call RibbonUI is null.
 */
namespace DalviDor
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Office = Microsoft.Office.Core;


    /// <summary>
    /// Every member is a settable property with no checks, so an unset reference is null, an unset
    /// DateTime is DateTime.MinValue and an unset number or flag is 0 or false.
    /// </summary>
    public class RibbonActivity
    {
        public string id { get; set; }

        public bool isCleared { get; set; }

        public bool isAlarmCleared { get; set; }

        public bool isAlarmed { get; set; } // read-write

        public int leadMinutes { get; set; }


        /// <summary>
        /// Kept as a string, not a DateTime, so any parsing into a time falls to the code that
        /// reads it.
        /// </summary>
        public string alarmDue { get; set; }


        public string seriesID { get; set; }

        /// <summary>
        /// Nothing here requires endTime to come after startTime; the two values are set
        /// independently.
        /// </summary>
        public DateTime startTime { get; set; }
        public DateTime endTime { get; set; }

        public string externalId { get; set; }

        public string location { get; set; }

        public bool isTimeless { get; set; }

        public bool isPrivate { get; set; }

        public string activityPriorityName { get; set; }

        public int activityTypeId { get; set; }

        public string activityTypeName { get; set; }



        /// <summary>
        /// Null unless a caller assigns an attachment.
        /// </summary>
        public RibbonAttachment attachment { get; set; }

        /// <summary>
        /// Field: Notes
        /// </summary>
        public string details { get; set; }


        /// <summary>
        /// Field: Regarding
        /// </summary>
        public string subject { get; set; }

        /// <summary>
        /// Null unless set; a one-off activity can leave it empty.
        /// </summary>
        public RibbonRecurSpec recurSpec { get; set; }

        public DateTime created { get; set; }
        public DateTime edited { get; set; }

        // scheduled UserSmall
        public string scheduledById { get; set; }
        public string scheduledBy { get; set; }

        // scheduled for UserSmall
        public string scheduledForId { get; set; }
        public string scheduledFor { get; set; }


        // linked records, similar to LinkedEntitySmall

        public List<RibbonCompanyID> companies { get; set; }
        /// <summary>
        /// These lists, like companies, are never created here, so they stay null until assigned
        /// and must be checked before iterating.
        /// </summary>
        public List<RibbonContactID> contacts { get; set; }
        public List<RibbonGroupID> groups { get; set; }
        public List<RibbonOpportunityID> opportunities { get; set; }


    }

    /// <summary>
    /// fileSize is an int, so it cannot hold a value above 2,147,483,647; fileSizeDisplay is a
    /// separate string and is not derived from fileSize here, so the two can disagree.
    /// </summary>
    public class RibbonAttachment
    {
        public string displayName { get; set; }

        public string fileExtension { get; set; }
        public string fileName { get; set; }

        public int fileSize { get; set; }

        public string fileSizeDisplay { get; set; }

        public string fileType { get; set; }


        public DateTime lastModified { get; set; }

        public bool personal { get; set; }

    }

    /// <summary>
    /// Gives one day in several parallel forms (number, weekday names, typed text, type and
    /// ordinal), and no code here keeps them consistent.
    /// </summary>
    public class RibbonDay
    {
        public int dayAsInt { get; set; }

        public List<string> daysOfWeek { get; set; }
        public string typedDay { get; set; }

        public string dayType { get; set; }

        public string ordinal { get; set; }

    }

    /// <summary>
    /// isEndless and seriesEnd are set independently, so a spec can be endless and still carry a
    /// seriesEnd date; nothing here decides which one wins.
    /// </summary>
    public class RibbonRecurSpec
    {
        public DateTime seriesStart { get; set; }

        public RibbonDay day { get; set; }
        public DateTime seriesEnd { get; set; }

        public bool isEndless { get; set; }


        /// <summary>
        /// An int whose default is 0 when unset.
        /// </summary>
        public int month { get; set; }

        public int frequency { get; set; } // How many of "recurType" intervals in between the activities of different dates

        public string recurType { get; set; }

    }

    /// <summary>
    /// A bare id/name pair; the contact, group and opportunity classes below have the same shape
    /// but are separate types.
    /// </summary>
    public class RibbonCompanyID
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Contact name info
    /// </summary>
    public class RibbonContactID
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    /// <summary>
    /// Group (lead list) name info
    /// </summary>
    public class RibbonGroupID
    {
        public string id { get; set; }
        public string name { get; set; }
    }

    public class RibbonOpportunityID
    {
        public string id { get; set; }
        public string name { get; set; }

    }

    /// <summary>
    /// fullName is stored on its own and is not built from namePrefix, firstName, middleName,
    /// lastName or nameSuffix, so it can differ from them.
    /// </summary>
    public class RibbonContact
    {
        public string id { get; set; }

        public string idStatus { get; set; }

        /// <summary>
        /// True if is this contact an act user account
        /// </summary>
        public bool isUser { get; set; }


        public string company { get; set; }
        public string department { get; set; }
        /// <summary>
        /// Provide reference
        /// </summary>
        public string companyID { get; set; }

        public string contactType { get; set; }

        public string firstName { get; set; }

        public string lastName { get; set; }

        public string lastResults { get; set; }

        /// <summary>
        /// Stored as int, so only whole-number coordinates fit and any fractional part is lost.
        /// </summary>
        public int latitude { get; set; }
        public int longitude { get; set; }

        public string messengerID { get; set; }

        public string middleName { get; set; }

        /// <summary>
        /// Eg., "PhD", "MD"
        /// </summary>
        public string nameSuffix { get; set; }

        /// <summary>
        /// Eg., "Mr", "Ms", "Dr"
        /// </summary>
        public string namePrefix { get; set; }

        public string fullName { get; set; }

        public string referredBy { get; set; }

        public string salutation { get; set; }

        public string jobTitle { get; set; }


        public string emailAddress { get; set; }
        public string altEmailAddress { get; set; }
        public string personalEmailAddress { get; set; }


        public string businessPhone { get; set; }
        public string businessExtension { get; set; }

        /// <summary>
        /// "Cellular" in UI
        /// </summary>
        public string mobilePhone { get; set; }
        /// <summary>
        /// "Cell Extension" in UI
        /// </summary>
        public string mobileExtension { get; set; }

        public string homePhone { get; set; }
        public string homeExtension { get; set; }

        public string website { get; set; }

        /// <summary>
        /// A string, not a DateTime, so no date format is enforced.
        /// </summary>
        public string birthday { get; set; }

        public RibbonBusinessAddress businessAddress { get; set; }

        public RibbonHomeAddress homeAddress { get; set; }

        public string pagerPhone { get; set; }
        public string pagerExtension { get; set; }

        public string faxPhone { get; set; }
        public string faxExtension { get; set; }

        // Generic "Other" Phone number
        public string alternatePhone { get; set; }
        public string alternateExtension { get; set; }

        /// <summary>
        /// RibbonCustomFields declares no members, so this object carries no field values.
        /// </summary>
        public RibbonCustomFields customFields { get; set; }

        public DateTime created { get; set; }

        public DateTime edited { get; set; }

        public string editedBy { get; set; }


        /// <summary>
        /// UserSmall object
        /// See https://www.act.com/docs/web-api/3.0/model/UserSmall
        /// </summary>
        public string recordOwner { get; set; }

        /// <summary>
        /// UserSmall object
        /// See https://www.act.com/docs/web-api/3.0/model/UserSmall
        /// </summary>
        public string recordManager { get; set; }

    }

    /// <summary>
    /// Has the same members as RibbonHomeAddress, but the two are distinct types and one cannot be
    /// assigned to the other.
    /// </summary>
    public class RibbonBusinessAddress
    {
        public string line1 { get; set; }
        /// <summary>
        /// Line2 = Apt. 1
        /// </summary>
        public string line2 { get; set; }
        /// <summary>
        /// aka. "Suite" or "Room"
        /// </summary>
        public string line3 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }
        public int latitude { get; set; }
        public int longitude { get; set; }

    }

    public class RibbonHomeAddress
    {
        public string line1 { get; set; }
        public string line2 { get; set; }
        /// <summary>
        /// aka. "Suite" or "Room"
        /// </summary>
        public string line3 { get; set; }


        public string city { get; set; }
        public string state { get; set; }
        public string postalCode { get; set; }
        public string country { get; set; }

        public int latitude { get; set; }
        public int longitude { get; set; }
    }

    /// <summary>
    /// Declares no properties.
    /// </summary>
    public class RibbonCustomFields
    {
    }


        /// <summary>
        /// Marked COM-visible because Office reaches the ribbon object through COM and calls
        /// IRibbonExtensibility on it.
        /// </summary>
        [ComVisible(true)]
    public class Ribbon : Office.IRibbonExtensibility
    {
        /// <summary>
        /// Stays null until Office calls Ribbon_Load.
        /// </summary>
        private Office.IRibbonUI ribbon;

        /// <summary>
        /// Exposes the stored ribbon reference; it returns null if it is read before the ribbon has
        /// loaded.
        /// </summary>
        public Office.IRibbonUI RibbonUI => ribbon;


        public Ribbon()
        {
        }

        #region IRibbonExtensibility Members

        /// <summary>
        /// ribbonID is ignored, so every ribbon request gets the same XML, or null if the resource
        /// is missing.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            return GetResourceText("DalviDor.Ribbon.xml");
        }

        #endregion

        #region Ribbon Callbacks

        /// <summary>
        /// Keeps the IRibbonUI that Office supplies so that later code can reach it through
        /// RibbonUI.
        /// </summary>
        public void Ribbon_Load(Office.IRibbonUI ribbonUI)
        {
            this.ribbon = ribbonUI;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Scans this assembly's manifest resource names and compares each to resourceName with an
        /// ordinal, case-insensitive compare, so "dalvidor.ribbon.xml" would still match
        /// "DalviDor.Ribbon.xml". The first match is read to the end as text.
        /// </summary>
        private static string GetResourceText(string resourceName)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string[] resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], System.StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The using block disposes the reader, and with it the resource stream, after
                    // the text is returned.
                    using (System.IO.StreamReader resourceReader = new System.IO.StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            // Reached only when no resource name matched.
            return null;
        }

        #endregion
    }
}
