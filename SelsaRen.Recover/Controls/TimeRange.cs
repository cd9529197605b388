/*
 * Wizard page where the user picks when data was lost: the last N hours, a From/To period whose
 * bounds can each be switched off, or unknown. Initialize loads the choice from Model.Project into
 * the controls. ValidateAndSaveData runs CheckCorrectness and, only if it passes, writes the
 * choice back. An unchecked bound is stored as DateTime.MinValue or DateTime.MaxValue, and
 * Initialize reads those same values back as unchecked. One handler, attached to all three mode
 * radios and both bound checkboxes, keeps the enabled state of the inputs in step with the current
 * choice.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Properties;
using SelsaRen.Common.UI.Forms;

namespace SelsaRen.Recover.Controls
{
    /// <summary>
    /// Window for selecting time range
    /// </summary>
    public class TimeRange : WizardBase
    {
        private IContainer components;
        private DevExpress.XtraLayout.LayoutControl lcMain;
        private DevExpress.XtraLayout.LayoutControlGroup layoutControlGroup1;
        /// <summary>
        /// chkTo and chkFrom decide whether each end of the period is applied; the calendars beside
        /// them are only editable while their box is checked.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit chkTo;
        private DevExpress.XtraEditors.CheckEdit chkFrom;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem7;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem8;
        private DevExpress.XtraEditors.DateEdit calendarTo;
        private DevExpress.XtraEditors.DateEdit calendarFrom;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem11;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem10;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem2;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem3;
        /// <summary>
        /// These three CheckEdits share RadioGroupIndex 1, so checking one unchecks the others;
        /// ValidateAndSaveData treats the unknown option as the fallback when neither of the other
        /// two is checked.
        /// </summary>
        private DevExpress.XtraEditors.CheckEdit rbtUnknown;
        private DevExpress.XtraEditors.CheckEdit rbtPeriod;
        private DevExpress.XtraEditors.CheckEdit rbLast;
        private DevExpress.XtraLayout.LayoutControlItem layoutControlItem5;
        private DevExpress.XtraLayout.LayoutControlItem layoutUnknown;
        private DevExpress.XtraLayout.LayoutControlItem layoutLast;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem1;
        /// <summary>
        /// Integer spinner limited to 1..100000 hours, starting at 24.
        /// </summary>
        private DevExpress.XtraEditors.SpinEdit udLastNHours;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem4;
        private DevExpress.XtraLayout.LayoutControlItem layoutLastHours;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem5;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem6;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem7;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem8;
        private DevExpress.XtraLayout.EmptySpaceItem emptySpaceItem9;

        /// <summary>
        /// Constructor for the Window for selecting time range
        /// </summary>
        public TimeRange()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Text to display for this wizard between the title and inner controls
        /// </summary>
        public override string HeaderText
        {
            get { return GuiStrings.SpecifyWhenWasTheDataLost; }
        }

        /// <summary>
        /// Validate and save the time range entered
        /// </summary>
        /// <returns>True if successfully Validated and Saved</returns>
        public override bool ValidateAndSaveData()
        {
            if (!CheckCorrectness())
            {
                return false;
            }

            if (rbLast.Checked)
            {
                Model.Project.TimeRangeOption = TimeRangeOption.LastNHours;
                // The spinner is integer-only with a minimum of 1, so the decimal converts to a
                // whole, positive hour count.
                Model.Project.LastNHours = Convert.ToUInt32(udLastNHours.Value);
            }
            else if (rbtPeriod.Checked)
            {
                Model.Project.TimeRangeOption = TimeRangeOption.TimeRange;
                // An unchecked bound is saved as a sentinel that marks an open end. For example,
                // with only From checked, ToTime becomes DateTime.MaxValue and the range has no
                // upper limit.
                Model.Project.FromTime = chkFrom.Checked ? calendarFrom.DateTime : DateTime.MinValue;
                Model.Project.ToTime = chkTo.Checked ? calendarTo.DateTime : DateTime.MaxValue;
            }
            else
            {
                Model.Project.TimeRangeOption = TimeRangeOption.TimeUnknown;
            }

            return true;
        }

        /// <summary>
        /// Initialize TimeRange wizard
        /// </summary>
        protected override void Initialize()
        {
            // The calendars start at yesterday-to-now; they keep this value whenever a bound is
            // unchecked or another mode is chosen, so enabling a bound later offers a sensible
            // default.
            calendarFrom.DateTime = DateTime.Now.AddDays(-1);
            calendarTo.DateTime = DateTime.Now;

            switch (Model.Project.TimeRangeOption)
            {
                case TimeRangeOption.LastNHours:
                    // Checking the radio raises CheckedChanged, so the enable/disable handler runs
                    // as part of loading the state.
                    rbLast.Checked = true;
                    SetUdTimeSpan(udLastNHours, (int)Model.Project.LastNHours);
                    break;

                case TimeRangeOption.TimeRange:
                    // The period radio is checked before the bound checkboxes, so when their
                    // CheckedChanged fires, the handler already sees period mode and enables the
                    // matching calendars.
                    rbtPeriod.Checked = true;

                    chkFrom.Checked = Model.Project.FromTime != DateTime.MinValue;
                    if (chkFrom.Checked)
                    {
                        calendarFrom.DateTime = Model.Project.FromTime;
                    }

                    chkTo.Checked = Model.Project.ToTime != DateTime.MaxValue;
                    if (chkTo.Checked)
                    {
                        calendarTo.DateTime = Model.Project.ToTime;
                    }

                    break;

                case TimeRangeOption.TimeUnknown:
                    rbtUnknown.Checked = true;
                    break;
            }
        }

        /// <summary>
        /// Checks the correctness of data entered
        /// </summary>
        /// <returns>True if content is valid</returns>
        private bool CheckCorrectness()
        {
            // Only a period with both bounds active can fail. Equal times pass, and a one-sided
            // range always passes. For example, From 10:00 and To 09:00 on the same day shows the
            // warning.
            if (rbtPeriod.Checked && chkFrom.Checked && chkTo.Checked && calendarFrom.DateTime > calendarTo.DateTime)
            {
                MetroMessage.Warning(Parent, GuiStrings.TimeRangeFilterValidationMessage, MessageBoxButtons.OK);
                // Returning false here stops ValidateAndSaveData before any Model write, so the
                // project keeps its previous time settings.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Event for checked state change
        /// Enable/disable manual entries (time interval and calendars) depending on user choice
        /// </summary>
        private void rbtPeriod_CheckedChanged(object sender, EventArgs e)
        {
            // The state is recomputed from all checkboxes rather than from sender, because this
            // handler serves all five CheckedChanged events. A calendar needs both period mode and
            // its own checkbox to be enabled.
            udLastNHours.Enabled = rbLast.Checked;
            chkTo.Enabled = rbtPeriod.Checked;
            chkFrom.Enabled = rbtPeriod.Checked;
            calendarFrom.Enabled = rbtPeriod.Checked && chkFrom.Checked;
            calendarTo.Enabled = rbtPeriod.Checked && chkTo.Checked;
        }

        /// <summary>
        /// Inner time interval controll value setter
        /// </summary>
        /// <param name="control">Time interval control to manipuliate</param>
        /// <param name="value">Value of the control</param>
        private void SetUdTimeSpan(SpinEdit control, int value)
        {
            //Check value boundaries
            if (value < control.Properties.MinValue || value > control.Properties.MaxValue)
            {
                // Any value outside the control's range shows 24 instead, including 0 from a
                // project where the hours were never set.
                value = 24;
            }

            control.Value = value;
        }

        /// <summary>
        ///  Releases the unmanaged resources used by the WizardBase and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The owned components are released before the base class disposes the rest of the
            // control.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls. The BeginInit/EndInit and Suspend/ResumeLayout pairs
        /// defer updates until every property is set. The CheckedChanged handlers are attached
        /// here, so later state changes made in Initialize reach rbtPeriod_CheckedChanged.
        /// </summary>
        private void InitializeComponent()
        {
            lcMain = new DevExpress.XtraLayout.LayoutControl();
            udLastNHours = new DevExpress.XtraEditors.SpinEdit();
            rbtUnknown = new DevExpress.XtraEditors.CheckEdit();
            rbtPeriod = new DevExpress.XtraEditors.CheckEdit();
            rbLast = new DevExpress.XtraEditors.CheckEdit();
            calendarTo = new DevExpress.XtraEditors.DateEdit();
            calendarFrom = new DevExpress.XtraEditors.DateEdit();
            chkTo = new DevExpress.XtraEditors.CheckEdit();
            chkFrom = new DevExpress.XtraEditors.CheckEdit();
            layoutControlGroup1 = new DevExpress.XtraLayout.LayoutControlGroup();
            layoutControlItem10 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem7 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem8 = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem11 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem2 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem3 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutUnknown = new DevExpress.XtraLayout.LayoutControlItem();
            layoutLast = new DevExpress.XtraLayout.LayoutControlItem();
            layoutControlItem5 = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem1 = new DevExpress.XtraLayout.EmptySpaceItem();
            layoutLastHours = new DevExpress.XtraLayout.LayoutControlItem();
            emptySpaceItem4 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem5 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem6 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem7 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem8 = new DevExpress.XtraLayout.EmptySpaceItem();
            emptySpaceItem9 = new DevExpress.XtraLayout.EmptySpaceItem();
            ((ISupportInitialize)lcMain).BeginInit();
            lcMain.SuspendLayout();
            ((ISupportInitialize)udLastNHours.Properties).BeginInit();
            ((ISupportInitialize)rbtUnknown.Properties).BeginInit();
            ((ISupportInitialize)rbtPeriod.Properties).BeginInit();
            ((ISupportInitialize)rbLast.Properties).BeginInit();
            ((ISupportInitialize)calendarTo.Properties.CalendarTimeProperties).BeginInit();
            ((ISupportInitialize)calendarTo.Properties).BeginInit();
            ((ISupportInitialize)calendarFrom.Properties.CalendarTimeProperties).BeginInit();
            ((ISupportInitialize)calendarFrom.Properties).BeginInit();
            ((ISupportInitialize)chkTo.Properties).BeginInit();
            ((ISupportInitialize)chkFrom.Properties).BeginInit();
            ((ISupportInitialize)layoutControlGroup1).BeginInit();
            ((ISupportInitialize)layoutControlItem10).BeginInit();
            ((ISupportInitialize)layoutControlItem7).BeginInit();
            ((ISupportInitialize)layoutControlItem8).BeginInit();
            ((ISupportInitialize)layoutControlItem11).BeginInit();
            ((ISupportInitialize)emptySpaceItem2).BeginInit();
            ((ISupportInitialize)emptySpaceItem3).BeginInit();
            ((ISupportInitialize)layoutUnknown).BeginInit();
            ((ISupportInitialize)layoutLast).BeginInit();
            ((ISupportInitialize)layoutControlItem5).BeginInit();
            ((ISupportInitialize)emptySpaceItem1).BeginInit();
            ((ISupportInitialize)layoutLastHours).BeginInit();
            ((ISupportInitialize)emptySpaceItem4).BeginInit();
            ((ISupportInitialize)emptySpaceItem5).BeginInit();
            ((ISupportInitialize)emptySpaceItem6).BeginInit();
            ((ISupportInitialize)emptySpaceItem7).BeginInit();
            ((ISupportInitialize)emptySpaceItem8).BeginInit();
            ((ISupportInitialize)emptySpaceItem9).BeginInit();
            SuspendLayout();
            // 
            // lcMain
            // 
            lcMain.AllowCustomization = false;
            lcMain.Controls.Add(udLastNHours);
            lcMain.Controls.Add(rbtUnknown);
            lcMain.Controls.Add(rbtPeriod);
            lcMain.Controls.Add(rbLast);
            lcMain.Controls.Add(calendarTo);
            lcMain.Controls.Add(calendarFrom);
            lcMain.Controls.Add(chkTo);
            lcMain.Controls.Add(chkFrom);
            lcMain.Dock = DockStyle.Fill;
            lcMain.Location = new System.Drawing.Point(0, 0);
            lcMain.Name = "lcMain";
            lcMain.Root = layoutControlGroup1;
            lcMain.Size = new System.Drawing.Size(522, 310);
            lcMain.TabIndex = 0;
            lcMain.Text = "layoutControl1";
            // 
            // udLastNHours
            // 
            udLastNHours.EditValue = new decimal(new int[] { 24, 0, 0, 0 });
            udLastNHours.Location = new System.Drawing.Point(58, 32);
            udLastNHours.Name = "udLastNHours";
            udLastNHours.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            udLastNHours.Properties.IsFloatValue = false;
            udLastNHours.Properties.Mask.EditMask = "N00";
            udLastNHours.Properties.MaxValue = new decimal(new int[] { 100000, 0, 0, 0 });
            udLastNHours.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            udLastNHours.Size = new System.Drawing.Size(55, 20);
            udLastNHours.StyleController = lcMain;
            udLastNHours.TabIndex = 21;
            // 
            // rbtUnknown
            // 
            rbtUnknown.AutoSizeInLayoutControl = true;
            rbtUnknown.Location = new System.Drawing.Point(12, 167);
            rbtUnknown.Name = "rbtUnknown";
            rbtUnknown.Properties.Caption = "Date and time are unknown";
            rbtUnknown.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            rbtUnknown.Properties.RadioGroupIndex = 1;
            rbtUnknown.Size = new System.Drawing.Size(264, 19);
            rbtUnknown.StyleController = lcMain;
            rbtUnknown.TabIndex = 20;
            rbtUnknown.TabStop = false;
            rbtUnknown.CheckedChanged += new EventHandler(rbtPeriod_CheckedChanged);
            // 
            // rbtPeriod
            // 
            rbtPeriod.AutoSizeInLayoutControl = true;
            rbtPeriod.Location = new System.Drawing.Point(12, 76);
            rbtPeriod.Name = "rbtPeriod";
            rbtPeriod.Properties.Caption = "During this period of time:";
            rbtPeriod.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            rbtPeriod.Properties.RadioGroupIndex = 1;
            rbtPeriod.Size = new System.Drawing.Size(264, 19);
            rbtPeriod.StyleController = lcMain;
            rbtPeriod.TabIndex = 19;
            rbtPeriod.TabStop = false;
            rbtPeriod.CheckedChanged += new EventHandler(rbtPeriod_CheckedChanged);
            // 
            // rbLast
            // 
            rbLast.AutoSizeInLayoutControl = true;
            rbLast.Location = new System.Drawing.Point(12, 32);
            rbLast.Name = "rbLast";
            rbLast.Properties.Caption = "Last";
            rbLast.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
            rbLast.Properties.RadioGroupIndex = 1;
            rbLast.Size = new System.Drawing.Size(42, 19);
            rbLast.StyleController = lcMain;
            rbLast.TabIndex = 15;
            rbLast.TabStop = false;
            rbLast.CheckedChanged += new EventHandler(rbtPeriod_CheckedChanged);
            // 
            // calendarTo
            // 
            calendarTo.EditValue = new DateTime(2016, 1, 1, 0, 0, 0, 0);
            calendarTo.Location = new System.Drawing.Point(86, 123);
            calendarTo.Name = "calendarTo";
            calendarTo.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            calendarTo.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            calendarTo.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            calendarTo.Properties.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
            calendarTo.Properties.Mask.EditMask = "M/d/yyyy hh:mm:ss.fff tt";
            calendarTo.Properties.Mask.UseMaskAsDisplayFormat = true;
            calendarTo.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            calendarTo.Size = new System.Drawing.Size(171, 20);
            calendarTo.StyleController = lcMain;
            calendarTo.TabIndex = 14;
            // 
            // calendarFrom
            // 
            calendarFrom.EditValue = new DateTime(2016, 1, 1, 0, 0, 0, 0);
            calendarFrom.Location = new System.Drawing.Point(86, 99);
            calendarFrom.Name = "calendarFrom";
            calendarFrom.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            calendarFrom.Properties.CalendarTimeEditing = DevExpress.Utils.DefaultBoolean.True;
            calendarFrom.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            calendarFrom.Properties.CalendarView = DevExpress.XtraEditors.Repository.CalendarView.Classic;
            calendarFrom.Properties.Mask.EditMask = "M/d/yyyy hh:mm:ss.fff tt";
            calendarFrom.Properties.Mask.UseMaskAsDisplayFormat = true;
            calendarFrom.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.True;
            calendarFrom.Size = new System.Drawing.Size(171, 20);
            calendarFrom.StyleController = lcMain;
            calendarFrom.TabIndex = 13;
            // 
            // chkTo
            // 
            chkTo.Location = new System.Drawing.Point(32, 123);
            chkTo.Name = "chkTo";
            chkTo.Properties.Caption = "To:";
            chkTo.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
            chkTo.Size = new System.Drawing.Size(50, 19);
            chkTo.StyleController = lcMain;
            chkTo.TabIndex = 11;
            chkTo.CheckedChanged += new EventHandler(rbtPeriod_CheckedChanged);
            // 
            // chkFrom
            // 
            chkFrom.Location = new System.Drawing.Point(32, 99);
            chkFrom.Name = "chkFrom";
            chkFrom.Properties.Caption = "From:";
            chkFrom.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Far;
            chkFrom.Size = new System.Drawing.Size(50, 19);
            chkFrom.StyleController = lcMain;
            chkFrom.TabIndex = 10;
            chkFrom.CheckedChanged += new EventHandler(rbtPeriod_CheckedChanged);
            // 
            // layoutControlGroup1
            // 
            layoutControlGroup1.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
            layoutControlGroup1.GroupBordersVisible = false;
            layoutControlGroup1.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
                layoutControlItem10,
                layoutControlItem7,
                layoutControlItem8,
                layoutControlItem11,
                emptySpaceItem2,
                emptySpaceItem3,
                layoutUnknown,
                layoutLast,
                layoutControlItem5,
                emptySpaceItem1,
                layoutLastHours,
                emptySpaceItem4,
                emptySpaceItem5,
                emptySpaceItem6,
                emptySpaceItem7,
                emptySpaceItem8,
                emptySpaceItem9});
            layoutControlGroup1.Location = new System.Drawing.Point(0, 0);
            layoutControlGroup1.Name = "layoutControlGroup1";
            layoutControlGroup1.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            layoutControlGroup1.Size = new System.Drawing.Size(522, 310);
            layoutControlGroup1.TextVisible = false;
            // 
            // layoutControlItem10
            // 
            layoutControlItem10.Control = calendarFrom;
            layoutControlItem10.Location = new System.Drawing.Point(84, 97);
            layoutControlItem10.Name = "layoutControlItem10";
            layoutControlItem10.Size = new System.Drawing.Size(175, 24);
            layoutControlItem10.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem10.TextVisible = false;
            // 
            // layoutControlItem7
            // 
            layoutControlItem7.Control = chkFrom;
            layoutControlItem7.Location = new System.Drawing.Point(30, 97);
            layoutControlItem7.Name = "layoutControlItem7";
            layoutControlItem7.Size = new System.Drawing.Size(54, 24);
            layoutControlItem7.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem7.TextVisible = false;
            // 
            // layoutControlItem8
            // 
            layoutControlItem8.Control = chkTo;
            layoutControlItem8.Location = new System.Drawing.Point(30, 121);
            layoutControlItem8.Name = "layoutControlItem8";
            layoutControlItem8.Size = new System.Drawing.Size(54, 24);
            layoutControlItem8.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem8.TextVisible = false;
            // 
            // layoutControlItem11
            // 
            layoutControlItem11.Control = calendarTo;
            layoutControlItem11.Location = new System.Drawing.Point(84, 121);
            layoutControlItem11.Name = "layoutControlItem11";
            layoutControlItem11.Size = new System.Drawing.Size(175, 24);
            layoutControlItem11.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem11.TextVisible = false;
            // 
            // emptySpaceItem2
            // 
            emptySpaceItem2.AllowHotTrack = false;
            emptySpaceItem2.Location = new System.Drawing.Point(259, 97);
            emptySpaceItem2.Name = "emptySpaceItem2";
            emptySpaceItem2.Size = new System.Drawing.Size(19, 48);
            emptySpaceItem2.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem3
            // 
            emptySpaceItem3.AllowHotTrack = false;
            emptySpaceItem3.Location = new System.Drawing.Point(10, 97);
            emptySpaceItem3.MaxSize = new System.Drawing.Size(20, 0);
            emptySpaceItem3.MinSize = new System.Drawing.Size(20, 10);
            emptySpaceItem3.Name = "emptySpaceItem3";
            emptySpaceItem3.Size = new System.Drawing.Size(20, 48);
            emptySpaceItem3.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem3.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutUnknown
            // 
            layoutUnknown.Control = rbtUnknown;
            layoutUnknown.Location = new System.Drawing.Point(10, 165);
            layoutUnknown.MaxSize = new System.Drawing.Size(0, 23);
            layoutUnknown.MinSize = new System.Drawing.Size(158, 23);
            layoutUnknown.Name = "layoutUnknown";
            layoutUnknown.Size = new System.Drawing.Size(268, 23);
            layoutUnknown.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutUnknown.TextSize = new System.Drawing.Size(0, 0);
            layoutUnknown.TextVisible = false;
            // 
            // layoutLast
            // 
            layoutLast.Control = rbLast;
            layoutLast.Location = new System.Drawing.Point(10, 30);
            layoutLast.Name = "layoutLast";
            layoutLast.Size = new System.Drawing.Size(46, 24);
            layoutLast.TextSize = new System.Drawing.Size(0, 0);
            layoutLast.TextVisible = false;
            // 
            // layoutControlItem5
            // 
            layoutControlItem5.Control = rbtPeriod;
            layoutControlItem5.Location = new System.Drawing.Point(10, 74);
            layoutControlItem5.MaxSize = new System.Drawing.Size(0, 23);
            layoutControlItem5.MinSize = new System.Drawing.Size(150, 23);
            layoutControlItem5.Name = "layoutControlItem5";
            layoutControlItem5.Size = new System.Drawing.Size(268, 23);
            layoutControlItem5.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutControlItem5.TextSize = new System.Drawing.Size(0, 0);
            layoutControlItem5.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            emptySpaceItem1.AllowHotTrack = false;
            emptySpaceItem1.Location = new System.Drawing.Point(10, 188);
            emptySpaceItem1.MaxSize = new System.Drawing.Size(268, 0);
            emptySpaceItem1.MinSize = new System.Drawing.Size(268, 10);
            emptySpaceItem1.Name = "emptySpaceItem1";
            emptySpaceItem1.Size = new System.Drawing.Size(268, 122);
            emptySpaceItem1.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem1.TextSize = new System.Drawing.Size(0, 0);
            // 
            // layoutLastHours
            // 
            layoutLastHours.Control = udLastNHours;
            layoutLastHours.Location = new System.Drawing.Point(56, 30);
            layoutLastHours.MaxSize = new System.Drawing.Size(97, 24);
            layoutLastHours.MinSize = new System.Drawing.Size(97, 24);
            layoutLastHours.Name = "layoutLastHours";
            layoutLastHours.Size = new System.Drawing.Size(97, 24);
            layoutLastHours.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            layoutLastHours.Text = "hour(s)";
            layoutLastHours.TextLocation = DevExpress.Utils.Locations.Right;
            layoutLastHours.TextSize = new System.Drawing.Size(35, 13);
            // 
            // emptySpaceItem4
            // 
            emptySpaceItem4.AllowHotTrack = false;
            emptySpaceItem4.Location = new System.Drawing.Point(153, 30);
            emptySpaceItem4.Name = "emptySpaceItem4";
            emptySpaceItem4.Size = new System.Drawing.Size(125, 24);
            emptySpaceItem4.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem5
            // 
            emptySpaceItem5.AllowHotTrack = false;
            emptySpaceItem5.Location = new System.Drawing.Point(10, 0);
            emptySpaceItem5.Name = "emptySpaceItem5";
            emptySpaceItem5.Size = new System.Drawing.Size(268, 30);
            emptySpaceItem5.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem6
            // 
            emptySpaceItem6.AllowHotTrack = false;
            emptySpaceItem6.Location = new System.Drawing.Point(0, 0);
            emptySpaceItem6.MaxSize = new System.Drawing.Size(10, 0);
            emptySpaceItem6.MinSize = new System.Drawing.Size(10, 10);
            emptySpaceItem6.Name = "emptySpaceItem6";
            emptySpaceItem6.Size = new System.Drawing.Size(10, 310);
            emptySpaceItem6.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem6.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem7
            // 
            emptySpaceItem7.AllowHotTrack = false;
            emptySpaceItem7.Location = new System.Drawing.Point(278, 0);
            emptySpaceItem7.MinSize = new System.Drawing.Size(104, 24);
            emptySpaceItem7.Name = "emptySpaceItem7";
            emptySpaceItem7.Size = new System.Drawing.Size(244, 310);
            emptySpaceItem7.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem7.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem8
            // 
            emptySpaceItem8.AllowHotTrack = false;
            emptySpaceItem8.Location = new System.Drawing.Point(10, 54);
            emptySpaceItem8.MaxSize = new System.Drawing.Size(0, 20);
            emptySpaceItem8.MinSize = new System.Drawing.Size(10, 20);
            emptySpaceItem8.Name = "emptySpaceItem8";
            emptySpaceItem8.Size = new System.Drawing.Size(268, 20);
            emptySpaceItem8.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem8.TextSize = new System.Drawing.Size(0, 0);
            // 
            // emptySpaceItem9
            // 
            emptySpaceItem9.AllowHotTrack = false;
            emptySpaceItem9.Location = new System.Drawing.Point(10, 145);
            emptySpaceItem9.MaxSize = new System.Drawing.Size(0, 20);
            emptySpaceItem9.MinSize = new System.Drawing.Size(10, 20);
            emptySpaceItem9.Name = "emptySpaceItem9";
            emptySpaceItem9.Size = new System.Drawing.Size(268, 20);
            emptySpaceItem9.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            emptySpaceItem9.TextSize = new System.Drawing.Size(0, 0);
            // 
            // TimeRange
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(lcMain);
            Name = "TimeRange";
            Size = new System.Drawing.Size(522, 310);
            ((ISupportInitialize)lcMain).EndInit();
            lcMain.ResumeLayout(false);
            ((ISupportInitialize)udLastNHours.Properties).EndInit();
            ((ISupportInitialize)rbtUnknown.Properties).EndInit();
            ((ISupportInitialize)rbtPeriod.Properties).EndInit();
            ((ISupportInitialize)rbLast.Properties).EndInit();
            ((ISupportInitialize)calendarTo.Properties.CalendarTimeProperties).EndInit();
            ((ISupportInitialize)calendarTo.Properties).EndInit();
            ((ISupportInitialize)calendarFrom.Properties.CalendarTimeProperties).EndInit();
            ((ISupportInitialize)calendarFrom.Properties).EndInit();
            ((ISupportInitialize)chkTo.Properties).EndInit();
            ((ISupportInitialize)chkFrom.Properties).EndInit();
            ((ISupportInitialize)layoutControlGroup1).EndInit();
            ((ISupportInitialize)layoutControlItem10).EndInit();
            ((ISupportInitialize)layoutControlItem7).EndInit();
            ((ISupportInitialize)layoutControlItem8).EndInit();
            ((ISupportInitialize)layoutControlItem11).EndInit();
            ((ISupportInitialize)emptySpaceItem2).EndInit();
            ((ISupportInitialize)emptySpaceItem3).EndInit();
            ((ISupportInitialize)layoutUnknown).EndInit();
            ((ISupportInitialize)layoutLast).EndInit();
            ((ISupportInitialize)layoutControlItem5).EndInit();
            ((ISupportInitialize)emptySpaceItem1).EndInit();
            ((ISupportInitialize)layoutLastHours).EndInit();
            ((ISupportInitialize)emptySpaceItem4).EndInit();
            ((ISupportInitialize)emptySpaceItem5).EndInit();
            ((ISupportInitialize)emptySpaceItem6).EndInit();
            ((ISupportInitialize)emptySpaceItem7).EndInit();
            ((ISupportInitialize)emptySpaceItem8).EndInit();
            ((ISupportInitialize)emptySpaceItem9).EndInit();
            ResumeLayout(false);
        }
    }
}
