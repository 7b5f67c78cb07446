// Stand-in for Office's ribbon interfaces (Microsoft.Office.Core) and the VSTO add-in runtime
// (Microsoft.Office.Tools.Outlook): the host side that loads an add-in the way Outlook does.
// Office and VSTO are host programs and are not rebuilt here; see the README.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Linq;
using Ol = Microsoft.Office.Interop.Outlook;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void InvalidateControl(string ControlID);
    }

    /// <summary>The host's handle on a loaded ribbon; it keeps the ids of the controls it must redraw.</summary>
    public class RibbonUI : IRibbonUI
    {
        public List<string> Invalidated { get; } = new List<string>();

        public void InvalidateControl(string ControlID)
        {
            lock (Invalidated) Invalidated.Add(ControlID);
        }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    public interface IFormRegion { }

    public class FormRegionCollectionBase : List<IFormRegion>
    {
        public FormRegionCollectionBase(IList<IFormRegion> list) : base(list) { }
    }

    /// <summary>Base of an Outlook add-in, as the VSTO runtime gives it.</summary>
    public abstract class OutlookAddInBase
    {
        public Ol.Application Application { get; private set; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        /// <summary>The customUI markup the host got from the add-in when it loaded.</summary>
        public string RibbonXml { get; private set; }

        public Core.RibbonUI RibbonUI { get; private set; }

        protected virtual Core.IRibbonExtensibility CreateRibbonExtensibilityObject() => null;

        public FormRegionCollectionBase GetFormRegions(Ol.Explorer explorer, Type collectionType) =>
            (FormRegionCollectionBase)Activator.CreateInstance(collectionType, new List<IFormRegion>());

        public FormRegionCollectionBase GetFormRegions(Ol.Inspector inspector, Type collectionType) =>
            (FormRegionCollectionBase)Activator.CreateInstance(collectionType, new List<IFormRegion>());

        /// <summary>
        /// What the runtime does when Outlook loads the add-in: it runs Startup on a thread with a
        /// synchronization context, then asks for the ribbon, reads its customUI and calls the
        /// onLoad callback that the markup names.
        /// </summary>
        public void Load(Ol.Application application)
        {
            Application = application;
            if (SynchronizationContext.Current == null)
                SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            Startup?.Invoke(this, EventArgs.Empty);

            var ribbon = CreateRibbonExtensibilityObject();
            RibbonXml = ribbon?.GetCustomUI("Microsoft.Outlook.Explorer");
            if (RibbonXml == null)
                return;
            var onLoad = (string)XDocument.Parse(RibbonXml).Root.Attribute("onLoad");
            if (onLoad != null)
            {
                RibbonUI = new Core.RibbonUI();
                ribbon.GetType().GetMethod(onLoad).Invoke(ribbon, new object[] { RibbonUI });
            }
        }

        public void Unload() => Shutdown?.Invoke(this, EventArgs.Empty);
    }
}
