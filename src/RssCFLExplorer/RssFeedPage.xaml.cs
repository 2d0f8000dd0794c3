/*
 * Reader page code-behind: it restores the feed and article chosen earlier from the main window,
 * lists the articles newest first and loads the chosen article's link in the embedded browser. The
 * selection handlers write each new choice back to the main window, where the constructor reads it
 * the next time the page is built. Navigation goes through the main window's frame.
 * ElementBindingProxy is a hidden element that copies the text of an XML element given to In into
 * Out.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Xml;
using SmartCenter;

using Microsoft.Feeds.Interop;

using ixvevo.BRANEREX.UI.Toolkit.Controls;

namespace RssCFLExplorer
{
    public class ElementBindingProxy : FrameworkElement
    {
        public static readonly DependencyProperty InProperty;
        public static readonly DependencyProperty OutProperty;

        public ElementBindingProxy()
        {
            // Collapsed, so the element takes no space and is never drawn.
            Visibility = Visibility.Collapsed;
        }

        static ElementBindingProxy()
        {
            FrameworkPropertyMetadata data =
                new FrameworkPropertyMetadata(OnInPropertyChanged);
            data.BindsTwoWayByDefault = false;
            data.DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            InProperty =
                DependencyProperty.Register("In", typeof(object),
                typeof(ElementBindingProxy), data);

            FrameworkPropertyMetadata metadata =
                new FrameworkPropertyMetadata();
            // In is one-way by default and Out two-way, so writing Out pushes the text on to
            // whatever Out is bound to.
            metadata.BindsTwoWayByDefault = true;
            metadata.DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            OutProperty =
                DependencyProperty.Register("Out", typeof(object),
                typeof(ElementBindingProxy), metadata);
        }
        public object In
        {
            get { return GetValue(InProperty); }
            set { this.SetValue(InProperty, value); }
        }

        public object Out
        {
            get { return GetValue(OutProperty); }
            set { SetValue(OutProperty, value); }
        }

        static private void OnInPropertyChanged(DependencyObject p,
                                            DependencyPropertyChangedEventArgs e)
        {
            // Out is written only when something is bound to it. A null or non-XmlElement value
            // throws inside the try and is swallowed, leaving Out unchanged.
            Binding be = BindingOperations.GetBinding(p, OutProperty);
            if (be != null)
            {
                try
                {
                    (p as ElementBindingProxy).Out = ((XmlElement)e.NewValue).InnerText;
                }
                catch (Exception)
                {
                }
            }

        }
    }


    /// <summary>
    /// Interaction logic for RssFeedPage.xaml
    /// </summary>
    public partial class RssFeedPage : System.Windows.Controls.Page
    {
        public RssFeedPage()
        {
            // The main window's stored selection goes into the page resources before
            // InitializeComponent, so lookups made while the markup loads find it; the cast throws
            // if the main window is not a Window1.
            this.Resources["FeedSelection"] = ((Window1)(Application.Current.MainWindow)).FeedSelected;
            this.Resources["FeedIndexSelection"] = ((Window1)(Application.Current.MainWindow)).FeedIndexSelected;
            this.Resources["ItemSelection"] = ((Window1)(Application.Current.MainWindow)).ItemSelected;
            this.Resources["ItemIndexSelection"] = ((Window1)(Application.Current.MainWindow)).ItemIndex;

            InitializeComponent();

            // Sorting the view by PubDate, descending, shows the newest articles first whatever
            // their source order.
            ItemsList.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("PubDate", System.ComponentModel.ListSortDirection.Descending));

            this.Resources["ItemUrl"] = "http://www.portal.example";
            if (this.Resources["ItemSelection"] != null)
            {
                // A stored article's Link replaces the default address. IsWebUri then lets only
                // absolute http or https addresses reach the browser, so a missing, malformed,
                // relative or other-scheme address leaves it unloaded.
                this.Resources["ItemUrl"] = ((IFeedItem)(this.Resources["ItemSelection"])).Link;
            }
            Uri mySourceUri;
            if (Uri.TryCreate((string)(this.Resources["ItemUrl"]), UriKind.RelativeOrAbsolute, out mySourceUri) && IsWebUri(mySourceUri))
            {
                RssWebBrowser.Navigate(mySourceUri);
            }
        }

        private static bool IsWebUri(Uri uri)
        {
            return uri.IsAbsoluteUri &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        private void GoBack(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Frame f = ((Window1)(Application.Current.MainWindow)).TheLargeViewFrame;
            // Frame.GoBack throws when there is no back entry, so the call is made only when
            // history exists.
            if (f.CanGoBack)
            {
                f.GoBack();
            }
        }

        private void GoToDetailView(object sender, RoutedEventArgs e)
        {
            SmartCenter.SmartCenter sc = ((Window1)(Application.Current.MainWindow)).TheSmartCenter;
            System.Windows.Controls.Frame f = ((Window1)(Application.Current.MainWindow)).TheLargeViewFrame;
            // The SmartCenter instance goes along as navigation state with the page URI.
            f.Navigate(new Uri("FolderPage.xaml", UriKind.Relative), sc);
        }

        private void GoToUnderConstruction(object sender, RoutedEventArgs e)
        {
        }

        private void ItemSelected(object sender, ixvevo.BRANEREX.UI.Toolkit.Controls.SelectionChangedEventArgs e)
        {
            DirectManipulationListSelector s = (DirectManipulationListSelector)sender;
            IFeedItem item = (IFeedItem)s.SelectedItem;
            // Storing the item and index on the main window keeps the choice for the next
            // RssFeedPage, whose constructor reads them back.
            if (item != null)
            {
                ((Window1)(Application.Current.MainWindow)).ItemSelected = item;
                ((Window1)(Application.Current.MainWindow)).ItemIndex = s.SelectedIndex;

                // ItemUrl changes even when the link is not a web address; only the navigation is
                // skipped then.
                this.Resources["ItemUrl"] = item.Link;
                Uri mySourceUri;
                if (Uri.TryCreate((string)(this.Resources["ItemUrl"]), UriKind.RelativeOrAbsolute, out mySourceUri) && IsWebUri(mySourceUri))
                {
                    RssWebBrowser.Navigate(mySourceUri);
                }
            }
        }

        private void FeedSelected(object sender, ixvevo.BRANEREX.UI.Toolkit.Controls.SelectionChangedEventArgs e)
        {
            DirectManipulationListSelector s = (DirectManipulationListSelector)sender;
            IFeed feed = (IFeed)s.SelectedItem;
            // The feed choice is stored the same way; the article list is not reloaded here.
            if (feed != null)
            {
                ((Window1)(Application.Current.MainWindow)).FeedSelected = feed;
                ((Window1)(Application.Current.MainWindow)).FeedIndexSelected = s.SelectedIndex;
            }
        }
    }
}
