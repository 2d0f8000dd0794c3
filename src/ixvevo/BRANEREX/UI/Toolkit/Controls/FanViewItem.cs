/*
 * Two content controls for fan-style item lists. FanViewItemContent has a plain Date string and
 * raises PropertyChanged whenever it is set, so bindings to it refresh. FanViewItem has an
 * IsSelected dependency property that defaults to false; WPF tracks it for bindings and styles
 * without PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;


namespace ixvevo.BRANEREX.UI.Toolkit.Controls
{
    public class FanViewItemContent : ContentControl, INotifyPropertyChanged
    {
        #region Public properties

        private string _date;
        public string Date
        {
            get { return _date; }
            // Raises the event on every assignment, even when the new value equals the old one.
            set { _date = value; NotifyPropertyChanged("Date"); }
        }
        #endregion

        #region INotifyPropertChanged behavior
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion        

    }
    
    public class FanViewItem : ContentControl, INotifyPropertyChanged
    {

        public FanViewItem()
        {
            this.Loaded += new RoutedEventHandler(FanViewItem_Loaded);
        }

        void FanViewItem_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Public properties

        /// <summary>
        /// This wrapper only forwards to GetValue and SetValue. Bindings, styles and animations set
        /// the dependency property directly and skip it, so logic added here would not run for
        /// them.
        /// </summary>
        public bool IsSelected
        {
            
            get { return (bool)GetValue(IsSelectedProperty); }
            set 
            { 
                SetValue(IsSelectedProperty, value); 
            }
        }

         public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(FanViewItem),
                new FrameworkPropertyMetadata(false));
        #endregion

       

        #region INotifyPropertChanged behavior
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }
        #endregion        
    }
}
