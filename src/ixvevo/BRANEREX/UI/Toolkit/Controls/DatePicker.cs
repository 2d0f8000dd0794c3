/*
 * Builds a one-month calendar grid for choosing either the start or the end of a date range. Init
 * copies BeginDate and EndDate into working fields and builds the grid for the month of the
 * endpoint being picked. Clicks in DaysList reach HandleSelectionChange, which moves that
 * endpoint, pushes the other one along if the range would invert, and refreshes the day flags in
 * place; the previous and next buttons rebuild the grid for another month. Done writes the
 * working range back through Uninit and then raises DatePickerClose, while Cancel resets the
 * working range and closes. DateMonthConverter formats the header, and DatePickerDayItem carries
 * the per-day flags that the XAML triggers render.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Animation;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Formats a DateTime as the English month name, a space, then the year, for the calendar
    /// header. The culture argument is ignored, so the names are English in every culture;
    /// ConvertBack returns null, so the binding only works one way.
    /// </summary>
    [ValueConversion(typeof(int), typeof(string))]
    public class DateMonthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string month="";
            // A DateTime's Month is always 1 to 12, so one case always matches.
            switch(((DateTime)value).Month){
            case 1:
                month = "January ";
                break;
            case 2:
                month = "February ";
                break;
            case 3:
                month = "March ";
                break;
            case 4:
                month = "April ";
                break;
            case 5:
                month = "May ";
                break;
            case 6:
                month = "June ";
                break;
            case 7:
                month = "July ";
                break;
            case 8:
                month = "August ";
                break;
            case 9:
                month = "September ";
                break;
            case 10:
                month = "October ";
                break;
            case 11:
                month = "November ";
                break;
            case 12:
                month = "December ";
                break;
            }
            return month+((DateTime)value).Year.ToString();
        }
        public object ConvertBack(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// One cell of the month grid: a fixed Date plus three flags that the XAML style triggers turn
    /// into gray text for other months, a light background for in-range days and a strong highlight
    /// for endpoints. Date is set only through the constructor, while UpdateDayList rewrites the
    /// flags in place.
    /// </summary>
    public class DatePickerDayItem : ContentControl
    {
        public static readonly DependencyProperty IsInRangeProperty =
            DependencyProperty.Register("IsInRange", typeof(Boolean), typeof(DatePickerDayItem), new PropertyMetadata(false));

        public static readonly DependencyProperty IsInCurrentMonthProperty =
            DependencyProperty.Register("IsInCurrentMonth", typeof(Boolean), typeof(DatePickerDayItem), new PropertyMetadata(false));
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(Boolean), typeof(DatePickerDayItem), new PropertyMetadata(false));

        private DateTime _date;


        public DateTime Date
        {
            get
            {
                return this._date;
            }
        }

        public bool IsInRange
        {
            get { return (bool)this.GetValue(DatePickerDayItem.IsInRangeProperty); }
            set { this.SetValue(DatePickerDayItem.IsInRangeProperty, value); }
        }

        public bool IsInCurrentMonth
        {
            get { return (bool)this.GetValue(DatePickerDayItem.IsInCurrentMonthProperty); }
            set { this.SetValue(DatePickerDayItem.IsInCurrentMonthProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)this.GetValue(DatePickerDayItem.IsSelectedProperty); }
            set { this.SetValue(DatePickerDayItem.IsSelectedProperty, value); }
        }

        public DatePickerDayItem(DateTime date, Boolean isInSelectedRange, Boolean isInCurrentMonth, Boolean isSelected)
        {
            this._date = date;
            this.IsInRange = isInSelectedRange;
            this.IsInCurrentMonth = isInCurrentMonth;
            this.IsSelected = isSelected;
        }


    }

    public partial class DatePicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Direct routing means only handlers attached to this DatePicker receive the close
        /// notification; it doesn't bubble.
        /// </summary>
        public static readonly RoutedEvent DatePickerCloseEvent = EventManager.RegisterRoutedEvent("DatePickerClose", RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(DatePicker));
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(String), typeof(DatePicker), new PropertyMetadata("Select a Date"));
        /// <summary>
        /// The DateTime.Today default is read once, when the static field is initialized, not each
        /// time a picker is created.
        /// </summary>
        public static readonly DependencyProperty BeginDateProperty =
            DependencyProperty.Register("BeginDate", typeof(DateTime), typeof(DatePicker), new PropertyMetadata(DateTime.Today));
        public static readonly DependencyProperty EndDateProperty =
            DependencyProperty.Register("EndDate", typeof(DateTime), typeof(DatePicker), new PropertyMetadata(DateTime.Today));
        /// <summary>
        /// No default is given, so PickerType starts as BeginningDate, the enum's zero value.
        /// </summary>
        public static readonly DependencyProperty PickerTypeProperty =
            DependencyProperty.Register("PickerType", typeof(PickerTypes), typeof(DatePicker));


        public enum PickerTypes
        {
            BeginningDate,
            EndingDate
        };

        /// <summary>
        /// Cell width and height in device-independent units; the day template binds to
        /// DayItemSize, and the weekday header in XAML uses the same 35.
        /// </summary>
        private double _dayItemSize = 35;
        /// <summary>
        /// _currentBeginDate and _currentEndDate are the working range edited while the picker is
        /// open; BeginDate and EndDate only change when Uninit copies them back.
        /// _currentSelectedDate is the endpoint last picked, used to ignore selection events for a
        /// day already chosen.
        /// </summary>
        private DateTime _currentViewingDate, _currentSelectedDate, _currentBeginDate, _currentEndDate;
        private DoubleAnimation _shower = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromMilliseconds(150)));
        private DoubleAnimation _hider = new DoubleAnimation(0, new Duration(TimeSpan.FromMilliseconds(150)));
        /// <summary>
        /// Backing collection for DaysList; BindDaysList refills it and UpdateDayList updates its
        /// items by position, so both must map indexes to the same days.
        /// </summary>
        private ObservableCollection<DatePickerDayItem> _dates = new ObservableCollection<DatePickerDayItem>();

        public DatePicker()
        {
            this.InitializeComponent();
        }

        public DateTime CurrentViewingDate
        {
            get { return _currentViewingDate; }
            set
            {
                _currentViewingDate = value;
                // Raises PropertyChanged so the header text, bound through DateMonthConverter,
                // follows month navigation.
                this.NotifyPropertyChanged("CurrentViewingDate");
            }
        }

        /// <summary>
        /// Seeds the working range from the dependency properties and opens the grid on the month
        /// of the endpoint being picked. Setting _currentSelectedDate first makes
        /// HandleSelectionChange ignore the selection event that BindDaysList triggers when it
        /// selects that day.
        /// </summary>
        public void Init()
        {
            _currentBeginDate = BeginDate;
            _currentEndDate = EndDate;
            if (this.PickerType == PickerTypes.BeginningDate)
            {
                _currentSelectedDate = CurrentViewingDate = this.BeginDate;
            }
            else
            {
                _currentSelectedDate = CurrentViewingDate = this.EndDate;
            }
            this.BindDaysList();
        }

        /// <summary>
        /// Commits the working range to BeginDate and EndDate.
        /// </summary>
        public void Uninit()
        {
            this.BeginDate = _currentBeginDate;
            this.EndDate = _currentEndDate;

        }

        public double DayItemSize
        {
            get { return this._dayItemSize; }
        }

        /// <summary>
        /// Rebuilds the grid for the month of CurrentViewingDate as whole Sunday-to-Saturday weeks,
        /// flags each day, and selects the cell of the endpoint being picked.
        /// </summary>
        private void BindDaysList()
        {
            this._dates.Clear();
            bool selected = false;
            int selectedIndex = -1;

            bool isInCurrentMonth = false;
            bool isInSelectedRange = false;
            int daysToShow = CultureInfo.InvariantCulture.Calendar.GetDaysInMonth(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month);
            int firstDay = (int)new DateTime(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month, 1).DayOfWeek;
            int lastDay = (int)new DateTime(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month, daysToShow).DayOfWeek;
            // Pads to whole weeks. A 31-day month starting on Wednesday (DayOfWeek 3) ends on
            // Friday (5), giving 31 + 3 + (6 - 5) = 35 cells, or five rows.
            daysToShow += firstDay + (6 - lastDay);
            // Stepping back firstDay days lands on the Sunday on or before the 1st, matching the
            // header that starts with S.
            DateTime buttonDate = new DateTime(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month, 1).Subtract(TimeSpan.FromDays(firstDay));

            for (int buttonNumber = 0; buttonNumber < daysToShow; buttonNumber++)
            {

                DateTime addDate = buttonDate.AddDays(buttonNumber);
                // A day is in range when it lies between the working begin and end, both
                // inclusive; the comparison uses full DateTime values, so the time of day counts.
                if (addDate.CompareTo(_currentBeginDate) >= 0 && addDate.CompareTo(_currentEndDate) <= 0)
                {
                    isInSelectedRange = true;
                }
                else
                {
                    isInSelectedRange = false;
                }

                if (addDate.Month == this.CurrentViewingDate.Month)
                {
                    isInCurrentMonth = true;
                }
                else
                {
                    isInCurrentMonth = false;
                }


                // Both endpoints are highlighted, but only the one matching PickerType gives the
                // index selected in DaysList; -1 leaves nothing selected, as when that endpoint
                // lies in another month.
                if (addDate.CompareTo(_currentBeginDate) == 0)
                {
                    selected = true;
                    if (this.PickerType == PickerTypes.BeginningDate)
                    {
                        selectedIndex = buttonNumber;
                    }
                }
                else if (addDate.CompareTo(_currentEndDate) == 0)
                {
                    selected = true;
                    if (this.PickerType == PickerTypes.EndingDate)
                    {
                        selectedIndex = buttonNumber;
                    }
                }
                else
                {
                    selected = false;
                }

                this._dates.Add(new DatePickerDayItem(addDate, isInSelectedRange, isInCurrentMonth, selected));
            }

            // Fixing the width to seven cells makes the WrapPanel break after each Saturday; the
            // height is rows times cell size, e.g. 35 / 7 * 35 = 175.
            this.DaysList.Width = 7 * this._dayItemSize;
            this.DaysList.Height = daysToShow / 7 * this._dayItemSize;
            this.DaysList.ItemsSource = this._dates;
            // Setting SelectedIndex raises DaysList's SelectionChanged, which reaches
            // HandleSelectionChange.
            this.DaysList.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Recomputes the same flags as BindDaysList but writes them onto the existing items, which
        /// keeps DaysList's current selection. It relies on _dates having been built by
        /// BindDaysList for the same CurrentViewingDate, so the counts and positions match.
        /// </summary>
        private void UpdateDayList()
        {
            bool selected = false;
            int selectedIndex = -1;

            bool isInCurrentMonth = false;
            bool isInSelectedRange = false;
            int daysToShow = CultureInfo.InvariantCulture.Calendar.GetDaysInMonth(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month);
            int firstDay = (int)new DateTime(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month, 1).DayOfWeek;
            int lastDay = (int)new DateTime(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month, daysToShow).DayOfWeek;
            daysToShow += firstDay + (6 - lastDay);
            DateTime buttonDate = new DateTime(this.CurrentViewingDate.Year, this.CurrentViewingDate.Month, 1).Subtract(TimeSpan.FromDays(firstDay));

            for (int buttonNumber = 0; buttonNumber < daysToShow; buttonNumber++)
            {

                DateTime addDate = buttonDate.AddDays(buttonNumber);
                if (addDate.CompareTo(_currentBeginDate) >= 0 && addDate.CompareTo(_currentEndDate) <= 0)
                {
                    isInSelectedRange = true;
                }
                else
                {
                    isInSelectedRange = false;
                }

                if (addDate.Month == this.CurrentViewingDate.Month)
                {
                    isInCurrentMonth = true;
                }
                else
                {
                    isInCurrentMonth = false;
                }


                if (addDate.CompareTo(_currentBeginDate) == 0)
                {
                    selected = true;
                    if (this.PickerType == PickerTypes.BeginningDate)
                    {
                        selectedIndex = buttonNumber;
                    }
                }
                else if (addDate.CompareTo(_currentEndDate) == 0)
                {
                    selected = true;
                    if (this.PickerType == PickerTypes.EndingDate)
                    {
                        selectedIndex = buttonNumber;
                    }
                }
                else
                {
                    selected = false;
                }

                this._dates[buttonNumber].IsInRange = isInSelectedRange;
                this._dates[buttonNumber].IsInCurrentMonth = isInCurrentMonth;
                this._dates[buttonNumber].IsSelected = selected;

            }
        }


        public event RoutedEventHandler DatePickerClose
        {
            add
            {
                this.AddHandler(DatePickerCloseEvent, value);
            }
            remove
            {
                this.RemoveHandler(DatePickerCloseEvent, value);
            }
        }

        public String Title
        {
            get { return (String)this.GetValue(DatePicker.TitleProperty); }
            set { this.SetValue(DatePicker.TitleProperty, value); }
        }

        public DateTime BeginDate
        {
            get { return (DateTime)this.GetValue(DatePicker.BeginDateProperty); }
            set { this.SetValue(DatePicker.BeginDateProperty, value); }
        }

        public DateTime EndDate
        {
            get { return (DateTime)this.GetValue(DatePicker.EndDateProperty); }
            set { this.SetValue(DatePicker.EndDateProperty, value); }
        }

        public PickerTypes PickerType
        {
            get { return (PickerTypes)this.GetValue(DatePicker.PickerTypeProperty); }
            set { this.SetValue(DatePicker.PickerTypeProperty, value); }
        }

        private void HandlePrevious(object sender, RoutedEventArgs e)
        {
            // Month navigation rebuilds the whole list because the number of cells and their dates
            // change; the working range is kept.
            this.CurrentViewingDate = this.CurrentViewingDate.AddMonths(-1);
            this.BindDaysList();
        }

        private void HandleNext(object sender, RoutedEventArgs e)
        {
            this.CurrentViewingDate = this.CurrentViewingDate.AddMonths(1);
            this.BindDaysList();
        }

        /// <summary>
        /// Moves the endpoint named by PickerType to the clicked day and keeps the range ordered by
        /// dragging the other endpoint along. In BeginningDate mode with a range from the 5th to
        /// the 10th, clicking the 12th sets both begin and end to the 12th, while clicking the 3rd
        /// moves only begin. The date comparison skips a click on the day already chosen, including
        /// the selection made by BindDaysList.
        /// </summary>
        public void HandleSelectionChange(object sender, System.Windows.Controls.SelectionChangedEventArgs args)
        {
            if (args.RemovedItems.Count > 0)
            {
                ((DatePickerDayItem)args.RemovedItems[0]).IsSelected = false;
            }

            if (args.AddedItems.Count > 0 && this._currentSelectedDate.CompareTo(((DatePickerDayItem)args.AddedItems[0]).Date) != 0)
            {

                ((DatePickerDayItem)args.AddedItems[0]).IsSelected = true;
                this._currentSelectedDate = ((DatePickerDayItem)args.AddedItems[0]).Date;
                if (this.PickerType == PickerTypes.BeginningDate)
                {
                    _currentBeginDate = _currentSelectedDate;
                    if (_currentSelectedDate.CompareTo(_currentEndDate) > 0)
                    {
                        _currentEndDate = _currentSelectedDate;
                    }
                }
                else if (this.PickerType == PickerTypes.EndingDate)
                {
                    _currentEndDate = _currentSelectedDate;
                    if (_currentSelectedDate.CompareTo(_currentBeginDate) < 0)
                    {
                        _currentBeginDate = _currentSelectedDate;
                    }
                }

                this.UpdateDayList();
            }

        }

        /// <summary>
        /// Discards edits by resetting the working range to the committed properties, then asks the
        /// host to close; BeginDate and EndDate aren't touched.
        /// </summary>
        private void HandleCancel(object sender, RoutedEventArgs e)
        {
            _currentBeginDate = this.BeginDate;
            _currentEndDate = this.EndDate;
            this.RaiseEvent(new RoutedEventArgs(DatePicker.DatePickerCloseEvent, null));
        }

        private void HandleDone(object sender, RoutedEventArgs e)
        {
            // Uninit runs before Close is raised, so DatePickerClose handlers read the new
            // BeginDate and EndDate.
            Uninit();
            this.RaiseEvent(new RoutedEventArgs(DatePicker.DatePickerCloseEvent, null));
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // Raises the PropertyChanged event
        private void NotifyPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
    }
}
