/*
 * Runs a modal WPF dialog that collects a new activity's type, start and end date and time, alarm,
 * location, privacy flag, regarding text, details and invitees, and exposes them through read-only
 * properties that the caller reads once ShowDialog returns true. The constructor fills the type
 * list and two identical lists of half-hour times, attaches the date and time handlers, then sets
 * today and the current hour, which runs those handlers to fill in the end. The four handlers keep
 * the end after the start by moving the opposite picker or combo, and each one detaches the
 * opposite handler around its own change so the update does not bounce back. Invitees are (name,
 * id) pairs that are shown as a comma list, replaced through the contacts dialog and turned into
 * activity contacts. Add closes the dialog only when that list shows some text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Act.Outlook.WebAPI.Contracts;
using DalviDor.Properties;


namespace DalviDor.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateActivity.xaml
    /// </summary>
    public partial class CreateActivity : Window
    {
        /// <summary>
        /// Set only by LoadActivityTypes; the combo holds the same objects, so ChosenActivityType
        /// returns one of them.
        /// </summary>
        private ICollection<ActivityType> activityTypes;
        /// <summary>
        /// Each tuple is (display name, id). It stays null when the constructor gets null;
        /// SetInvitees reads it without a check, so it is called only with a list present.
        /// </summary>
        private List<Tuple<string, string>> Invitees;
        public CreateActivity(ICollection<ActivityType> actTypes, string regarding, string details, List<Tuple<string, string>> invitees)
        {
            InitializeComponent();

            LoadActivityTypes(actTypes);

            LoadTimes(startTimeCombo);

            LoadTimes(endTimeCombo);

            // Handlers are attached before the defaults below so that setting those defaults runs
            // them and fills in the end date and time.
            startDate.SelectedDateChanged += StartDate_SelectedDateChanged;

            endDate.SelectedDateChanged += EndDate_SelectedDateChanged;

            startTimeCombo.SelectionChanged += StartTimeCombo_SelectionChanged;

            endTimeCombo.SelectionChanged += EndTimeCombo_SelectionChanged;

            // Runs StartDate_SelectedDateChanged while neither time combo has a selection (both
            // indices -1), so the end date becomes today as well.
            startDate.SelectedDate = DateTime.Today;

            // Each hour spans two half-hour slots and the minutes are dropped: at 14:40 the index
            // is 28, the 14:00 slot.
            int defaultTimeIndex = DateTime.Now.Hour*2;

            // Runs StartTimeCombo_SelectionChanged: index 28 sets the end to index 30 (15:00),
            // while index 46 (23:00) moves the end to 00:30 on the next day.
            startTimeCombo.SelectedIndex = defaultTimeIndex;

            this.regarding.Text = regarding;

            this.details.Text = details;

            this.Invitees = invitees;

            if ( (this.Invitees != null) && (this.Invitees.Count > 0))
            {
                SetInvitees();
            }
            LocalizeStrings();
        }

        /// <summary>
        /// Replaces the caption of each label, check box, button and alarm item with the resource
        /// string for the current UI culture; the privacy check and Cancel button reuse the
        /// contacts dialog's strings.
        /// </summary>
        private void LocalizeStrings()
        {
            this.creationTitle.Content = Properties.Resources.CreateActivity_creationTitle;

            this.typeLabel.Content = Properties.Resources.CreateActivity_typeLabel;

            this.startDateLabel.Content = Properties.Resources.CreateActivity_startDateLabel;

            this.startTimeLabel.Content = Properties.Resources.CreateActivity_startTimeLabel;

            this.NoneItem.Content = Properties.Resources.CreateActivity_NoneItem;

            this._5MinutesItem.Content = Properties.Resources.CreateActivity_5MinutesItem;

            this._10MinutesItem.Content = Properties.Resources.CreateActivity_10MinutesItem;

            this._15MinutesItem.Content = Properties.Resources.CreateActivity_15MinutesItem;

            this._30MinutesItem.Content = Properties.Resources.CreateActivity_30MinutesItem;

            this._45MinutesItem.Content = Properties.Resources.CreateActivity_45MinutesItem;

            this._1HourItem.Content = Properties.Resources.CreateActivity_1HourItem;

            this._2HourItem.Content = Properties.Resources.CreateActivity_2HourItem;

            this._3HourItem.Content = Properties.Resources.CreateActivity_3HourItem;

            this._8HourItem.Content = Properties.Resources.CreateActivity_8HourItem;

            this._1DayItem.Content = Properties.Resources.CreateActivity_1DayItem;

            this._5DaysItem.Content = Properties.Resources.CreateActivity_5DaysItem;

            this._30daysItem.Content = Properties.Resources.CreateActivity_30daysItem;

            this.endDateLabel.Content = Properties.Resources.CreateActivity_endDateLabel;

            this.endTimeLabel.Content = Properties.Resources.CreateActivity_endTimeLabel;

            this.allDayCheck.Content = Properties.Resources.CreateActivity_allDayCheck;

            this.invitedLabel.Content = Properties.Resources.CreateActivity_invitedLabel;


            this.regardingLabel.Content = Properties.Resources.CreateActivity_regardingLabel;

            this.locationLabel.Content = Properties.Resources.CreateActivity_locationLabel;

            this.detailsLabel.Content = Properties.Resources.CreateActivity_detailsLabel;

            this.privateCheck.Content = Properties.Resources.AttachContacts_chkPrivate;

            this.cancelButton.Content = Properties.Resources.AttachContacts_btnCancel;

            this.addButton.Content = Properties.Resources.CreateActivity_addButton;

        }

        /// <summary>
        /// Shows the dialog modally with the current process's main window as its native owner, so
        /// it stays in front of that window.
        /// </summary>
        public bool? ShowDialog(bool doInterop)
        {
            WindowInteropHelper helper = new WindowInteropHelper(this)
            {
                Owner = Process.GetCurrentProcess().MainWindowHandle
            };
            return base.ShowDialog();
        }

        /// <summary>
        /// Moves the end date to the new start date, or to the day after it when the start slot is
        /// later than the end slot (start 23:00, end 00:30).
        /// </summary>
        private void StartDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            // Detached so that setting the end date does not run EndDate_SelectedDateChanged,
            // which would set the start date again.
            this.endDate.SelectedDateChanged -= this.EndDate_SelectedDateChanged;
            

            if (this.startTimeCombo.SelectedIndex > endTimeCombo.SelectedIndex )
            {
                // A cleared start date also clears the end date through the null-conditional call.
                this.endDate.SelectedDate = this.startDate.SelectedDate?.AddDays(1);
            }
            else
            {
                this.endDate.SelectedDate = this.startDate.SelectedDate;
            }

            this.endDate.SelectedDateChanged += this.EndDate_SelectedDateChanged;


        }

        /// <summary>
        /// Mirrors StartDate_SelectedDateChanged: the start date follows the end date, and the
        /// start handler is detached while it is set.
        /// </summary>
        private void EndDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            this.startDate.SelectedDateChanged -= this.StartDate_SelectedDateChanged;

            if (this.endTimeCombo.SelectedIndex < startTimeCombo.SelectedIndex)
            {
                // An end slot earlier than the start slot means the span crosses midnight, so the
                // start goes to the day before.
                this.startDate.SelectedDate = this.endDate.SelectedDate?.AddDays(-1);
            }
            else
            {
                this.startDate.SelectedDate = this.endDate.SelectedDate;
            }

            this.startDate.SelectedDateChanged += this.StartDate_SelectedDateChanged;


        }


        /// <summary>
        /// The value is 0 when no alert item is chosen or the chosen item has no Tag. A Tag whose
        /// text is not an integer makes Convert.ToInt32 throw a FormatException.
        /// </summary>
        public int AlarmMinutes
        {
            get
            {

                int alarmMinutes = 0;

                if (this.alertCombo != null)
                {
                    if (this.alertCombo.SelectedItem != null)
                    {
                        ComboBoxItem selected = this.alertCombo.SelectedItem as ComboBoxItem;

                        if (selected != null)
                        {
                            if (selected.Tag != null)
                            {
                                alarmMinutes = Convert.ToInt32(selected.Tag.ToString());
                            }
                        }
                    }

                }

                return alarmMinutes;
            }
        }

        /// <summary>
        /// Adds the types to typeCombo in enumeration order.
        /// </summary>
        private void LoadActivityTypes(ICollection<ActivityType> atypes)
        {
            activityTypes = atypes;

            IEnumerator<ActivityType> actTypeIter = activityTypes.GetEnumerator();

            while(actTypeIter.MoveNext())
            {
                this.typeCombo.Items.Add(actTypeIter.Current);
            }

            // Index 1 selects the second type, not the first.
            typeCombo.SelectedIndex = 1;

        }


        /// <summary>
        /// Adds 48 items, one per half hour from 00:00 to 23:30, so index times 30 is the minute of
        /// the day: index 3 is 01:30 and index 46 is 23:00. The time handlers depend on this
        /// layout. A null combo is ignored.
        /// </summary>
        private void LoadTimes(ComboBox cbox)
        {

            if (cbox != null)
            {
                // Only the time of day is used; the two fixed values bound the loop to exactly 24
                // hours.
                DateTime startTime = new DateTime(2025, 1, 15, 0, 0, 0);

                DateTime tomorrow = new DateTime(2025, 1, 16, 0, 0, 0);

                string times = string.Empty;

                while (startTime < tomorrow)
                {
                    // The text follows the current culture's short time pattern, which
                    // StartDateTime and EndDateTime parse back.
                    times = startTime.ToShortTimeString();

                    ComboBoxItem cboItem = new ComboBoxItem();

                    cboItem.Content = times;

                    // Item names allow only letters, digits and underscores, which the localized
                    // short time text need not keep to, so the name takes the 24-hour digits.
                    cboItem.Name = cbox.Name + "_" + startTime.ToString("HH_mm");

                    cbox.Items.Add(cboItem);

                    startTime = startTime.AddMinutes(30);
                }
            }

        }



        /// <summary>
        /// Combines the start picker's date, or today when it is empty, with the time in the start
        /// combo's text. Empty text returns the date at midnight, and text that does not parse
        /// returns null.
        /// </summary>
        public DateTime? StartDateTime
        {
            get
            {
                DateTime? drt = null;

                if (this.startDate.SelectedDate != null &&
                    this.startDate.SelectedDate.HasValue)
                {
                    drt = this.startDate.SelectedDate;
                }
                else
                {
                    //set to today
                    drt = DateTime.Today;
                }

                string timeRnd = this.startTimeCombo.Text;

                if (timeRnd != string.Empty)
                {
                    try
                    {
                        DateTime dt;

                        // TryParse uses the current culture, the same one that wrote the item
                        // text. It also fills in a date, so only TimeOfDay is kept: in an English
                        // culture, "2:30 PM" adds 14:30 to the chosen day.
                        if (DateTime.TryParse(timeRnd, out dt))
                        {


                            TimeSpan timeRounded = dt.TimeOfDay;

                            // The date comes from drt, so a cleared picker gives today at the
                            // chosen time, as the else branch above falls back to today.
                            dt = drt.Value.Add(timeRounded);

                            drt = dt;
                        }
                        else
                        {
                            drt = null;

                        }


                    }

                    catch (Exception)
                    {
                        drt = null;

                    }

                }

                return drt;
            }
        }

        /// <summary>
        /// Works like StartDateTime but reads the end picker and end combo, with the same fallbacks
        /// and the same null result for text that does not parse.
        /// </summary>
        public DateTime? EndDateTime
        {
            get
            {
                DateTime? drt = null;

                if (this.endDate.SelectedDate != null &&
                    this.endDate.SelectedDate.HasValue )
                {
                    drt = this.endDate.SelectedDate;
                }
                else
                {
                    //set to today
                    drt = DateTime.Today;
                }

                string timeRnd = this.endTimeCombo.Text;

                if (timeRnd != string.Empty)
                {
                    try
                    {
                        DateTime dt;

                        if (DateTime.TryParse(timeRnd, out dt))
                        {


                            TimeSpan timeRounded = dt.TimeOfDay;

                            // The date comes from drt, so a cleared picker gives today at the
                            // chosen time.
                            dt = drt.Value.Add(timeRounded);

                            drt = dt;
                        }
                        else
                        {
                            drt = null;

                        }


                    }

                    catch (Exception)
                    {
                        drt = null;

                    }

                }

                return drt;
            }
        }

        /// <summary>
        /// Keeps the start before the end when the end time changes.
        /// </summary>
        private void EndTimeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
                // An end at index 0 (00:00) is taken as midnight closing the previous day. The
                // start moves to the day before the end date at index Count - 2 (46, 23:00), one
                // hour earlier.
                if (this.endTimeCombo.SelectedIndex == 0)
                {
                    // Both start handlers are detached while the start is set, so neither one
                    // pushes the end back.
                    this.startDate.SelectedDateChanged -= this.StartDate_SelectedDateChanged;

                    this.startDate.SelectedDate = this.endDate.SelectedDate?.AddDays(-1);

                    this.startDate.SelectedDateChanged += this.StartDate_SelectedDateChanged;


                    this.startTimeCombo.SelectionChanged -= this.StartTimeCombo_SelectionChanged;

                    this.startTimeCombo.SelectedIndex = this.startTimeCombo.Items.Count - 2;

                    this.startTimeCombo.SelectionChanged += this.StartTimeCombo_SelectionChanged;
                }
                else if ((this.startDate.SelectedDate == this.endDate.SelectedDate) &&
                    this.startTimeCombo.SelectedIndex >= this.endTimeCombo.SelectedIndex)
                {
                    // Reached only when both dates are equal and the start is not before the end;
                    // an end on a later day is left as it is. Detached so this correction does not
                    // run StartTimeCombo_SelectionChanged.
                    this.startTimeCombo.SelectionChanged -= this.StartTimeCombo_SelectionChanged;
                    // Keeps the start one hour (two half-hour slots) before the end on the same
                    // day. An end index of 1 gives the first slot, midnight.
                    this.startTimeCombo.SelectedIndex = Math.Max(this.endTimeCombo.SelectedIndex - 2, 0);
                    this.startTimeCombo.SelectionChanged += this.StartTimeCombo_SelectionChanged;
                }
         }

        /// <summary>
        /// Keeps the end after the start when the start time changes.
        /// </summary>
        private void StartTimeCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // True for start indices up to 45 (22:30), which leave room for an end two slots later
            // on the same day.
            if (this.startTimeCombo.SelectedIndex + 2 < this.endTimeCombo.Items.Count)
            {
                // On the same day, an end at or before the new start is pushed to one hour after
                // it: start 20 (10:00) gives end 22 (11:00). In every other case the end is kept.
                if ((this.startDate.SelectedDate == this.endDate.SelectedDate) &&
                  this.startTimeCombo.SelectedIndex >= this.endTimeCombo.SelectedIndex)
                {
                    // Detached so that EndTimeCombo_SelectionChanged does not move the start
                    // again.
                    this.endTimeCombo.SelectionChanged -= this.EndTimeCombo_SelectionChanged;
                    this.endTimeCombo.SelectedIndex = this.startTimeCombo.SelectedIndex + 2;
                    this.endTimeCombo.SelectionChanged += this.EndTimeCombo_SelectionChanged;
                }
            }
            else
            {
                // A start at 23:00 or 23:30 cannot end an hour later on the same day, so the end
                // moves to the next day at 00:30, which is 90 or 60 minutes after the start.
                this.endDate.SelectedDateChanged -= this.EndDate_SelectedDateChanged;

                // The end goes to the day after the start date, however often this branch runs.
                this.endDate.SelectedDate = this.startDate.SelectedDate?.AddDays(1);

                this.endDate.SelectedDateChanged += this.EndDate_SelectedDateChanged;

                this.endTimeCombo.SelectionChanged -= this.EndTimeCombo_SelectionChanged;

                this.endTimeCombo.SelectedIndex = 1;

                this.endTimeCombo.SelectionChanged += this.EndTimeCombo_SelectionChanged;
            }
        }


        public string Location { get => location.Text;}

        /// <summary>
        /// An indeterminate check box (IsChecked null) counts as not private.
        /// </summary>
        public bool Private
        {
            get {
                if (privateCheck.IsChecked != null && privateCheck.IsChecked.HasValue)
                {
                    return privateCheck.IsChecked.Value ;
                }

                return false; 
            }
        }

        /// <summary>
        /// Null when nothing is selected, because the cast uses as.
        /// </summary>
        public ActivityType ChosenActivityType { get => typeCombo.SelectedItem as ActivityType;}

        public string Regarding { get => regarding.Text;}

        public string Details { get => details.Text; }

        /// <summary>
        /// Opens the contacts dialog seeded with the current invitees. Its SelectedContacts replace
        /// Invitees and refresh the label only when it returns true; otherwise the previous list
        /// stays.
        /// </summary>
        public void ChooseAttendees(object sender, EventArgs ea)
        {
            AttachContacts attachDialog = new AttachContacts();

            if (this.Invitees != null && Invitees.Count > 0)
            {
                attachDialog.seededContacts = this.Invitees;
            }

            bool? result = attachDialog.ShowDialog();

            if ((result.HasValue) &&
                result.Value)
            {
                //Get the attendees

                this.Invitees = attachDialog.SelectedContacts;

                this.SetInvitees(); 


            }
        }

        /// <summary>
        /// Shows the names (Item1) in list order, joined by ", ".
        /// </summary>
        private void SetInvitees()
        {
            short counter = (short)(Invitees.Count - 1);

            StringBuilder inviteesStr = new StringBuilder();

            foreach (Tuple<string, string> inviteeTpl in Invitees)
            {

                inviteesStr.Append(inviteeTpl.Item1);

                // The counter starts at Count - 1 and is tested before it drops, so for three
                // names the tests see 2, 1 and 0 and only the first two names get a separator.
                if (counter-- > 0)
                {
                    inviteesStr.Append(", ");
                }
            }

            this.invitees.Content = inviteesStr.ToString();

        }

        /// <summary>
        /// Gets the selected attendees
        /// </summary>
        public List<EmbeddedActivityContact> ActivityContacts
        {
            // Builds a new list on each read, mapping Item1 to DisplayName and Item2 to Id. With
            // no invitees the list is empty, never null.
            get
            {
                List<EmbeddedActivityContact> attList = new List<EmbeddedActivityContact>();

                if (this.Invitees != null && this.Invitees.Count > 0)
                {
                    foreach (Tuple<string, string> inviteeTpl in this.Invitees)
                    {
                        EmbeddedActivityContact inviteeCt = new EmbeddedActivityContact();

                        inviteeCt.DisplayName = inviteeTpl.Item1;

                        inviteeCt.Id = inviteeTpl.Item2;

                        attList.Add(inviteeCt);

                    }
                }

                return attList;
            }
        }

        public void CancelClick(object sender, EventArgs ea)
        {
            // Setting DialogResult on the modal dialog closes it and makes ShowDialog return
            // false.
            this.DialogResult = false;
            
        }

        public void AddActivityClick(object sender, EventArgs ea)
        {
            // Accepts only when the invitees label shows text, so at least one invitee with a
            // non-empty name is needed. Otherwise a message is shown and the dialog stays open.
            if  (! String.IsNullOrEmpty(this.invitees.Content != null ? this.invitees.Content.ToString() : string.Empty))
            {
                 // Closes the dialog so that ShowDialog returns true, and the caller then reads
                 // the properties above.
                 this.DialogResult = true;
            }
            else
            {
                MessageBox.Show(Properties.Resources.NoContactsSelectedMsg);
            }
            
        }

    }
}
