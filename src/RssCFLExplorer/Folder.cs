/*
 * View model for one folder of the shared feed store, used as a node in a bindable folder tree. A
 * root node gets its store folder by setting FullPath, which attaches the store's root. Child
 * nodes come from SubFolders with their store folder already set, and every other member reads
 * _folder, so one of these two paths must come first. Each collection property is built on first
 * read and then cached, while the count properties query the store on every read. FeedsInFolder
 * supplies the breadth-first walk that AllItems and AllFeeds use to reach feeds in nested folders.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Generic;
using Microsoft.Feeds.Interop;
using System.Collections;

namespace RssCFLExplorer
{
    public class Folder : INotifyPropertyChanged
    {
        private string _name;
        bool isSelected;
        bool isExpanded;

        private IFeedFolder _folder;
        public IFeedFolder myFolder
        {
            get { return _folder; }
            set { _folder = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }
            set
            {
                this.isExpanded = value;
                this.OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
                this.OnPropertyChanged("IsSelected");
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate first means an unsubscribe on another thread between the null
            // check and the call cannot leave a null to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        /// <summary>
        /// This is read live from the store on each get and never raised through PropertyChanged,
        /// so bindings show a new value only when they read again.
        /// </summary>
        public long TotalItems
        {
            get { return _folder.TotalItemCount; }
        }
        public long TotalItemsUnread
        {
            get { return _folder.TotalUnreadItemCount; }
        }
        public string FullPath
        {
            get { return _folder.Path; }
            // The assigned value is not used. When no store folder is attached yet, the setter
            // attaches the root folder of the shared feed store; when one is already attached, it
            // does nothing.
            set
            {
                if (_folder == null)
                {
                    IFeedsManager feedsManager = new FeedsManagerClass();
                    _folder = (IFeedFolder)feedsManager.RootFolder;
                }
            }
        }
        private ObservableCollection<IFeedItem> _AllItems;
        public ObservableCollection<IFeedItem> AllItems
        {
            get
            {
                if (_AllItems == null)
                {
                    _AllItems = new ObservableCollection<IFeedItem>();
                    IFeedItem first = null;
                    IEnumerator<IFeed> feeds = FeedsInFolder(_folder).GetEnumerator();
                    while (feeds.MoveNext())
                    {
                        IFeed feed = feeds.Current;
                        // count is reset for each feed and tested after the insert, so a feed
                        // contributes at most 51 items: the 51st insert makes count 51, which
                        // exceeds 50 and stops that feed. Which items are taken follows the feed's
                        // own enumeration order, not the merged date order.
                        int count = 0;
                        IEnumerator enumerator = ((IFeedsEnum)(feed.Items)).GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            IFeedItem item = (IFeedItem)enumerator.Current;
                            if (first != null)
                            {
                                // Each new item goes before the first existing item with an
                                // earlier PubDate, or at the end if none is earlier. This keeps
                                // the merged list sorted descending across feeds: for dates [10,
                                // 8, 5], a new 7 goes to index 2.
                                int index = _AllItems.Count;
                                foreach (IFeedItem item2 in _AllItems)
                                {
                                    if (item.PubDate > item2.PubDate)
                                    {
                                        index = _AllItems.IndexOf(item2);
                                        break;
                                    }
                                }
                                _AllItems.Insert(index, item);
                            }
                            else
                            {
                                first = item;
                                _AllItems.Add(item);
                            }
                            count++;
                            if (count > 50)
                            {
                                break;
                            }
                        }

                    }
                }
                return _AllItems;
            }
        }
        private ObservableCollection<mFeed> _AllFeeds;
        public ObservableCollection<mFeed> AllFeeds
        {
            get
            {
                if (_AllFeeds == null)
                {
                    // Wraps every feed reachable from this folder, including those in nested
                    // folders, in the order of the breadth-first walk.
                    _AllFeeds = new ObservableCollection<mFeed>();
                    IEnumerator feeds = FeedsInFolder(_folder).GetEnumerator();
                    while (feeds.MoveNext())
                    {
                        IFeed feed = (IFeed)feeds.Current;
                        mFeed newFeed = new mFeed();
                        newFeed.Feed = feed;
                        newFeed.Name = feed.Name;
                        // Reading Items makes each wrapper enumerate and sort its feed's items now
                        // rather than on first display.
                        var x = newFeed.Items;
                        _AllFeeds.Add(newFeed);
                    }
                }
                return _AllFeeds;
            }
        }
        private ObservableCollection<mFeed> _feeds;
        public ObservableCollection<mFeed> Feeds
        {
            get
            {
                if (_feeds == null)
                {
                    // Unlike AllFeeds, this lists only feeds directly in this folder, and their
                    // item lists stay unbuilt until read.
                    _feeds = new ObservableCollection<mFeed>();
                    IFeed feed;
                    IEnumerator enumerator = ((IFeedsEnum)(_folder.Feeds)).GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        feed = (IFeed)enumerator.Current;
                        mFeed newFeed = new mFeed();
                        newFeed.Feed = feed;
                        newFeed.Name = feed.Name;
                        _feeds.Add(newFeed);
                    }
                }
                return _feeds;
            }
        }
        private ObservableCollection<Folder> _subFolders;
        public ObservableCollection<Folder> SubFolders
        {
            get
            {
                if (_subFolders == null)
                {
                    // Children are set up through private fields, so no PropertyChanged is raised.
                    // Each child starts expanded and unselected, and its name is copied once from
                    // the store.
                    _subFolders = new ObservableCollection<Folder>();
                    IFeedFolder subfolder;
                    IEnumerator enumerator = ((IFeedsEnum)(_folder.Subfolders)).GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        subfolder = (IFeedFolder)enumerator.Current;
                        Folder newFolder = new Folder();
                        newFolder._folder = subfolder;
                        newFolder.Name = subfolder.Name;

                        newFolder.isExpanded = true;
                        newFolder.isSelected = false;
                        _subFolders.Add(newFolder);
                    }
                }
                return _subFolders;
            }
        }

        /// <summary>
        /// Walks the folder tree breadth-first with a queue. Each dequeued folder first queues its
        /// subfolders and then yields its own feeds, so the start folder's feeds come first, then
        /// its children's, then its grandchildren's. Because this is an iterator, the store is read
        /// only as the caller advances.
        /// </summary>
        public IEnumerable<IFeed> FeedsInFolder(IFeedFolder folder)
        {
            Queue<IFeedFolder> folders = new Queue<IFeedFolder>();
            folders.Enqueue(folder);
            while (folders.Count > 0)
            {
                IFeedFolder folderCurrent = folders.Dequeue();
                foreach (IFeedFolder subFolder in (IFeedsEnum)folderCurrent.Subfolders)
                {
                    folders.Enqueue(subFolder);
                }
                foreach (IFeed f in (IFeedsEnum)folderCurrent.Feeds)
                {
                    yield return f;
                }
            }
        }
        /// <summary>
        /// Uses the same breadth-first queue but yields each dequeued folder's subfolders instead
        /// of its feeds. It therefore produces every descendant of the start folder, level by
        /// level, without the start folder itself.
        /// </summary>
        public IEnumerable<IFeedFolder> AllSubFolders(IFeedFolder folder)
        {
            Queue<IFeedFolder> folders = new Queue<IFeedFolder>();
            folders.Enqueue(folder);
            while (folders.Count > 0)
            {
                IFeedFolder folderCurrent = folders.Dequeue();
                foreach (IFeedFolder subFolder in (IFeedsEnum)folderCurrent.Subfolders)
                {
                    folders.Enqueue(subFolder);
                }
                foreach (IFeedFolder f in (IFeedsEnum)folderCurrent.Subfolders)
                {
                    yield return f;
                }
            }
        }
    }
}
