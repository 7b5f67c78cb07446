/*
 * A group box that shows a list of database entries in one of three ways, depending on how many
 * there are. With none it shows a read-only text box holding the group box's Name; with one, a
 * read-only text box holding that entry; with two or more, a drop-down list. Setting Items
 * rebuilds the inner control, and SelectedItem reads or sets the choice. Selection changes in the
 * drop-down update a tooltip built from the entry's UserName and are re-raised through
 * SelectedIndexChanged.
 */
namespace DalviDor.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using Act.Outlook.Service.Interfaces;
    using Act.Outlook.Service.Shared;

    public partial class SelectActDatabaseControl : GroupBox
    {
        /// <summary>
        /// Either a TextBox or a ComboBox, replaced by CreateDisplayControl each time the items are
        /// set.
        /// </summary>
        private Control displayControl = null;
        private ToolTip toolTip = null;
        private List<IDatabaseInfo> items = null;

        public event EventHandler SelectedIndexChanged;

        public SelectActDatabaseControl() : base()
        {
            Dock = System.Windows.Forms.DockStyle.Top;
            Height = 50;
            // InitializeComponent creates components, which the next lines add to. The tooltip and
            // the non-null list must both exist before CreateDisplayControl uses them.
            InitializeComponent();
            toolTip = new ToolTip();
            components.Add(toolTip);
            items = new List<IDatabaseInfo>();
            CreateDisplayControl();
        }

        void onSelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox owner = sender as ComboBox;
            // The tooltip shows the selected item's UserName; a cleared selection keeps it as it was.
            if (owner.SelectedItem != null)
                SetToolTip(((IDatabaseInfo)owner.SelectedItem).UserName);
            // Forwarded with the combo as sender, so handlers receive the inner ComboBox, not this
            // control.
            if (SelectedIndexChanged != null)
            {
                SelectedIndexChanged(sender, e);
            }
        }

        public List<IDatabaseInfo> Items
        {
            // The value must not be null, since CreateDisplayControl reads its Count.
            set
            {
                items = value;
                CreateDisplayControl();
            }
        }

        public List<IDatabaseInfo> GetItems()
        {
            // Returns the stored list itself; changes made to it appear on screen only after Items
            // is set again.
            return items;
        }

        public IDatabaseInfo SelectedItem
        {
            get
            {
                int count = items.Count;
                if (count.Equals(0))
                {
                    // none are selected
                    return null;
                }
                // With one entry a text box is shown, so that entry counts as selected without any
                // user choice.
                if (items.Count.Equals(1))
                {
                    return items[0];
                }
                // With two or more entries this is null until the user or the setter picks one,
                // because the combo starts with no selection.
                return (IDatabaseInfo)((ComboBox)displayControl).SelectedItem;

            }
            set
            {
                // With zero or one entry there is nothing to choose, so the call is ignored.
                if (displayControl is TextBox)
                    return;

                // null selects the first entry rather than clearing the selection.
                if (value == null)
                {
                    ((ComboBox)displayControl).SelectedIndex = 0;
                    return;
                }

                // Matches by Equals first, then by display text. FindStringExact returns -1 when
                // no text matches, which clears the selection. Every index change fires
                // onSelectedIndexChanged.
                if (items.Count > 1)
                {
                    for (int i = 0; i < items.Count; i++)
                    {
                        IDatabaseInfo info = items[i];
                        if (info.Equals(value))
                        {
                            ((ComboBox)displayControl).SelectedIndex = i;
                            return;
                        }
                    }
                    ((ComboBox)displayControl).SelectedIndex = ((ComboBox)displayControl).FindStringExact(value.ToString());
                }
            }
        }

        private void CreateDisplayControl()
        {
            // The control being replaced is released.
            displayControl?.Dispose();
            int count = items.Count;
            if (count.Equals(0))
            {
                displayControl = new TextBox();
                displayControl.Text = this.Name;
                ((TextBox)displayControl).ReadOnly = true;
                toolTip.SetToolTip(displayControl, string.Empty);
            }
            else if (items.Count.Equals(1))
            {
                displayControl = new TextBox();
                displayControl.Text = items[0].ToString();
                ((TextBox)displayControl).ReadOnly = true;
                SetToolTip(items[0].UserName);
            }
            else
            {
                ComboBox box = new ComboBox();
                box.DropDownStyle = ComboBoxStyle.DropDownList;
                box.Items.AddRange(items.ToArray());
                displayControl = box;
                box.SelectedIndexChanged += onSelectedIndexChanged;
            }
            displayControl.Visible = true;
            // Left 8 with Width minus 16 leaves 8 pixels on each side, and the anchors keep that
            // margin as the box resizes.
            displayControl.Left = 8;
            displayControl.Top = 20;
            displayControl.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            displayControl.Width = Width - 16;
            // Clearing first removes the previous display control before the new one is added.
            Controls.Clear();
            Controls.Add(displayControl);
        }

        private void SetToolTip(string value)
        {
            toolTip.SetToolTip(displayControl, string.Format(GlobalResource.DatabaseToolTipFormatString, value));
        }
    }
}
