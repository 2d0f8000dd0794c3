/*
 * Runs the main window of the feed reader. The constructor first loads string dictionaries, then
 * turns on background syncing for the system's feed list and starts a sync of every feed, then
 * builds the XAML tree, and last creates a SmartCenter helper that reports touch and layout
 * changes. The touch handler writes its readout into the window's resource dictionary, where XAML
 * can bind to it by key. Three one-way value converters prepare a feed title, a date string and a
 * feed's link for display, and each returns null when its input can't be handled. mItem is a plain
 * holder for a name, a source feed and a URL.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using ixvevo.BRANEREX.UI.Toolkit;
using ixvevo.BRANEREX.UI.Toolkit.Controls;
using System.Windows.Threading;

using Microsoft.Feeds.Interop;
using System.Xml.XPath;

namespace RssCFLExplorer
{
    public partial class Window1 : Window
    {
        public SmartCenter.SmartCenter TheSmartCenter;
        public Frame TheLargeViewFrame;
        public IFeed FeedSelected = null;
        public int FeedIndexSelected = 0;
        public IFeedItem ItemSelected = null;
        public int ItemIndex = 0;
        public Boolean HideDetail = true;

        public Window1()
        {
            // Runs before InitializeComponent, so whatever these dictionaries provide is already
            // loaded when the XAML is built.
            ixvevo.SmartCenter.Lib.StringResourceLoader.LoadStringDictionaries(false, true);
            InitCFL();
            InitializeComponent();

            // Created after InitializeComponent, with the window itself and a flag set that asks
            // for theme, layout and dictionary events.
            TheSmartCenter = new SmartCenter.SmartCenter(this, SmartCenter.SmartCenter.ResourceEvents.Theme | SmartCenter.SmartCenter.ResourceEvents.Layout | SmartCenter.SmartCenter.ResourceEvents.Dictionary);
            TheSmartCenter.TouchEvent += TheSmartCenter_TouchEvent;
            TheSmartCenter.LayoutChanged += SmartCenter_LayoutUpdated;
            // Sets starting values for the resources that the touch handler overwrites: empty
            // readout text, readout hidden, the backup image shown and the main image collapsed.
            this.Resources["Multitouch"] = System.String.Empty;
            this.Resources["MultitouchVisibility"] = Visibility.Collapsed;
            this.Resources["ImageVisibility"] = Visibility.Collapsed;
            this.Resources["BackupImageVisibility"] = Visibility.Visible;
            // LargeViewFrame comes from the XAML, so it exists only after InitializeComponent has
            // run.
            TheLargeViewFrame = LargeViewFrame;
            
        }

        /// <summary>
        /// Creates a feeds manager COM object, enables background sync and asks for an asynchronous
        /// sync of all feeds. Any exception is caught and dropped, and the method always returns
        /// true, so window construction goes on even when the feed platform can't be reached.
        /// </summary>
        private bool InitCFL()
        {
            try
            {
                IFeedsManager ifm = new FeedsManagerClass();
                ifm.BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION.FBSA_ENABLE);
                ifm.AsyncSyncAll();
            }
            catch
            {
            }
            return true;
        }

        private void TheSmartCenter_TouchEvent(object sender, SmartCenter.TouchEventArgs e)
        {
            // Every touch event, whatever its state, replaces the readout with the state name
            // followed by both points.
            this.Resources["Multitouch"] = e.Touch.State.ToString() + ": " + e.Touch.FirstPoint.ToString() + ": " + e.Touch.SecondPoint.ToString();
            // The readout is shown while a touch is in progress and collapsed once the state is
            // Up.
            if (e.Touch.State == SmartCenter.TouchState.Up)
            {
                this.Resources["MultitouchVisibility"] = Visibility.Collapsed;
            }
            else
            {
                this.Resources["MultitouchVisibility"] = Visibility.Visible;
            }
        }

        private void SmartCenter_LayoutUpdated(object sender, SmartCenter.LayoutChangedArgs e)
        {
        }

    }
    /// <summary>
    /// Trims leading and trailing whitespace from a title; TrimStart(null) and TrimEnd(null) trim
    /// all whitespace characters. A null or non-string value throws inside the try and yields null.
    /// ConvertBack throws, so this converter works in one direction only.
    /// </summary>
    public class RssTitleCleanupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                String title = (String)value;
                String tstart = title.TrimStart(null);
                String tend = tstart.TrimEnd(null);
                return tend;
            }
            catch
            {
                return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Parses the string with the binding's culture. The result is then written as the long date, a
    /// comma, and the long time; these two formats use the current thread's culture, which may
    /// differ from the parsing culture. Text that can't be parsed, or a null value, gives null.
    /// </summary>
    public class RssLocalTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                String thetime = (String) value;
                DateTime newTime = System.DateTime.Parse(thetime, culture);
                String tstart =  newTime.ToLongDateString() + ", " + newTime.ToLongTimeString();
                
                return tstart;
            }
            catch
            {
                return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    /// <summary>
    /// Reads Link from an IFeed. A value of any other type fails the cast, and the converter
    /// returns null.
    /// </summary>
    public class RssLinkConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return ((IFeed)value).Link;
            }
            catch
            {
                return null;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Plain data holder with three string properties, all null until they are set.
    /// </summary>
    public class mItem
    {
        private String _Name;
        private String _FromFeed;
        private String _url;

        public mItem() { }

        public String Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public String FromFeed
        {
            get { return _FromFeed; }
            set { _FromFeed = value; }
        }
        
        public String Url
        {
            get { return _url; }
            set { _url = value; }
        }
    }
}
