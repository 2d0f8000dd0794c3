/*
 * Drives the folder view. It copies the main window's current feed and item selection into page
 * resources and toggles between compact and detailed lists. When a list entry is picked, it
 * records the choice on the main window and navigates the large-view frame to the feed page. Two
 * overlay dialogs, opened by enabling hit testing on their borders, collect a parent folder path
 * plus either a folder name or a feed name and address. Their OK handlers find the parent by a
 * breadth-first search of the Windows RSS Platform folder tree, change the feed store, then
 * refresh the frame so the page rebuilds. State shared with other pages (HideDetail, the selected
 * feed and item and their indices) lives on the main window.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

using Toolkit = ixvevo.BRANEREX.UI.Toolkit.Controls;

namespace RssCFLExplorer
{
    /// <summary>
    /// Interaction logic for FolderPage.xaml
    /// </summary>

    public partial class FolderPage : Page
    {
        /// <summary>
        /// Resource values are stored before InitializeComponent so that markup looking these keys
        /// up while the page is built finds them. They hold the main window's values at
        /// construction, so a later change there reaches them only through a newly built page.
        /// </summary>
        public FolderPage()
        {
            this.Resources["FeedSelection"] = ((Window1)(Application.Current.MainWindow)).FeedSelected;
            this.Resources["FeedIndexSelection"] = ((Window1)(Application.Current.MainWindow)).FeedIndexSelected;
            this.Resources["ItemSelection"] = ((Window1)(Application.Current.MainWindow)).ItemSelected;
            this.Resources["ItemIndexSelection"] = ((Window1)(Application.Current.MainWindow)).ItemIndex;

            
            InitializeComponent();
            // The button names the action it will take: while details are hidden it offers to show
            // them, and the reverse.
            if (((Window1)(Application.Current.MainWindow)).HideDetail)
            {
                DetailButton.Content = (string)Application.Current.Resources["strRssShowDetail"];
            }
            else
            {
                DetailButton.Content = (string)Application.Current.Resources["strRssHideDetail"];
            }
        }

        private void FolderPageLoaded(object sender, RoutedEventArgs e)
        {
            // Marks the tree's current item (the first entry of its default view) as selected so
            // the page opens with a folder chosen; an empty tree gives null and nothing is
            // selected.
            Folder f = (Folder)FolderTree.Items.CurrentItem;
            if (f != null) f.IsSelected = true;
        }

        //user want to go to previous page
        private void GoBack(object sender, RoutedEventArgs e)
        {
            Frame f = (Application.Current.MainWindow as Window1).TheLargeViewFrame;

            // Going back only when the frame has history avoids the exception GoBack throws on an
            // empty back stack.
            if (f.CanGoBack)
            {
                f.GoBack();
            }
        }

        #region add folder
        private void GoToChangeDetailView(object sender, RoutedEventArgs e)
        {
            // Flips the shared HideDetail flag. TaskListDataTemplateSelector reads it when picking
            // item templates and the constructor reads it for the button label, so the refresh
            // below rebuilds the page to apply both.
            if ((Application.Current.MainWindow as Window1).HideDetail)
                (Application.Current.MainWindow as Window1).HideDetail = false;
            else
                (Application.Current.MainWindow as Window1).HideDetail = true;

            Frame f = (Application.Current.MainWindow as Window1).TheLargeViewFrame;
            f.Refresh();
        }

        private void GoToAddFolder(object sender, RoutedEventArgs e)
        {
            // Hides the toolbar and makes the add-folder overlay clickable; IsHitTestVisible
            // doubles as the open flag that ConfirmNewFolder_Click checks, and focusing the parent
            // field selects its text through DefaultSelectedTextBox.
            MainBodyControlContainer.Visibility = Visibility.Hidden;
            AddFolder.IsHitTestVisible = true;
            AddToFolderName.Focus();
        }

        /// <summary>
        /// Restores the toolbar hidden by GoToAddFolder; it runs when the sbHideAddFolder
        /// storyboard completes rather than when the dialog is closed.
        /// </summary>
        private void HideAddFolderDialogSB_Completed(object sender, EventArgs e)
        {
            MainBodyControlContainer.Visibility = Visibility.Visible;
        }

        private void CancelNewFolder_Click(object sender, RoutedEventArgs e)
        {
            // Only disables input to the overlay; the entered text stays for the next time the
            // dialog opens.
            AddFolder.IsHitTestVisible = false;
        }
      
        /// <summary>
        /// Breadth-first search below rf for a folder whose Path equals path exactly (ordinal,
        /// case-sensitive). Each dequeued folder first queues all its children, then compares those
        /// children, so rf itself is never matched. A third-level folder is found only after the
        /// whole second level has been queued and checked. Returns null when nothing matches.
        /// </summary>
        private Microsoft.Feeds.Interop.IFeedFolder GetSubFolderIfExists(Microsoft.Feeds.Interop.IFeedFolder rf, string path)
        {

            Queue<Microsoft.Feeds.Interop.IFeedFolder> currentLevelQueue = new Queue<Microsoft.Feeds.Interop.IFeedFolder>();
            
            currentLevelQueue.Enqueue(rf);

            while (currentLevelQueue.Count > 0)
            {
                Microsoft.Feeds.Interop.IFeedFolder cf = currentLevelQueue.Dequeue();
                foreach (Microsoft.Feeds.Interop.IFeedFolder subFolder in (Microsoft.Feeds.Interop.IFeedsEnum)cf.Subfolders)
                {
                    currentLevelQueue.Enqueue(subFolder);
                }
                foreach (Microsoft.Feeds.Interop.IFeedFolder subFolder in (Microsoft.Feeds.Interop.IFeedsEnum)cf.Subfolders)
                {
                    if (subFolder.Path == path)
                        return subFolder;
                }
            } 
           return null;
        }
        private void ConfirmNewFolder_Click(object sender, RoutedEventArgs e)
        {
            // Acts only while the dialog is open, so a click reaching the button after the overlay
            // was disabled does nothing.
            if (AddFolder.IsHitTestVisible == true)
            {
                String parentPath = AddToFolderName.Text;
                String subFolderPath = NewFolderName.Text;

                // Each confirmation opens the system feed store through FeedsManagerClass and
                // starts from its root folder.
                Microsoft.Feeds.Interop.IFeedsManager fm = new Microsoft.Feeds.Interop.FeedsManagerClass();

                Microsoft.Feeds.Interop.IFeedFolder rootFolder = (Microsoft.Feeds.Interop.IFeedFolder)
                    fm.RootFolder;

                Microsoft.Feeds.Interop.IFeedFolder parentFolder = null;

                // An empty parent field or the literal label Rss Folders both mean the root. Any
                // other text must be a full subfolder Path; an unknown path leaves parentFolder
                // null, so nothing is created.
                if (parentPath == "" || parentPath == "Rss Folders")
                {
                    parentFolder = rootFolder;
                }
                else
                {
                    parentFolder = GetSubFolderIfExists(rootFolder, parentPath);
                }

                if (parentFolder != null)
                {
                    // An empty name, or a name already present under the parent, creates nothing;
                    // in every outcome the dialog is disabled at the end.
                    if (subFolderPath == "")
                    {
                    }
                    else if (parentFolder.ExistsSubfolder(subFolderPath) == true)
                    {
                    }
                    else
                    {
                        // After creation, the frame refresh rebuilds the page so the new folder
                        // appears in the tree.
                        parentFolder.CreateSubfolder(subFolderPath);

                        AddFolder.IsHitTestVisible = false;

                        Frame f = (Application.Current.MainWindow as Window1).TheLargeViewFrame;
                        f.Refresh();
                    }
                }

                AddFolder.IsHitTestVisible = false;
            }
        }
        #endregion

        #region add feed
        /// <summary>
        /// Same pattern as GoToAddFolder, using the add-feed overlay and its parent field.
        /// </summary>
        private void GoToAddFeed(object sender, RoutedEventArgs e)
        {
            MainBodyControlContainer.Visibility = Visibility.Hidden;
            AddFeed.IsHitTestVisible = true;
            AddFeedToFolderName.Focus();
        }

        private void HideAddFeedDialogSB_Completed(object sender, EventArgs e)
        {
            MainBodyControlContainer.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Opening a dialog (AddFolder or AddFeed) plays its sbShow storyboard, and closing it plays
        /// its sbHide storyboard, whose Completed handler brings the toolbar back.
        /// </summary>
        private void Dialog_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            string name = ((bool)e.NewValue ? "sbShow" : "sbHide") + ((FrameworkElement)sender).Name;
            ((Storyboard)this.Resources[name]).Begin(this);
        }

        private void CancelNewFeed_Click(object sender, RoutedEventArgs e)
        {
            AddFeed.IsHitTestVisible = false;
        }

        private void ConfirmNewFeed_Click(object sender, RoutedEventArgs e)
        {
            if (AddFeed.IsHitTestVisible == true)
            {
                String parentPath = AddFeedToFolderName.Text;
                String feedUrl = NewFeedUrlName.Text;
                String feedSubTitle = NewFeedName.Text;

                Microsoft.Feeds.Interop.IFeedsManager fm = new Microsoft.Feeds.Interop.FeedsManagerClass();

                Microsoft.Feeds.Interop.IFeedFolder rootFolder = (Microsoft.Feeds.Interop.IFeedFolder)
                    fm.RootFolder;

                Microsoft.Feeds.Interop.IFeedFolder parentFolder = null;

                // Parent resolution matches ConfirmNewFolder_Click: empty or Rss Folders means the
                // root, otherwise a full Path lookup.
                if (parentPath == "" || parentPath == "Rss Folders")
                {
                    parentFolder = rootFolder;
                }
                else
                {
                    parentFolder = GetSubFolderIfExists(rootFolder, parentPath);
                }

                if (parentFolder != null)
                {
                    // Both a name and an address are required; if either is missing, the store is
                    // left unchanged.
                    if (feedSubTitle == "")
                    {
                    }
                    else if (feedUrl == "")
                    {
                    }
                    else
                    {
                        if (!(feedUrl.StartsWith("http://") || feedUrl.StartsWith("https://")))
                        {
                            feedUrl = "http://" + feedUrl;
                            NewFeedUrlName.Text = feedUrl;
                        }
                        // IsSubscribed is asked of the feed manager, so an address subscribed in
                        // any folder of the store creates nothing, not only one in the chosen
                        // folder.
                        if (fm.IsSubscribed(feedUrl))
                        {
                        }
                        else
                        {
                            Microsoft.Feeds.Interop.IFeed newFeed = null;
                            // Any exception from CreateFeed leaves newFeed null, so nothing
                            // further happens and the dialog just closes.
                            try
                            {
                                newFeed = (Microsoft.Feeds.Interop.IFeed)parentFolder.CreateFeed(feedSubTitle, feedUrl);
                            }
                            catch
                            {
                            }
                            if (newFeed != null)
                            {
                                // The feed is downloaded at once. If that throws, the new
                                // subscription is deleted so a feed that cannot be fetched is not
                                // left in the store, and the page is not refreshed.
                                try
                                {
                                    newFeed.Download();
                                    AddFeed.IsHitTestVisible = false;

                                    Frame f = (Application.Current.MainWindow as Window1).TheLargeViewFrame;
                                    f.Refresh();
                                }
                                catch
                                {
                                    newFeed.Delete();
                                }
                            }
                        }
                    }
                }

                AddFeed.IsHitTestVisible = false;
            }
        }
        #endregion

        #region refresh 
        //user want to update the feeds
        void GoToUpdate(object sender, RoutedEventArgs e)
        {
            // Rebuilding the page rereads folders and feeds; this handler itself downloads
            // nothing.
            Frame f = (Application.Current.MainWindow as Window1).TheLargeViewFrame;
            f.Refresh(); // refresh will reload
        }
        #endregion
        #region select condition changed
        #region item selected event handler

        /// <summary>
        /// Opening an item records it, its list index and its parent feed on the main window before
        /// navigating. FeedIndexSelected is reset to 0 because the feed came from the item, not
        /// from a list pick. The item also travels as navigation extra data to RssFeedPage.xaml.
        /// </summary>
        void ItemSelected(object sender, Toolkit::SelectionChangedEventArgs e)
        {
            Toolkit::DirectManipulationListSelector dmls = (Toolkit::DirectManipulationListSelector)sender;
            Microsoft.Feeds.Interop.IFeedItem item = (Microsoft.Feeds.Interop.IFeedItem)dmls.SelectedItem;

            // A null selection, as when the list is cleared, is ignored.
            if (item != null)
            {
                (Application.Current.MainWindow as Window1).ItemSelected = item;
                (Application.Current.MainWindow as Window1).ItemIndex = dmls.SelectedIndex;
                (Application.Current.MainWindow as Window1).FeedSelected = (Microsoft.Feeds.Interop.IFeed)item.Parent;
                (Application.Current.MainWindow as Window1).FeedIndexSelected = 0;

                Frame f = (Application.Current.MainWindow as Window1).TheLargeViewFrame;
                f.Navigate(new Uri("RssFeedPage.xaml", UriKind.Relative), item);

            }


        }


        #endregion 
        #region feedSelected event handler

        /// <summary>
        /// Mirror of ItemSelected for a feed pick: the item selection is cleared and its index
        /// reset to 0, the wrapped Feed and its list index are stored, and the mFeed wrapper is
        /// passed with the navigation.
        /// </summary>
        void FeedSelected(object sender, Toolkit::SelectionChangedEventArgs e)
        {
            Toolkit::DirectManipulationListSelector dmls = (Toolkit::DirectManipulationListSelector)sender;
            mFeed cfeed = (mFeed)dmls.SelectedItem;
            if (cfeed != null)
            {
                (Application.Current.MainWindow as Window1).ItemSelected = null;
                (Application.Current.MainWindow as Window1).ItemIndex = 0;
                (Application.Current.MainWindow as Window1).FeedSelected = cfeed.Feed;
                (Application.Current.MainWindow as Window1).FeedIndexSelected = dmls.SelectedIndex;

                Frame f = (Application.Current.MainWindow as Window1).TheLargeViewFrame;
                f.Navigate(new Uri("RssFeedPage.xaml", UriKind.Relative), cfeed);
            }
        }

        #endregion
        #endregion
    }


}
