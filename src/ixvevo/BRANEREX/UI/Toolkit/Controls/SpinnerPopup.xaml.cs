/*
 * Holds the pickable SpinnerItem elements of a popup and mirrors them into the spinnerScrollPanel
 * declared in the markup. Assigning a new DomainValues collection runs DomainValuesChangedHandler,
 * which replaces the panel's children with the collection's items in order, and again whenever
 * items are added to or removed from that collection. The constructor assigns one, so each popup
 * gets its own collection rather than the shared default. Reset hands off to the panel, and
 * IsOpenConverter maps a boolean to Visible or Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    /// <summary>
    /// Interaction logic for SpinnerPopup.xaml
    /// </summary>
    public partial class SpinnerPopup : UserControl, INotifyPropertyChanged
    {
        public SpinnerPopup()
        {
            // InitializeComponent must run first, because the collection assignment below fires
            // the change handler, which uses the spinnerScrollPanel that the markup creates.
            InitializeComponent();
            // Replaces the registered default, a single collection that every SpinnerPopup would
            // otherwise share.
            this.DomainValues = new ObservableCollection<SpinnerItem>();
        }

        #region Dependency Properties

        /// <summary>
        /// Wrap defaults to true, and SelectedIndex defaults to 0.
        /// </summary>
        public static readonly DependencyProperty WrapProperty =
            DependencyProperty.Register("Wrap", typeof(bool), typeof(SpinnerPopup), new PropertyMetadata(true));

        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(SpinnerPopup), new PropertyMetadata(0));

        /// <summary>
        /// The default collection in the metadata is created once at registration and shared by
        /// every popup that keeps it.
        /// </summary>
        public static readonly DependencyProperty DomainValuesProperty =
            DependencyProperty.Register(
                                            "DomainValues",
                                            typeof(ObservableCollection<SpinnerItem>),
                                            typeof(SpinnerPopup),
                                            new FrameworkPropertyMetadata(
                                                                            new ObservableCollection<SpinnerItem>(),
                                                                            FrameworkPropertyMetadataOptions.None,
                                                                            new PropertyChangedCallback(DomainValuesChangedHandler)
                                                                         )
                                        );


        #endregion

        #region Methods

        public void Reset()
        {
            spinnerScrollPanel.Reset();
        }

        #endregion

        #region Property Changed Handlers

        /// <summary>
        /// Runs when the DomainValues reference changes, and through DomainValuesCollectionChanged
        /// when items are added to or removed from the collection. Clearing first keeps items of the
        /// previous collection out of the panel. A null new value leaves the panel as it was.
        /// </summary>
        private static void DomainValuesChangedHandler(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SpinnerPopup popup = o as SpinnerPopup;
            ObservableCollection<SpinnerItem> oldValues = e.OldValue as ObservableCollection<SpinnerItem>;
            ObservableCollection<SpinnerItem> domainValues = e.NewValue as ObservableCollection<SpinnerItem>;
            if (popup != null && oldValues != null)
            {
                oldValues.CollectionChanged -= popup.DomainValuesCollectionChanged;
            }
            if (popup != null && domainValues != null)
            {
                domainValues.CollectionChanged += popup.DomainValuesCollectionChanged;
                popup.spinnerScrollPanel.Children.Clear();
                for (int i = 0; i < domainValues.Count; i++)
                {
                    popup.spinnerScrollPanel.Children.Add(domainValues[i]);
                }
            }
        }

        private void DomainValuesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            DomainValuesChangedHandler(this, new DependencyPropertyChangedEventArgs(DomainValuesProperty, sender, sender));
        }

        #endregion

        #region Properties

        public bool Wrap
        {
            get { return (bool)GetValue(WrapProperty); }
            set { SetValue(WrapProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public ObservableCollection<SpinnerItem> DomainValues
        {
            get { return (ObservableCollection<SpinnerItem>)GetValue(DomainValuesProperty); }
            set { SetValue(DomainValuesProperty, value); }
        }
        

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name when there are subscribers; with none, the
        /// event field is null and nothing happens.
        /// </summary>
        private void NotifyPropertyChanged(string property)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        #endregion

       
    }

    /// <summary>
    /// Turns a boolean into a Visibility: true gives Visible and false gives Collapsed. A value
    /// that is not a bool makes the cast throw.
    /// </summary>
    public class IsOpenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((bool)value == true)
            {
                return Visibility.Visible;
            }
            else
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Converting back gives null whatever the input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
