// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): a small in-memory
// mailbox with only the members this add-in calls. Outlook itself is a host program and is not
// rebuilt here; see the README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderContacts = 10 }
    public enum OlItemType { olContactItem = 2 }
    public enum OlInspectorClose { olSave = 0, olDiscard = 1 }
    public enum OlMailRecipientType { olTo = 1, olCC = 2, olBCC = 3 }

    public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer explorer);
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector inspector);

    public class Application
    {
        public NameSpace Session { get; } = new NameSpace();
        public Explorers Explorers { get; } = new Explorers();
        public Inspectors Inspectors { get; } = new Inspectors();
    }

    public class NameSpace
    {
        private readonly Dictionary<OlDefaultFolders, Folder> _defaults = new Dictionary<OlDefaultFolders, Folder>();

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            lock (_defaults)
            {
                // Each default folder is created empty on first request and named from the enum
                // text minus its prefix. Outlook instead returns the store's existing folder and
                // its items.
                if (!_defaults.TryGetValue(folder, out var f))
                    _defaults[folder] = f = new Folder(folder.ToString().Substring("olFolder".Length), null);
                return f;
            }
        }
    }

    public class MAPIFolder
    {
        public string Name { get; set; }
    }

    public class Folder : MAPIFolder
    {
        private readonly Folders _parent;

        internal Folder(string name, Folders parent)
        {
            Name = name;
            _parent = parent;
            Items = new Items(this);
            Folders = new Folders(this);
        }

        public Items Items { get; }
        public Folders Folders { get; }
        /// <summary>
        /// Both are plain properties in this stub. In Outlook, ShowAsOutlookAB decides whether the
        /// folder appears in the Outlook Address Book, and AddressBookName is the name it has
        /// there.
        /// </summary>
        public string AddressBookName { get; set; }
        public bool ShowAsOutlookAB { get; set; }

        public void Delete() => _parent?.Remove(this);
    }

    public class Folders : IEnumerable
    {
        private readonly List<Folder> _list = new List<Folder>();
        private readonly Folder _owner;

        internal Folders(Folder owner) => _owner = owner;

        public int Count { get { lock (_list) return _list.Count; } }

        /// <summary>
        /// The type argument is ignored here; Outlook uses it to set the new folder's default item
        /// type.
        /// </summary>
        public MAPIFolder Add(string name, object type)
        {
            var folder = new Folder(name, this);
            lock (_list) _list.Add(folder);
            return folder;
        }

        internal void Remove(Folder folder) { lock (_list) _list.Remove(folder); }

        public IEnumerator GetEnumerator() { lock (_list) return _list.ToList().GetEnumerator(); }
    }

    /// <summary>Items are 1-based, as in Outlook. A new item joins the folder when it is saved.</summary>
    public class Items : IEnumerable
    {
        private readonly List<object> _list = new List<object>();

        internal Items(Folder folder) => Folder = folder;

        internal Folder Folder { get; }
        public string Columns { get; private set; }

        public int Count { get { lock (_list) return _list.Count; } }

        public object this[int index] { get { lock (_list) return _list[index - 1]; } }

        public object Add(object type)
        {
            // This stub only creates contact items and throws for any other type. Outlook's
            // Items.Add also creates mail, appointment and other item types.
            if (!(type is OlItemType t) || t != OlItemType.olContactItem)
                throw new ArgumentException($"Cannot add an item of type {type} here");
            return new ContactItem(this);
        }

        /// <summary>
        /// This only stores the string. In Outlook, SetColumns caches just the named properties for
        /// the items read afterwards.
        /// </summary>
        public void SetColumns(string columns) => Columns = columns;
        public void ResetColumns() => Columns = null;

        internal void Save(object item) { lock (_list) if (!_list.Contains(item)) _list.Add(item); }
        internal void Remove(object item) { lock (_list) _list.Remove(item); }

        public IEnumerator GetEnumerator() { lock (_list) return _list.ToList().GetEnumerator(); }
    }

    public class ContactItem
    {
        private readonly Items _items;

        internal ContactItem(Items items) => _items = items;

        public string CustomerID { get; set; }
        public string FullName { get; set; }
        public string CompanyName { get; set; }
        public string Email1Address { get; set; }

        public void Save() => _items.Save(this);
        public void Delete() => _items.Remove(this);

        public void Close(OlInspectorClose saveMode)
        {
            if (saveMode == OlInspectorClose.olSave)
                Save();
        }
    }

    public class Selection
    {
        internal readonly List<object> Items = new List<object>();
        public int Count => Items.Count;
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_CloseEventHandler Close;
    }

    /// <summary>An Outlook main window showing one folder.</summary>
    public class Explorer : ExplorerEvents_10_Event
    {
        private readonly Explorers _owner;
        private MAPIFolder _currentFolder;

        internal Explorer(Explorers owner, MAPIFolder folder)
        {
            _owner = owner;
            _currentFolder = folder;
        }

        public event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
        public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        private event ExplorerEvents_10_CloseEventHandler CloseEvent;

        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close
        {
            add => CloseEvent += value;
            remove => CloseEvent -= value;
        }

        public MAPIFolder CurrentFolder
        {
            get => _currentFolder;
            set
            {
                _currentFolder = value;
                Selection.Items.Clear();
                FolderSwitch?.Invoke();
            }
        }

        public Selection Selection { get; } = new Selection();

        public void AddToSelection(object item)
        {
            Selection.Items.Add(item);
            SelectionChange?.Invoke();
        }

        public void Close()
        {
            _owner.Remove(this);
            CloseEvent?.Invoke();
        }
    }

    public class Explorers : IEnumerable
    {
        private readonly List<Explorer> _list = new List<Explorer>();

        public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

        public int Count => _list.Count;

        public Explorer Add(object folder, object displayMode = null)
        {
            var explorer = new Explorer(this, folder as MAPIFolder);
            _list.Add(explorer);
            NewExplorer?.Invoke(explorer);
            return explorer;
        }

        internal void Remove(Explorer explorer) => _list.Remove(explorer);

        public IEnumerator GetEnumerator() => _list.ToList().GetEnumerator();
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_CloseEventHandler Close;
    }

    /// <summary>An Outlook window showing one item.</summary>
    public class Inspector : InspectorEvents_10_Event
    {
        private readonly Inspectors _owner;

        internal Inspector(Inspectors owner, object item)
        {
            _owner = owner;
            CurrentItem = item;
        }

        public object CurrentItem { get; }

        private event InspectorEvents_10_CloseEventHandler CloseEvent;

        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close
        {
            add => CloseEvent += value;
            remove => CloseEvent -= value;
        }

        public void Close(OlInspectorClose saveMode)
        {
            (CurrentItem as ContactItem)?.Close(saveMode);
            _owner.Remove(this);
            CloseEvent?.Invoke();
        }
    }

    public class Inspectors : IEnumerable
    {
        private readonly List<Inspector> _list = new List<Inspector>();

        public event InspectorsEvents_NewInspectorEventHandler NewInspector;

        public int Count => _list.Count;

        public Inspector Add(object item)
        {
            var inspector = new Inspector(this, item);
            _list.Add(inspector);
            NewInspector?.Invoke(inspector);
            return inspector;
        }

        internal void Remove(Inspector inspector) => _list.Remove(inspector);

        public IEnumerator GetEnumerator() => _list.ToList().GetEnumerator();
    }

    // Item types that only the WPF dialogs and the activity dialog path use; they cannot run here,
    // so these declare the members those files call and nothing implements them.
    public interface Recipient
    {
        string Address { get; }
        string Name { get; }
        int Type { get; set; }
    }

    public interface Recipients : IEnumerable
    {
        int Count { get; }
        Recipient this[object index] { get; }
        Recipient Add(string name);
    }

    public interface MailItem
    {
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        Recipients Recipients { get; }
    }

    public interface AppointmentItem
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        bool AllDayEvent { get; set; }
        Recipients Recipients { get; }
    }
}
