/*
 * Supplies the add-in's localized text and toolbar icons to the shared add-in code through the
 * IACTAddinResources interface. A single resource manager for the "DalviDor.GlobalResource"
 * resources in this assembly is created on first use and kept in a field, and every string
 * property passes a fixed key to its GetString. Image properties instead ask ImageManager for a
 * small image from a named .ico file on every read. Each toolbar button is described by a caption,
 * tooltip, image, mask and tag, and several of these share one resource key.
 */
using System.Text;
using System.Resources;
using System.Drawing;

using Act.Outlook.Addin.Shared;
using Act.Shared;
using Act.Shared.Sync;
using Act.Shared.Localization;
using Act.Shared.Images;

namespace DalviDor
{
    /// <summary>
    /// This class holds containers for resources used in the DalviDor
    /// </summary>
    class ACTAddinResources : IACTAddinResources
    {
        #region Data Members
        /// <summary>
        /// Stays null until GlobalResource is first read; after that it holds the one manager all
        /// string properties use.
        /// </summary>
        private ResourceManager globalResource = null;
        #endregion


        #region IACTAddinResources Members

        public ResourceManager GlobalResource
        {
            get
            {
                if(globalResource != null)
                {
                    return globalResource;
                }

                // Only reached on the first read; the manager is built from this class's own
                // assembly, so the resources must be embedded in the same assembly under this base
                // name.
                globalResource = new ActResourceManager( "DalviDor.GlobalResource", typeof( ACTAddinResources ).Assembly );

                return globalResource;
            }
        }

        public string ACT
        {
            // Each string property looks its key up on every read; nothing is kept here except the
            // manager itself.
            get { return GlobalResource.GetString( "ACT" ); }
        }

        public string ACTFolder
        {
            get { return GlobalResource.GetString( "ACTFolder" ); }
        }

        public string ACTWordTemplateName
        {
            get { return GlobalResource.GetString( "ACTWordTemplateName" ); }
        }

        public string NoAddresssBooksMessage
        {
            get { return GlobalResource.GetString( "NoAddresssBooksMessage" ); }
        }

        public string NoContactsNotification
        {
            get { return GlobalResource.GetString( "NoContactsNotification" ); }
        }

        public string QuickAttachMessage
        {
            get { return GlobalResource.GetString( "QuickAttachMessage" ); }
        }

        public string HistoryComboLabelString
        {
            get { return GlobalResource.GetString( "HistoryComboLabelString" ); }
        }

        public string HistoryComboToolTipString
        {
            get { return GlobalResource.GetString( "HistoryComboToolTipString" ); }
        }

        public string DoNotRecordHistoryString
        {
            get { return GlobalResource.GetString( "DoNotRecordHistoryString" ); }
        }

        public string RecordHistoryDTSString
        {
            get { return GlobalResource.GetString( "RecordHistoryDTSString" ); }
        }

        public string RecordHistoryDTSMString
        {
            get { return GlobalResource.GetString( "RecordHistoryDTSMString" ); }
        }

        public string RecordHistoryAsAttachmentString
        {
            get { return GlobalResource.GetString( "RecordHistoryAsAttachmentString" ); }
        }

        public string Private
        {
            get { return GlobalResource.GetString( "Private" ); }
        }

        public string Public
        {
            get { return GlobalResource.GetString( "Public" ); }
        }

        public string AttachToActString
        {
            get { return GlobalResource.GetString( "AttachToActString" ); }
        }

        public string ButtonCaption
        {
            get { return GlobalResource.GetString( "ButtonCaption" ); }
        }
        
	    /// <summary>
	    /// Both options page values are empty strings rather than resource lookups, so they do not
	    /// depend on the resources at all.
	    /// </summary>
	    public string OptionsPageClassName
	    {
		    get { return string.Empty; }
	    }

	    public string OptionsPageTitle
	    {
		    get { return string.Empty; }
	    }

    public string ToolsToolbarTagName
    {
      get { return GlobalResource.GetString("ToolsToolbarTagName"); }
    }

    public string StandardToolbarTagName
    {
      get { return GlobalResource.GetString("StandardToolbarTagName"); }
    }

    public string ProductTagName
    {
      get { return GlobalResource.GetString("ProductTagName"); }
    }

    /// <summary>
    /// The key differs from the property name ("Btn" rather than "Button"), so renaming this
    /// resource entry needs the string here changed to match.
    /// </summary>
    public string QuickAttachButtonCaption
    {
      get { return GlobalResource.GetString("QuickAttachBtnCaption"); }
    }

    public string QuickAttachButtonToolTip
    {
      get { return GlobalResource.GetString("QuickAttachBtnTooltip"); }
    }

    /// <summary>
    /// A new call to ImageManager is made on each read; the icon name must be one ImageManager can
    /// find, and every image in this class is requested at the small size.
    /// </summary>
    public Image QuickAttachButtonImage
    {
      get { return ImageManager.GetImageFromIco("quick_attach.ico", ImageSize.Small); }
    }

    public Image QuickAttachButtonMask
    {
      get { return ImageManager.GetImageFromIco("quick_attach_mask.ico", ImageSize.Small); }
    }

    public string QuickAttachTag
    {
      // Each button's tag comes from its own key, separate from the keys used for its caption and
      // tooltip.
      get { return GlobalResource.GetString("QuickAttachTag"); }
    }

    /// <summary>
    /// The attach-to-contact caption and tooltip reuse the "AttachToActString" key, so they show
    /// the same text as AttachToActString; changing that entry changes all three.
    /// </summary>
    public string AttachToContactButtonCaption
    {
      get { return GlobalResource.GetString("AttachToActString"); }
    }

    public string AttachToContactButtonToolTip
    {
      get { return GlobalResource.GetString("AttachToActString"); }
    }

    public Image AttachToContactButtonImage
    {
      get { return ImageManager.GetImageFromIco("attach_to_act_contacts.ico", ImageSize.Small); }
    }

    public Image AttachToContactButtonMask
    {
      get { return ImageManager.GetImageFromIco("attach_to_act_contacts_mask.ico", ImageSize.Small); }
    }

    public string AttachToContactTag
    {
      get { return GlobalResource.GetString("AttachToContactTag"); }
    }

    /// <summary>
    /// Likewise the create-contact caption and tooltip reuse "ButtonCaption", the key behind
    /// ButtonCaption.
    /// </summary>
    public string CreateContactButtonCaption
    {
      get { return GlobalResource.GetString("ButtonCaption"); }
    }

    public string CreateContactButtonToolTip
    {
      get { return GlobalResource.GetString("ButtonCaption"); }
    }

    public Image CreateContactButtonImage
    {
      get { return ImageManager.GetImageFromIco("createcontact_email.ico", ImageSize.Small); }
    }

    public Image CreateContactButtonMask
    {
      get { return ImageManager.GetImageFromIco("createcontact_email_mask.ico", ImageSize.Small); }
    }

    public string CreateContactTag
    {
      get { return GlobalResource.GetString("CreateContactTag"); }
    }

    public string CreateActivityButtonCaption
    {
      // Caption and tooltip for the activity button share the "CreateActActivity" key; the sync
      // buttons below follow the same pattern with "SyncContacts" and "SyncCalendar".
      get { return GlobalResource.GetString("CreateActActivity"); }
    }

    public string CreateActivityButtonToolTip
    {
      get { return GlobalResource.GetString("CreateActActivity"); }
    }

    public Image CreateActivityButtonImage
    {
      get { return ImageManager.GetImageFromIco("outlook_meeting.ico", ImageSize.Small); }
    }

    public Image CreateActivityButtonMask
    {
      get { return ImageManager.GetImageFromIco("outlook_meeting_mask.ico", ImageSize.Small); }
    }

    public string CreateActivityTag
    {
      get { return GlobalResource.GetString("CreateActivityTag"); }
    }

    public string SyncContactsButtonCaption
    {
      get { return GlobalResource.GetString("SyncContacts"); }
    }

    public string SyncContactsButtonToolTip
    {
      get { return GlobalResource.GetString("SyncContacts"); }
    }

    public Image SyncContactsButtonImage
    {
      get { return ImageManager.GetImageFromIco("refreshdark.ico", ImageSize.Small); }
    }

    /// <summary>
    /// The mask reads the same icon file as the image, unlike the other buttons, which pair each
    /// image with a separate "_mask" file.
    /// </summary>
    public Image SyncContactsButtonMask
    {
      get { return ImageManager.GetImageFromIco("refreshdark.ico", ImageSize.Small); }
    }

    public string SyncContactsTag
    {
      get { return GlobalResource.GetString("SyncContactsTag"); }
    }

    public string SyncCalendarButtonCaption
    {
      get { return GlobalResource.GetString("SyncCalendar"); }
    }

    public string SyncCalendarButtonToolTip
    {
      get { return GlobalResource.GetString("SyncCalendar"); }
    }

    public Image SyncCalendarButtonImage
    {
      get { return ImageManager.GetImageFromIco("outlook_calendar_sync.ico", ImageSize.Small); }
    }

    public Image SyncCalendarButtonMask
    {
      get { return ImageManager.GetImageFromIco("outlook_calendar_sync_mask.ico", ImageSize.Small); }
    }

    public string SyncCalendarTag
    {
      get { return GlobalResource.GetString("SyncCalendarTag"); }
    }

        #endregion
    }
}
