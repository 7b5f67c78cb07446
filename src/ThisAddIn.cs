/*
 * The add-in's entry point. The constructor hooks Startup and Shutdown. Startup sets the logger
 * and the Web API configuration, builds the helpers, wraps every Outlook main window and item
 * window, and then starts the load-and-sync task exposed as Started without waiting for it.
 * Shutdown disposes the address-book manager and cancels AddinAPIHelper's shared token. Globals
 * gives the rest of the add-in static access to this instance and its ribbon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Act.Outlook.WebAPI;
using DalviDor.Services;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace DalviDor
{
    /// <summary>
    /// The add-in. Outlook's add-in runtime creates it and raises Startup and Shutdown.
    /// </summary>
    public partial class ThisAddIn : Microsoft.Office.Tools.Outlook.OutlookAddInBase
    {
        /// <summary>
        /// Set at the very start of Startup, before anything else runs.
        /// </summary>
        internal Logger _log;
        internal AddinAPIHelper addinAPIHelper;
        internal AddressBookManager addressBookManager;
        internal OutlookApplication outlookApplicationWrapper;
        internal Ribbon ribbon;
        /// <summary>
        /// One wrapper for each open Outlook window; each wrapper removes itself from this list
        /// when its window raises Close.
        /// </summary>
        internal readonly List<OutlookExplorer> explorers = new List<OutlookExplorer>();
        internal readonly List<OutlookInspector> inspectors = new List<OutlookInspector>();

        /// <summary>
        /// The load from the Web API and the address-book sync that follows it.
        /// </summary>
        public Task Started { get; private set; }

        public ThisAddIn()
        {
            // Globals holds the latest instance; constructing another one replaces it.
            Globals.ThisAddIn = this;
            Startup += ThisAddIn_Startup;
            Shutdown += ThisAddIn_Shutdown;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // The classes that keep a static logger read it from here, so it is set first.
            _log = ((LogSupport)ServiceContainer.Current.Get<ILogSupport>()).LogWriter;

            // The sign-on values are copied into the Web API configuration, and the services are
            // started with it before Load at the end of Startup calls them.
            var bundle = Crypto.GetAuthBundle();
            AddinAPIHelper.apiConfiguration = new ActWebApiConfiguration
            {
                WebAPIUrl = bundle.WebAPIUrl,
                User = bundle.User,
                Password = bundle.Password,
                Host = bundle.Host,
                Database = bundle.Database
            };
            ServiceContainer.Startup(AddinAPIHelper.apiConfiguration);

            outlookApplicationWrapper = new OutlookApplication(Application);
            // FromCurrentSynchronizationContext throws if the thread has no synchronization
            // context. Work the manager schedules on it is posted to Startup's thread.
            addressBookManager = new AddressBookManager(TaskScheduler.FromCurrentSynchronizationContext());
            addinAPIHelper = new AddinAPIHelper();

            // Windows already open before Startup get wrappers here; the subscriptions below catch
            // the ones opened later.
            foreach (Outlook.Explorer explorer in Application.Explorers)
                Explorers_NewExplorer(explorer);
            Application.Explorers.NewExplorer += Explorers_NewExplorer;
            Application.Inspectors.NewInspector += Inspectors_NewInspector;

            // Not awaited, so Startup returns at once. Callers wait on Started, and any exception
            // thrown by the load or the sync surfaces there.
            Started = LoadAndSyncAddressBook();
        }

        private async Task LoadAndSyncAddressBook()
        {
            // The sync runs only if every load succeeded. Contacts with a null or empty email
            // address are left out. For example, 3 loaded contacts, one without an address, give 2
            // entries.
            if (await addinAPIHelper.Load())
            {
                await addressBookManager.ReconcileAddressBook(addinAPIHelper.Contacts
                    .Where(c => !string.IsNullOrEmpty(c.EmailAddress))
                    .Select(c => new AddressBookEntry(c.Created, c.Id, c.IsUser, c.FullName, c.Company, c.EmailAddress)));
            }
        }

        private void Explorers_NewExplorer(Outlook.Explorer explorer)
        {
            var window = new OutlookExplorer(explorer);
            window.Close += (s, e) => explorers.Remove(window);
            explorers.Add(window);
        }

        private void Inspectors_NewInspector(Outlook.Inspector inspector)
        {
            var window = new OutlookInspector(inspector);
            window.Close += (s, e) => inspectors.Remove(window);
            inspectors.Add(window);
        }

        protected override Office.IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // The ribbon is kept so that Globals.Ribbons.ActRibbon can reach it.
            return ribbon = new Ribbon();
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            ((IDisposable)addressBookManager)?.Dispose();
            AddinAPIHelper.Cancel();
        }
    }

    internal static class Globals
    {
        internal static ThisAddIn ThisAddIn { get; set; }

        internal static ThisRibbonCollection Ribbons { get; } = new ThisRibbonCollection();
    }

    internal sealed class ThisRibbonCollection
    {
        /// <summary>
        /// Null until a ThisAddIn exists and CreateRibbonExtensibilityObject has run.
        /// </summary>
        internal Ribbon ActRibbon => Globals.ThisAddIn?.ribbon;
    }
}
