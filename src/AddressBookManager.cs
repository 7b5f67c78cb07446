/*
 * Mirrors a list of database contact entries into an Outlook contacts folder that is found or
 * created under the default Contacts folder. ReconcileAddressBook caches the folder's current
 * contacts in AddressBook, sorts the database entries into adds, edits and deletes, and queues
 * each one as an (Action, entry) pair on a buffer block. The buffer feeds an action block that
 * applies each change to Outlook while holding one lock, so the folder and AddressBook change one
 * entry at a time. Static counters record how many items were loaded, added, edited and deleted.
 * Dispose drains the queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Threading;
using Exception = System.Exception;

namespace DalviDor
{
   public class AddressBookManager : IDisposable
   {
      private const string LOG_SOURCE = "AddressBookManager";
      private static readonly Logger _log = Globals.ThisAddIn._log;

      /// <summary>
      /// Set to true only after a ReconcileAddressBook run gets through every step; that method
      /// returns this value.
      /// </summary>
      private bool _isValid = false;

      /// <summary>
      /// No BoundedCapacity is set, so the buffer accepts every send at once and holds the backlog
      /// while the action block is full.
      /// </summary>
      private BufferBlock<Tuple<Action, AddressBookEntry>> addressBookBuffer = new BufferBlock<Tuple<Action, AddressBookEntry>>();

      /// <summary>
      /// Applies queued changes to Outlook; it is built in the constructor and fed from
      /// addressBookBuffer.
      /// </summary>
      ActionBlock<Tuple<Action, AddressBookEntry>> ManageOutlookAddressBook;

      /// <summary>
      /// Column lists for Items.SetColumns, keyed by UI culture name and matched ignoring case, so
      /// a culture of de-DE finds the de-de entry; SetItemColumns gives every other culture the
      /// English list.
      /// </summary>
      static Dictionary<string, string> _columns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
      {
         {"de-de", "Kundennr., Name, Firma, E-Mail" },
         {"fr-fr", "Code client, Nom complet, Société, Adr. de messagerie" }
      };

      /// <summary>
      /// These counters are static, so every instance shares them; the action block raises them
      /// with Interlocked because its tasks may run on several threads.
      /// </summary>
      public static Int32 startingItems = 0;
      public static Int32 reconcileLoaded = 0;
      public static Int32 reconcileDeleted = 0;
      public static Int32 reconcileAdded = 0;
      public static Int32 reconcileEdited = 0;
      public static Int32 endingItems = 0;

      /// <summary>
      /// Cache of the folder's contacts; it is refilled at the start of each reconcile, and the
      /// action block changes it only while holding the lock.
      /// </summary>
      public List<AddressBookEntry> AddressBook { get; } = new List<AddressBookEntry>();

      public AddressBookManager(TaskScheduler taskScheduler) 
      {
         // There is one lock per manager. Every case of the action below holds it, so although
         // several tasks may run at once, their Outlook calls and their changes to AddressBook do
         // not overlap.
         Object locker = new Object();         

         // Each message names the change and the entry. Exceptions are caught and logged inside
         // the action, so one failed change does not fault the block and later messages still run.
         // The options cap the block at 1000 held messages, give each task one message and run the
         // block on the scheduler passed in.
         ManageOutlookAddressBook = new ActionBlock<Tuple<Action, AddressBookEntry>>(entry =>
         {
            try
            {
               _log.WriteDebug(LOG_SOURCE, ">>ManageOutlookAddressBook");

               AddressBookEntry addrBookEntry = entry.Item2;
               var entryId = addrBookEntry.id;

               switch (entry.Item1)
               {
                  case Action.Add:
                     lock (locker)
                     {
                        AddContactItemFromAddressBookEntry(addrBookEntry);
                        Interlocked.Increment(ref reconcileAdded);
                     }

                     break;
                  case Action.Edit:
                     lock (locker)
                     {
                        // Scans the whole folder and takes the first contact whose CustomerID
                        // equals the entry id; if none matches, the edit is skipped and not
                        // counted.
                        var contactItem = (from ci in AddressBookFolder.Items.OfType<ContactItem>()
                                           where ci.CustomerID == entryId
                                           select ci).FirstOrDefault();

                        if (contactItem != null)
                        {
                           addrBookEntry.CopyToContactItem(contactItem);
                           contactItem.Save();                           
                           Interlocked.Increment(ref reconcileEdited);                           
                        }
                     }

                     break;
                  case Action.Delete:
                     lock (locker)
                     {
                        var contactItem = (from ci in AddressBookFolder.Items.OfType<ContactItem>()
                                           where ci.CustomerID == entryId
                                           select ci).FirstOrDefault();

                        if (contactItem != null)
                        {
                           // Delete entries come from AddressBook itself (Except yields elements
                           // of its first sequence), so Remove finds the cached object.
                           AddressBook.Remove(entry.Item2);

                           // A failed Outlook delete is swallowed; by this point the entry has
                           // already left the cache.
                           try 
                           {
                              contactItem.Delete();
                           }
                           catch (Exception)
                           {}
                        }

                        // The delete is counted whether or not a matching contact was found.
                        Interlocked.Increment(ref reconcileDeleted);
                     }
                     break;
                  default:
                     // Reached only for a value outside the three Action members; the catch below
                     // logs the exception.
                     throw new Exception($"Invalid ManageOutlookAddressBook operation {entry.Item1}");
               }
               Thread.Yield();
               // Count is the number of messages still waiting in the buffer.
               _log.WriteDebug(LOG_SOURCE, $"<<ManageOutlookAddressBook count {addressBookBuffer.Count}");
            }
            catch (COMException ce)
            {
               _log.WriteDebug(LOG_SOURCE, $"!!! ManageOutlookAddressBook: COM Exception {ce.Source} caused {ce.Message} ({ce.HResult})");
            }
            catch (Exception e)
            {
               _log.WriteDebug(LOG_SOURCE, $"!!! ManageOutlookAddressBook: {e.Message}");               
            }
         },
         new ExecutionDataflowBlockOptions
         {
            BoundedCapacity = 1000,
            MaxDegreeOfParallelism = Environment.ProcessorCount,
            MaxMessagesPerTask = 1,
            SingleProducerConstrained = true,
            TaskScheduler = taskScheduler
         });

         // Links the buffer to the block through an observable: each message the buffer holds is
         // handed to the action block's observer.
         addressBookBuffer.AsObservable().Subscribe(ManageOutlookAddressBook.AsObserver());
      }

      /// <summary>
      /// Set lazily by AddressBookFolder. It stays null if the folder could not be found or
      /// created, and the next access tries again.
      /// </summary>
      internal Folder addressBookFolder = null;

      /// <summary>
      /// reconcile the AddresBook
      /// - job 1 is populate the list
      /// use comparers: keys only and full comparison
      /// </summary>
      public async Task<Boolean> ReconcileAddressBook(IEnumerable<AddressBookEntry> databaseContacts)
      {
         // The list is materialized once because it is enumerated several times and DoRemove
         // shrinks it.
         List<AddressBookEntry> dbcs = databaseContacts.ToList();

         Microsoft.Office.Interop.Outlook.Items items = null;

         // Reset on every run, so a run that fails after a successful one reports failure.
         _isValid = false;

         try
         {

            items = AddressBookFolder.Items;

            // Limits the properties Outlook preloads for these items; ResetColumns in the finally
            // block undoes this.
            SetItemColumns(items);

            // Items.Count counts every item in the folder, not only contacts.
            startingItems = items.Count;

            // Fills AddressBook afresh from the current folder contents before the comparison, so
            // items removed or changed in Outlook since a previous run are seen as they are now.
            CacheOutlookAddressBook(items.OfType<ContactItem>());

            AddressBookEntryCompareById comparer = new AddressBookEntryCompareById();

            // Intersect with a comparer yields elements of its first sequence, so this holds the
            // Outlook-side entries whose ids, under AddressBookEntryCompareById, also occur in the
            // database list.
            var intersectEntries = AddressBook.Intersect(dbcs, comparer).ToList();

            // Database entries that have no Outlook contact yet; these become adds.
            var itemsNotInCache = dbcs.Except(intersectEntries, comparer).ToList();

            // Taking the adds out of dbcs leaves only entries whose ids Outlook already has, so
            // the value comparison below cannot also queue them as edits. Example: database ids A,
            // B, C and Outlook ids B, C, D give an intersection of B, C. A is added and removed
            // from dbcs, the edits are whichever of B and C differ from their Outlook copies, and
            // D is deleted.
            DoRemove(dbcs, itemsNotInCache);

            // Under AddressBookEntryCompareByValues, a database entry equal to its Outlook copy is
            // dropped; the rest become edits.
            var itemsNotInSync = dbcs.Except(intersectEntries, new AddressBookEntryCompareByValues()).ToList();
            // Outlook entries whose ids are not in the database list; these are deleted.
            var itemsToDelete = AddressBook.Except(intersectEntries, comparer).ToList();

            Stopwatch stp = new Stopwatch();
            stp.Start();

            Task add = PushChanges(itemsNotInCache, Action.Add);            
            Task edit = PushChanges(itemsNotInSync, Action.Edit);            
            Task delete = PushChanges(itemsToDelete, Action.Delete);

            // Blocks this thread until the three pushes finish. They finish once the buffer has
            // accepted every message, and the action block applies the changes afterwards.
            Task.WaitAll(add, edit, delete);

            stp.Stop();

            endingItems = items.Count;

            _isValid = true;
         }
         catch (COMException e)
         {
            _log.WriteDebug(LOG_SOURCE, $"!!! ReconcileAddressBook: COMException {e.Message}");
         }
         catch (Exception e)
         {
            _log.WriteDebug(LOG_SOURCE, $"!!! ReconcileAddressBook: {e.Message}");
         }
         finally
         {
            if (items != null)
            {
               items.ResetColumns();
            }
         }

         _log.WriteDebug(LOG_SOURCE, "<<ReconcileAddressBook()");
         return _isValid;
      }

      private void SetItemColumns(Items items)
      {
         // The UI culture name, for example fr-FR, selects the localized property names.
         string culture = Thread.CurrentThread.CurrentUICulture.Name;
         string result = string.Empty;

         if (!_columns.TryGetValue(culture, out result))
         {
            result = "CustomerID, FullName, CompanyName, Email1Address";
         }

         items.SetColumns(result);
      }

      /// <summary>
      /// List.Remove drops the first element equal to each item. The items came from bookEntries
      /// through Except, so each one is found. A second database entry with the same id is not in
      /// items and stays in the list.
      /// </summary>
      private void DoRemove(List<AddressBookEntry> bookEntries, List<AddressBookEntry> items)
      {
         foreach (var item in items)
         {
            bookEntries.Remove(item);
         }
      }

      /// <summary>
      /// The three changes a queued message can ask for.
      /// </summary>
      enum Action
      {
         Add,
         Edit,
         Delete
      }

      /// <summary>
      /// Sends each entry of the list, paired with the action, to the buffer one by one; an empty
      /// list returns at once. Each await ends when the buffer accepts the message, not when
      /// Outlook has been changed.
      /// </summary>
      private async Task PushChanges(List<AddressBookEntry> list, Action action)
      {
         if (list.Count == 0)
         {
            return;
         }

         var entries = list.Select(a => Tuple.Create(action, a)).ToList();

         foreach (var entry in entries)
         {
            await addressBookBuffer.SendAsync(entry);
         }
      }

      /// <summary>
      /// Clears the cache and refills it from a snapshot of the folder's contacts, one entry per
      /// ContactItem. An exception stops the loop and is logged; entries read before it stay in the
      /// cache, and the reconcile goes on with them.
      /// </summary>
      private void CacheOutlookAddressBook(IEnumerable<ContactItem> contactItems)
      {
         AddressBook.Clear();

         try
         {
            foreach (var item in contactItems.ToList())
            {
               AddressBook.Add(AddressBookEntry.FromContactItem(item));

               Interlocked.Increment(ref reconcileLoaded);
            }
         }
         catch (COMException e)
         {
            _log.WriteDebug(LOG_SOURCE, $"!!! CacheOutlookAddressBook: COMException {e.Message}");
         }
         catch (Exception e)
         {
            _log.WriteDebug(LOG_SOURCE, $"!!! CacheOutlookAddressBook: {e.Message}");
         }
      }

      private const string ActAddressBook = "Act! Address Book";

      /// <summary>
      /// Resolved on first use and cached in addressBookFolder. It takes the first subfolder of the
      /// default Contacts folder whose name starts with ActAddressBook. If none is found, or the
      /// one found has a different AddressBookName, it adds a contacts folder with that name and
      /// shows it as an Outlook address book. Errors are logged, not thrown, so callers may receive
      /// null.
      /// </summary>
      public Folder AddressBookFolder
      {
         get
         {
            if (addressBookFolder == null)
            {
               Folder parent = null;

               try
               {
                  parent = Globals.ThisAddIn.outlookApplicationWrapper.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts) as Folder;

                  Folders folders = null;

                  try
                  {
                     folders = parent?.Folders;

                     addressBookFolder = folders?.Cast<Folder>().FirstOrDefault(f => f.Name.StartsWith(ActAddressBook));

                     if (addressBookFolder?.AddressBookName == ActAddressBook)
                     {
                        _log.WriteDebug(LOG_SOURCE, $"Got AddressBook {addressBookFolder?.AddressBookName}");
                     }
                     else
                     {
                        _log.WriteDebug(LOG_SOURCE, $"!!! AddressBookFolder: NOT FOUND - ADDING");
                        addressBookFolder = folders?.Add(ActAddressBook, OlDefaultFolders.olFolderContacts) as Folder;

                        if (addressBookFolder != null)
                        {
                           _log.WriteDebug(LOG_SOURCE, $"AddressBookFolder: ADDED");
                           addressBookFolder.ShowAsOutlookAB = true;
                           addressBookFolder.AddressBookName = ActAddressBook;
                        }
                     }
                  }
                  catch (COMException ce)
                  {
                     _log.WriteDebug(LOG_SOURCE, $"AddressBookFolder failed adding {ActAddressBook}: COMException {ce.Message}");
                  }
                  catch (Exception e)
                  {
                     _log.WriteDebug(LOG_SOURCE, $"AddressBookFolder failed adding {ActAddressBook}: Exception {e.Message}");
                  }
                  finally
                  {
                     // This only clears the local reference; no COM object is released here.
                     folders = null;
                  }
               }
               catch (COMException ce)
               {
                  _log.WriteDebug(LOG_SOURCE, "!!! AddressBookFolder failed finding Contacts folder: COMException " + ce.Message);
               }
               catch (Exception e)
               {
                  _log.WriteDebug(LOG_SOURCE, "!!! AddressBookFolder failed finding Contacts folder: Exception " + e.Message);
               }
               finally
               {
                  parent = null;
               }
            }

            return addressBookFolder;
         }
      }

      /// <summary>
      /// Looked up again on each access; the folder is not cached.
      /// </summary>
      private Folder DeletedItemsFolder
      {
         get
         {
            return Globals.ThisAddIn.outlookApplicationWrapper.Session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems) as Folder;
         }
      }

      /// <summary>
      /// Creates a contact in the folder, copies the entry into it, saves it with Close(olSave) and
      /// then caches the entry. If the folder is null, nothing is created. The contact is released
      /// in the finally block even when the copy throws, and the exception still propagates to the
      /// caller.
      /// </summary>
      public void AddContactItemFromAddressBookEntry(AddressBookEntry abe)
      {
         ContactItem contactItem = default(ContactItem);

         try
         {
            contactItem = (ContactItem)AddressBookFolder?.Items.Add(OlItemType.olContactItem);

            if (contactItem != null)
            {
               abe.CopyToContactItem(contactItem);
               contactItem.Close(OlInspectorClose.olSave);

               AddressBook.Add(abe);
            }
         }
         finally
         {
            OutlookApplication._ReleaseComObject(contactItem);
         }
      }

      #region IDisposable Support
      private bool disposedValue = false; // To detect redundant calls

      /// <summary>
      /// Completes the buffer and waits for the queue to drain, so queued changes are applied
      /// before disposal ends. Exceptions from the waits are swallowed, and disposedValue makes
      /// later calls do nothing.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (!disposedValue)
         {
            if (disposing)
            {
               try
               {
                  addressBookBuffer.Complete();
                  addressBookBuffer.Completion.Wait();
                  // The action block completes once the buffer has handed it everything; waiting
                  // for it too lets the last changes reach Outlook.
                  ManageOutlookAddressBook.Completion.Wait();
               }
               catch (Exception) { }
            }

            disposedValue = true;
         }
      }

      /// <summary>
      /// An explicit implementation, reachable only through an IDisposable reference such as a
      /// using statement.
      /// </summary>
      void IDisposable.Dispose()
      {
         Dispose(true);
      }
      #endregion

      /// <summary>
      /// Deletes every contact in the folder; items that are not contacts are skipped.
      /// </summary>
      public void ClearAddressBook()
      {
         Items items = AddressBookFolder.Items;

         // Outlook Items are indexed from 1 and deleting shifts later items down, so the loop runs
         // backwards. With 3 items it deletes 3, 2, then 1, and each index still points at an
         // item.
         for (int ctr = items.Count; ctr >= 1; ctr--)
         {
            (items[ctr] as ContactItem)?.Delete();
         }

         // The cache follows the folder, which is now empty.
         AddressBook.Clear();
      }

   }
}
