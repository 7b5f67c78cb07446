/*
 * Builds and removes the Office command bar UI of an Outlook inspector window. It adds an attach
 * button to the Tools and Standard bars, a create-contact button to Standard, and a toolbar named
 * TOOLBAR_NAME with two dropdowns: one for recording history and one for public or private
 * history. CreateCommandBarItems drives creation and hands off to CreateACTToolbarAndControls,
 * which seeds both dropdowns from the configuration service and tags them with this handler's id.
 * GetACTToolBar and GetToolbarControls find those controls again later by bar name, caption and
 * tooltip. DeleteCommandBarObjects and Dispose remove the buttons.
 */
namespace DalviDor
{
    using System;

    using Microsoft.Office.Core;
    using Microsoft.Office.Interop.Outlook;
    using Microsoft.Office.Interop.Word;

    using Act.Outlook.Service.Interfaces;

    using System.Windows.Forms;

    using Exception = System.Exception;
    using Word = Microsoft.Office.Interop.Word;

    internal partial class CommandBarsHandler : COMObject, IDisposable
    {
        #region CommandBar Event Handler
        /// <summary>
        /// Item indices for the record-history dropdown. Office combo indices start at 1, so these
        /// match the order the two items are added and go straight into ListIndex.
        /// </summary>
        internal const int RECORD_HISTORY_INDEX = 1;
        internal const int DONOT_RECORD_HISTORY_INDEX = 2;

        /// <summary>
        /// The same 1-based scheme for the privacy dropdown: item 1 is Public and item 2 is
        /// Private.
        /// </summary>
        internal const int HISTORY_PUBLIC_INDEX = 1;
        internal const int HISTORY_PRIVATE_INDEX = 2;

        /// <summary>
        /// Applied to both toolbar dropdowns and their lists.
        /// </summary>
        protected const int COMBO_WIDTH = 250;
        protected const int COMBO_DROPDOWN_WIDTH = 250;

        /// <summary>
        /// The toolbar is found by comparing CommandBar.Name to this value, so creation and lookup
        /// must see the same string.
        /// </summary>
        internal readonly string TOOLBAR_NAME = GlobalResource.ACT;

        /// <summary>
        /// References are kept so that DeleteCommandBarObjects can delete the buttons later.
        /// </summary>
        protected CommandBarButton attachToActCommandButton = null;
        protected CommandBarButton attachToActCommandButtonTools = null;
        protected CommandBarButton createContactCommandButton = null;
        protected CommandBarButton createContactCommandButtonTools = null;

        /// <summary>
        /// Click handlers supplied by the caller and passed on to the button factory methods.
        /// </summary>
        protected _CommandBarButtonEvents_ClickEventHandler OnCreateActContactHandler;
        protected _CommandBarButtonEvents_ClickEventHandler OnAttachToActHandler;
        #endregion

        internal CommandBarsHandler(_CommandBarButtonEvents_ClickEventHandler createContactsHandler, _CommandBarButtonEvents_ClickEventHandler attachToActHandler, int handlerId)
            : base()
        {
            OnCreateActContactHandler = createContactsHandler;
            OnAttachToActHandler = attachToActHandler;
            // myID is later written as text into each dropdown's Tag.
            myID = handlerId;
        }

        /// <summary>
        /// Gets a handle on the ACT! toolbar
        /// </summary>
        /// <param name="inspector">Outlook inspector that maybe more of wrapper containing the application object</param>
        /// <returns>Toolbar if found</returns>
        internal CommandBar GetACTToolBar(_Inspector inspector)
        {
            CommandBars commandBars = null;

            // these are used for the mail item version of the history combos
            Word.Application wordApplication = null;
            Word._Document document = null;

            try
            {
                // For Word-based mail editors in versions below 12, the command bars come from the
                // Word document. Other cases use the inspector's own collection.
                if (inspector.IsWordMail() && (int)CurrentVersion < 12)
                {
                    document = inspector.WordEditor as Word._Document;
                    wordApplication = document.Application;
                    commandBars = document.CommandBars;
                }
                else
                {
                    commandBars = inspector.CommandBars;
                }

                // Returns the first bar whose Name matches. It returns null when no bar matches or
                // when an exception was logged.
                foreach (CommandBar commandBar in commandBars)
                {
                    if (commandBar.Name == TOOLBAR_NAME)
                    {
                        return commandBar;
                    }
                }

            }
            catch (Exception ex)
            {
                LogException(ex, false);
            }
            finally
            {
                // This finally block also runs on the early return. It releases the collection and
                // the Word objects, but not the returned bar, which the caller then owns.
                ReleaseComObject(commandBars);
                commandBars = null;

                ReleaseComObject(document);
                document = null;
                ReleaseComObject(wordApplication);
                wordApplication = null;
            }
            return null;
        }

        /// <summary>
        /// An argument is left as passed when its combo is not found, so callers pass null to
        /// detect absence.
        /// </summary>
        internal void GetToolbarControls(_Inspector inspector, ref CommandBarComboBox recordHistoryComboBox, ref CommandBarComboBox historyPrivateComboBox)
        {
            CommandBar commandBar = null;

            try
            {
                // get the toolbar
                commandBar = this.GetACTToolBar(inspector);

                if (commandBar != null)
                {
                    int controlsCount = commandBar.Controls.Count;
                    if (controlsCount > 0)
                    {
                        for (int i = 0; i < controlsCount; i++)
                        {
                            // Controls is 1-based, so i + 1 walks indices 1 to controlsCount.
                            // Controls that are not combos cast to null and are skipped.
                            CommandBarComboBox control = commandBar.Controls[i + 1] as CommandBarComboBox;
                            if (control != null)
                            {
                                // Both combos get the same tooltip text, so the caption test must
                                // come first. The privacy combo never gets this caption, so it
                                // falls through to the tooltip test.
                                if (control.Caption.Equals(GlobalResource.HistoryComboLabelString))
                                {
                                    recordHistoryComboBox = control;
                                }
                                else if (control.TooltipText.Equals(GlobalResource.HistoryComboToolTipString))
                                {
                                    historyPrivateComboBox = control;
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                LogException(e, false);
            }
            finally
            {
                // Releases the toolbar returned by GetACTToolBar; the combos handed out through
                // ref stay with the caller.
                ReleaseComObject(commandBar);
                commandBar = null;
            }
        }

        /// <summary>
        /// Creates the tool bars.
        /// </summary>
        /// <param name="myInspector">my inspector.</param>
        internal virtual void CreateCommandBarItems(InspectorClass myInspector, bool isMailItemSent)
        {
            CommandBars commandBars = null;

            try
            {
                // This early return still runs the finally block, where commandBars is still null.
                if (myInspector == null)
                {
                    return;
                }

                // create ACT Tools menu command in "Show Options"
                commandBars = myInspector.CommandBars;

                // Do the Tools version of the button first
                CommandBar badge = GetBarFromCommandBars(commandBars, "Tools");
                // GetBarFromCommandBars returns null for an absent bar, so a missing Tools bar
                // just skips its button. The Tools button shows icon and caption; the Standard
                // buttons show only icons.
                if (badge != null)
                {
                    // create the button
                    attachToActCommandButtonTools = CreateAttachButton(badge, OnAttachToActHandler,
                                            AttachToolsTag, MsoButtonStyle.msoButtonIconAndCaption, false);
                    attachToActCommandButtonTools.Enabled = true;

                    ReleaseComObject(badge);
                    badge = null;
                }

                badge = GetBarFromCommandBars(commandBars, "Standard");

                if (badge != null)
                {
                    // create the button
                    attachToActCommandButton = CreateAttachButton(badge, OnAttachToActHandler, 
                                            AttachStandardTag, MsoButtonStyle.msoButtonIcon, false);
                    attachToActCommandButton.Enabled = true;

                    // create the "Create ACT Contact from Mail" button
                    createContactCommandButton = CreateACTContactButton(badge, OnCreateActContactHandler,
                                            CreateContactStandardTag, MsoButtonStyle.msoButtonIcon, false);
                    createContactCommandButton.Enabled = true;

                    // Each bar is released once its buttons exist; the variable is then free for
                    // the next bar.
                    ReleaseComObject(badge);
                    badge = null;
                }
                // Create the ACT! toolbar
                CreateACTToolbarAndControls(commandBars, isMailItemSent);
            }
            catch (Exception se)
            {
                LogException(se);
            }
            finally
            {
                ReleaseComObject(commandBars);
                commandBars = null;
            }

        }

        /// <summary>
        /// Each delete has its own try, so a failure on one button does not stop the others.
        /// CleanupCommandBarButtons runs last in every case.
        /// </summary>
        internal virtual void DeleteCommandBarObjects(InspectorClass myInspector)
        {
            try
            {
                if (attachToActCommandButton != null)
                {
                    attachToActCommandButton.Delete(false);
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            try
            {
                if (attachToActCommandButtonTools != null)
                {
                    attachToActCommandButtonTools.Delete(false);
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            try
            {
                if (createContactCommandButton != null)
                {
                    createContactCommandButton.Delete(false);
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            try
            {
                if (createContactCommandButtonTools != null)
                {
                    createContactCommandButtonTools.Delete(false);
                }
            }
            catch (Exception)
            {
                // do nothing
            }

            CleanupCommandBarButtons();
        }

        /// <summary>
        /// With this default of true, CreateACTToolbarAndControls always deletes an existing
        /// toolbar and builds a fresh one. An override returning false makes it reuse the bar and
        /// search it for the combos.
        /// </summary>
        protected virtual bool DeleteACTToolbarIfFound
        {
            get { return true; }
        }

        /// <summary>
        /// Simply shows the tool bar if it has been hidden
        /// </summary>
        /// <param name="commandBars">CommandBars for the inspector window</param>
        public virtual void ShowToolbar(CommandBars commandBars)
        {
            try
            {
                // try and find are toolbar if it exists
                foreach (CommandBar commandBar in commandBars)
                {
                    {
                        // The loop does not stop at the first match, so every bar with this name
                        // is made visible.
                        if (commandBar.Name == TOOLBAR_NAME)
                            commandBar.Visible = true;
                    }
                }
            }
            catch (Exception e)
            {
                LogException(e, false);
            }
        }

        /// <summary>
        /// Creates and shows the ACT! toolbar
        /// </summary>
        /// <param name="commandBars">CommandBars for the inspector window</param>
        /// <param name="itemSent">is the mail item sent</param>
        protected virtual void CreateACTToolbarAndControls(CommandBars commandBars, bool itemSent)
        {
            CommandBar actToolBar = null;
            CommandBarComboBox recordHistoryComboBox = null;
            CommandBarComboBox historyPrivateComboBox = null;

            try
            {
                // try and find are toolbar if it exists
                foreach (CommandBar commandBar in commandBars)
                {
                    if (commandBar.Name == TOOLBAR_NAME)
                    {
                        actToolBar = commandBar;
                        break;
                    }
                }

                // we need to create a new tool bar item because we lost all controls
                if (DeleteACTToolbarIfFound && actToolBar != null)
                {
                    // After deletion actToolBar is null. A sent item then gets no toolbar at all,
                    // and an unsent one gets a new bar.
                    actToolBar.Delete();
                    ReleaseComObject(actToolBar);
                    actToolBar = null;
                }

                // We dont show it if the mail has been Sent
                if (itemSent.Equals(true))
                {
                    // An existing bar reaches this point only when DeleteACTToolbarIfFound is
                    // false. The bar is hidden, not removed.
                    if (actToolBar != null)
                    {
                        actToolBar.Visible = false;
                    }
                }
                else
                {
                    // The last Add argument marks the bar as temporary. The new bar is docked at
                    // the top.
                    if (actToolBar == null)
                    {
                        // create the tool bar control
                        actToolBar = commandBars.Add(TOOLBAR_NAME, missingValue, missingValue, true);
                        actToolBar.Position = MsoBarPosition.msoBarTop;
                        actToolBar.Enabled = true;
                    }
                    else
                    {
                        // check for the tool bar contents
                        int controlsCount = actToolBar.Controls.Count;
                        // Reuse path: scans the existing controls with the same
                        // caption-then-tooltip rule as GetToolbarControls.
                        if (controlsCount > 0)
                        {
                            for (int i = 0; i < controlsCount; i++)
                            {
                                CommandBarComboBox control = actToolBar.Controls[i + 1] as CommandBarComboBox;
                                if (control != null)
                                {
                                    if (control.Caption.Equals(GlobalResource.HistoryComboLabelString))
                                    {
                                        recordHistoryComboBox = control;
                                    }
                                    else if (control.TooltipText.Equals(GlobalResource.HistoryComboToolTipString))
                                    {
                                        historyPrivateComboBox = control;
                                    }
                                }

                                // Stops scanning as soon as both combos are found.
                                if (historyPrivateComboBox != null && recordHistoryComboBox != null)
                                {
                                    break;
                                }

                            }

                        }
                    }

                    // The combo is added with Before = 1, so it takes the first slot. The
                    // record-history combo is added at slot 1 afterwards, so it ends up to the
                    // left of this one.
                    if (historyPrivateComboBox == null)
                    {
                        // this will be the history combo item in the toolbar
                        historyPrivateComboBox = (CommandBarComboBox)actToolBar.Controls.Add(MsoControlType.msoControlDropdown, missingValue, missingValue, 1, true);

                        historyPrivateComboBox.AddItem(GlobalResource.Public, HISTORY_PUBLIC_INDEX);
                        historyPrivateComboBox.AddItem(GlobalResource.Private, HISTORY_PRIVATE_INDEX);
                        historyPrivateComboBox.Visible = true;
                        // Two lines show both items without scrolling.
                        historyPrivateComboBox.DropDownLines = 2;
                        historyPrivateComboBox.DropDownWidth = COMBO_DROPDOWN_WIDTH;
                        historyPrivateComboBox.Width = COMBO_WIDTH;
                        historyPrivateComboBox.TooltipText = GlobalResource.HistoryComboToolTipString;
                        historyPrivateComboBox.Style = MsoComboStyle.msoComboLabel;
                        historyPrivateComboBox.Enabled = true;
                    }

                    // set the default in the combobox
                    IConfigurationService configurationService = ConfigurationService;
                    // The default is reapplied on every call, even to a reused combo. Example:
                    // HistoryPrivateOption false gives ListIndex 1, which is Public.
                    if (configurationService.HistoryPrivateOption.Equals(false))
                    {
                        historyPrivateComboBox.ListIndex = HISTORY_PUBLIC_INDEX;
                    }
                    else
                    {
                        historyPrivateComboBox.ListIndex = HISTORY_PRIVATE_INDEX;
                    }
                    // Stores this handler's id as text on the control.
                    historyPrivateComboBox.Tag = myID.ToString();

                    if (recordHistoryComboBox == null)
                    {
                        // this will be the history combo item in the toolbar
                        recordHistoryComboBox = (CommandBarComboBox)actToolBar.Controls.Add(MsoControlType.msoControlDropdown, missingValue, missingValue, 1, true);

                        recordHistoryComboBox.AddItem(GlobalResource.RecordHistoryString, RECORD_HISTORY_INDEX);
                        recordHistoryComboBox.AddItem(GlobalResource.DoNotRecordHistoryString, DONOT_RECORD_HISTORY_INDEX);
                        recordHistoryComboBox.Visible = true;
                        recordHistoryComboBox.DropDownLines = 2;
                        recordHistoryComboBox.DropDownWidth = COMBO_DROPDOWN_WIDTH;
                        recordHistoryComboBox.Width = COMBO_WIDTH;
                        recordHistoryComboBox.TooltipText = GlobalResource.HistoryComboToolTipString;
                        recordHistoryComboBox.Caption = GlobalResource.HistoryComboLabelString;
                        recordHistoryComboBox.Style = MsoComboStyle.msoComboLabel;
                        recordHistoryComboBox.Enabled = true;

                    }

                    // set the default in the combobox
                    if (configurationService.DefaultRecordHistoryOption.Equals(RecordHistoryOption.Yes))
                    {
                        // Any option other than RecordHistoryOption.Yes selects item 2, the
                        // do-not-record entry.
                        recordHistoryComboBox.ListIndex = RECORD_HISTORY_INDEX;
                    }
                    else
                    {
                        recordHistoryComboBox.ListIndex = DONOT_RECORD_HISTORY_INDEX;
                    }
                    recordHistoryComboBox.Tag = myID.ToString();

                    actToolBar.Visible = true;
                }
            }
            catch (Exception e)
            {
                LogException(e, false);
            }
            finally
            {
                // Releases only the local references; the controls themselves stay on the toolbar.
                ReleaseComObject(recordHistoryComboBox);
                recordHistoryComboBox = null;
                ReleaseComObject(historyPrivateComboBox);
                historyPrivateComboBox = null;

                ReleaseComObject(actToolBar);
                actToolBar = null;
            }
        }

        /// <summary>
        /// The CommandBars indexer throws when no bar has this name. The exception is logged and
        /// null is returned, which the callers test for.
        /// </summary>
        protected CommandBar GetBarFromCommandBars(CommandBars commandBars, string barName)
        {
            try
            {
                return commandBars[barName];
            }
            catch (Exception e)
            {
                LogException(e, false);
            }
            return null;
        }

        /// <summary>
        /// Only the button cleanup runs here; the toolbar and its combos are not deleted.
        /// </summary>
        public void Dispose()
        {
            CleanupCommandBarButtons();
        }

    }
}
