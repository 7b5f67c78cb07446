using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using OfficeTools = Microsoft.Office.Tools;
using Microsoft.Office.Tools.Outlook;

namespace DalviDor
{
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class ThisFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase
    {
        public ThisFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list)
        {
        }
        
        internal WindowFormRegionCollection this[Outlook.Explorer explorer]
        {
            get
            {
                return Globals.ThisAddIn.GetFormRegions(explorer, typeof(WindowFormRegionCollection)) as WindowFormRegionCollection;
            }
        }
        
        internal WindowFormRegionCollection this[Outlook.Inspector inspector]
        {
            get
            {
                return Globals.ThisAddIn.GetFormRegions(inspector, typeof(WindowFormRegionCollection)) as WindowFormRegionCollection;
            }
        }
    }
    
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal sealed class WindowFormRegionCollection : Microsoft.Office.Tools.Outlook.FormRegionCollectionBase
    {
        public WindowFormRegionCollection(System.Collections.Generic.IList<Microsoft.Office.Tools.Outlook.IFormRegion> list) : 
                base(list)
        {
        }
    }
}
