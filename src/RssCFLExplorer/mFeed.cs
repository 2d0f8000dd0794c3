/*
 * Wraps one feed from the shared feed store with a display name and a list of its items sorted
 * newest first, built on demand. Feed must be assigned before Items is first read, because that
 * first read enumerates the feed and caches the result. Later reads return the same collection
 * without reading the store again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Collections.ObjectModel;
using Microsoft.Feeds.Interop;

namespace RssCFLExplorer
{
    public class mFeed
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private IFeed _feed;
        public IFeed Feed
        {
            get { return _feed; }
            set { _feed = value; }
        }
        private ObservableCollection<IFeedItem> _items;
        public ObservableCollection<IFeedItem> Items
        {
            get
            {
                IFeedItem first = null;
                if (_items == null)
                {
                    _items = new ObservableCollection<IFeedItem>();
                    System.Collections.IEnumerator enumerator = ((IFeedsEnum)(_feed.Items)).GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        IFeedItem item = (IFeedItem)enumerator.Current;
                        if (first != null)
                        {
                            // This is an insertion sort by PubDate, descending. The scan stops at
                            // the first existing item older than the new one, and the new item
                            // goes at the end if none is older. Equal dates go after the existing
                            // ones: for dates [10, 8, 5], a new 8 and a new 7 both land at index
                            // 2.
                            int index = _items.Count;
                            foreach (IFeedItem item2 in _items)
                            {
                                if (item.PubDate > item2.PubDate)
                                {
                                    index = _items.IndexOf(item2);
                                    break;
                                }
                            }
                            _items.Insert(index, item);
                        }
                        else
                        {
                            first = item;
                            _items.Add(item);
                        }
                    }
                }
                return _items;
            }
        }
    }    
}
