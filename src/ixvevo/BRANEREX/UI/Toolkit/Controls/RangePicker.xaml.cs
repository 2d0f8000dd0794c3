/*
 * Lets the user choose a begin and an end date. Each date is shown on a button through
 * MakeDatePretty and picked in a DatePicker inside a popup below its column. Pressing a button
 * opens its popup and calls the picker's Init, and whenever that popup closes, its Closed handler
 * calls Uninit. The two dates are independent dependency properties that default to today.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    public partial class RangePicker : UserControl
    {
        #region Dependency Properties

        // Register a DependencyProperty with the specified property name,
        // property type, owner type, and property metadata. The method returns a
        // DependencyProperty identifier that should be stored in a public static readonly field.

        /// <summary>
        /// identifies the BeginDate dependency property
        /// </summary>
        public static readonly DependencyProperty BeginDateProperty =
            DependencyProperty.Register("BeginDate", typeof(DateTime), typeof(RangePicker),
            new PropertyMetadata(DateTime.Today, new PropertyChangedCallback(OnBeginDateChanged)));
        
        /// <summary>
        /// identifies the EndDate dependency property
        /// </summary>
        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register("EndDate", typeof(DateTime), typeof(RangePicker),
            new PropertyMetadata(DateTime.Today, new PropertyChangedCallback(OnEndDateChanged)));
        
        /// <summary>
        /// Gets or sets the begindate of the control
        /// </summary>
        public DateTime BeginDate
        {
            get { return (DateTime)GetValue(BeginDateProperty); }
            set { SetValue(BeginDateProperty, value); }
        }

        /// <summary>
        /// Handles changes to the begindate
        /// </summary>
        /// <param name="d">DepedencyObject that triggered the event</param>
        /// <param name="e">EventArgs for the changed event</param>
        private static void OnBeginDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangePicker rp = d as RangePicker;

            // new DateTime(1,1,1) is the default DateTime value, and it is replaced with today.
            // The assignment re-enters this callback, which then finds a real date and stops.
            if(rp.BeginDate.Equals(new DateTime(1,1,1)))
            {
                rp.BeginDate = DateTime.Today;
            }
        }

         /// <summary>
        /// Gets or sets the enddate of the control
        /// </summary>
        public DateTime EndDate
        {
            get { return (DateTime)GetValue(EndDateProperty); }
            set { SetValue(EndDateProperty, value); }
        }

        /// <summary>
        /// Handles changes to the enddate
        /// </summary>
        /// <param name="d">DepedencyObject that triggered the event</param>
        /// <param name="e">EventArgs for the changed event</param>
        private static void OnEndDateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangePicker rp = d as RangePicker;

            // Same rule as for BeginDate.
            if (rp.EndDate.Equals(new DateTime(1, 1, 1)))
            {
                rp.EndDate = DateTime.Today;
            }
        }
        #endregion

        #region Constructors

        public RangePicker()
        {
            InitializeComponent();

            // The popups use Placement Bottom in the XAML; targeting the stack panels puts each
            // calendar under its own button.
            BeginDatePopup.PlacementTarget = BeginSP;
            EndDatePopup.PlacementTarget = EndSP;
        }
        #endregion

        #region RoutedEvent Handlers

        private void HandleShowStartDatePicker(object sender, EventArgs e)
        {

            BeginDatePopup.IsOpen = true;
            // Every click calls Init again; the matching Uninit runs through the popup's Closed
            // handler.
            BeginDatePicker.Init();
        }

        private void HandleShowEndDatePicker(object sender, EventArgs e)
        {
            EndDatePopup.IsOpen = true;
            EndDatePicker.Init();
        }

        public void HandleBeginDatePopupClosed(object sender, EventArgs e)
        {
            // Runs each time IsOpen turns false, including through HandleBeginPickerClose, pairing
            // with the Init done on opening.
            BeginDatePicker.Uninit();
        }

        public void HandleEndDatePopupClosed(object sender, EventArgs e)
        {
            EndDatePicker.Uninit();
        }

        public void HandleBeginPickerClose(object sender, RoutedEventArgs e)
        {
            // Setting IsOpen to false raises Closed, so HandleBeginDatePopupClosed carries out the
            // Uninit.
            BeginDatePopup.IsOpen = false;
        }

        public void HandleEndPickerClose(object sender, RoutedEventArgs e)
        {
            // Same as HandleBeginPickerClose, for the end popup.
            EndDatePopup.IsOpen = false;
        }
        #endregion
    }
}
