/*
 * A WPF time-of-day picker. Its template supplies a text box, a toggle button, a popup and two
 * grids. Once the template is applied, the control fills the hours grid with 24 buttons and the
 * minutes grid with 12 buttons. Picking an hour replaces the hour of SelectedTime and sets
 * IsMinutesSelectionActive. Picking a minute replaces the minutes, clears that flag and unchecks
 * the toggle button. Closing the popup by any means also unchecks the toggle and clears the flag,
 * and every pick resets the seconds to zero.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IxdeRio.DevTrackingTool.UI.Controls
{
    [TemplatePart (Name = "PART_TbSelectedTime", Type = typeof(TextBox))]
    [TemplatePart(Name = "PART_BtnOpenHoursPopup", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_PopupHours", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_HoursGrid", Type = typeof(Grid))]
    [TemplatePart(Name = "PART_MinutesGrid", Type = typeof(Grid))]
    public class TimePicker : Control
    {
        public const string PickerButtonsStylePropertyName = "PickerButtonsStyle";
        public const string SelectedTimePropertyName = "SelectedTime";
        public const string IsMinutesSelectionActivePropertyName = "IsMinutesSelectionActive";

        private TextBox PART_TbSelectedTime;
        private ToggleButton PART_BtnOpenHoursPopup;
        private Popup PART_PopupHours;
        private Grid PART_HoursGrid;
        private Grid PART_MinutesGrid;

        /// <summary>
        /// Style given to every generated hour and minute button. It is read once, when the buttons
        /// are built, so changing it later does not restyle buttons that already exist.
        /// </summary>
        public static readonly DependencyProperty PickerButtonsStyleProperty = 
            DependencyProperty.Register(PickerButtonsStylePropertyName, typeof(Style), typeof(TimePicker), new FrameworkPropertyMetadata(null));

        /// <summary>
        /// Defaults to midnight; the picker buttons set only its hours and minutes.
        /// </summary>
        public static readonly DependencyProperty SelectedTimeProperty = 
            DependencyProperty.Register(SelectedTimePropertyName, typeof(TimeSpan), typeof(TimePicker), new FrameworkPropertyMetadata(new TimeSpan(0,0,0)));

        /// <summary>
        /// True from an hour pick until the next minute pick or popup close.
        /// </summary>
        public static readonly DependencyProperty IsMinutesSelectionActiveProperty = 
            DependencyProperty.Register(IsMinutesSelectionActivePropertyName, typeof(bool), typeof(TimePicker), new FrameworkPropertyMetadata(false));

        public TimePicker()
            : base()
        {

        }

        static TimePicker()
        {
            // Makes WPF look up this control's default template by the TimePicker type key rather
            // than by Control's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimePicker), new FrameworkPropertyMetadata(typeof(TimePicker)));
        }

        public Style PickerButtonsStyle
        {
            get { return (Style)GetValue(PickerButtonsStyleProperty); }
            set { SetValue(PickerButtonsStyleProperty, value); }
        }

        public TimeSpan SelectedTime
        {
            get { return (TimeSpan)GetValue(SelectedTimeProperty); }
            set { SetValue(SelectedTimeProperty, value); }
        }

        public bool IsMinutesSelectionActive
        {
            get { return (bool)GetValue(IsMinutesSelectionActiveProperty); }
            set { SetValue(IsMinutesSelectionActiveProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // In the designer the parts are not fetched, the popup handler is not attached and no
            // buttons are generated.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Parts are fetched with as, so a template part of the wrong type leaves its field
                // null.
                PART_TbSelectedTime = GetTemplateChild("PART_TbSelectedTime") as TextBox;
                PART_BtnOpenHoursPopup = GetTemplateChild("PART_BtnOpenHoursPopup") as ToggleButton;
                PART_PopupHours = GetTemplateChild("PART_PopupHours") as Popup;
                PART_HoursGrid = GetTemplateChild("PART_HoursGrid") as Grid;
                PART_MinutesGrid = GetTemplateChild("PART_MinutesGrid") as Grid;

                PART_PopupHours.Closed += OnHoursPopupClosed;

                // The grids are filled only after the part fields are assigned, because the
                // loaders add children directly to these grids.
                LoadHoursButtons();
                LoadMinutesButtons();
            }
        }

        private void OnHoursPopupClosed(object sender, EventArgs e)
        {
            PART_BtnOpenHoursPopup.IsChecked = false;
            IsMinutesSelectionActive = false;
        }

        private void OnHourButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Button content is zero-padded text such as "07", which Convert.ToInt32 reads as 7;
            // the current minutes are kept, so 10:45 becomes 07:45:00.
            SelectedTime = new TimeSpan(Convert.ToInt32((sender as Button).Content), this.SelectedTime.Minutes, 0);
            IsMinutesSelectionActive = true;
            // Marking the preview event handled stops any further routing of this mouse-down.
            e.Handled = true;
        }

        private void OnMinuteButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            SelectedTime = new TimeSpan(this.SelectedTime.Hours, Convert.ToInt32((sender as Button).Content), 0);
            IsMinutesSelectionActive = false;
            // Clears the same toggle state that OnHoursPopupClosed resets, which ends the
            // hour-then-minute pick.
            PART_BtnOpenHoursPopup.IsChecked = false;
            e.Handled = true;
        }

        private void LoadHoursButtons()
        {
            // Lays out hours 0 to 23 row by row in a 5 by 5 grid, where cell (i, j) holds i * 5 +
            // j. Row 4 therefore holds 20 to 23, and its fifth cell (24) is skipped by the break.
            for (int i = 0; i < 5; i++)
            {
                int row = i * 5;
                for (int j = 0; j < 5; j++)
                {
                    int value = row + j;
                    if (value > 23)
                    {
                        // The hour value was bigger than 23.
                        break;
                    }
                    string strValue = value.ToString().PadLeft(2, '0');
                    Button hourToSelectButton = new Button();
                    hourToSelectButton.Content = strValue;
                    hourToSelectButton.Style = this.PickerButtonsStyle;
                    hourToSelectButton.PreviewMouseDown += new MouseButtonEventHandler(OnHourButtonPreviewMouseDown);
                    PART_HoursGrid.Children.Add(hourToSelectButton);
                    Grid.SetRow(hourToSelectButton, i);
                    Grid.SetColumn(hourToSelectButton, j);
                }
            }
        }

        private void LoadMinutesButtons()
        {
            // Lays out minutes in 5-minute steps in 3 rows of 4, where cell (i, j) holds i * 20 +
            // j * 5. Row 0 holds 00 to 15, row 1 holds 20 to 35 and row 2 holds 40 to 55.
            for (int i = 0; i < 3; i++)
            {
                int row = i * 20;
                for (int j = 0; j < 4; j++)
                {
                    int value = row + j * 5;
                    string strValue = value.ToString().PadLeft(2, '0');
                    Button minuteToSelectButton = new Button();
                    minuteToSelectButton.Content = strValue;
                    minuteToSelectButton.Style = this.PickerButtonsStyle;
                    minuteToSelectButton.PreviewMouseDown += new MouseButtonEventHandler(OnMinuteButtonPreviewMouseDown);
                    PART_MinutesGrid.Children.Add(minuteToSelectButton);
                    Grid.SetRow(minuteToSelectButton, i);
                    Grid.SetColumn(minuteToSelectButton, j);
                }
            }
        }
    }
}
