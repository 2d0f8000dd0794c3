/*
 * Stands in for the Windows RSS Platform's feed store. Every FeedsManagerClass shares one store on
 * disk: a directory per folder and a small XML file per feed (name.feed) holding its URL, the
 * channel link and the items of its last download. The store lies in the directory named by the
 * RSSCFL_FEED_STORE environment variable, or in a folder of the user's local application data.
 * Download reads an RSS 2.0 document over http, https or a file URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Microsoft.Feeds.Interop
{
    /// <summary>
    /// Nothing is cached: each property reloads the files it needs, folders list their feeds and
    /// subfolders in ordinal name order, and the manager finds feeds by searching the whole store
    /// directory, so a change made through one object shows in every other.
    /// </summary>
    public class FeedsManagerClass : IFeedsManager
    {
        public const string StoreVariable = "RSSCFL_FEED_STORE";
        private static FEEDS_BACKGROUNDSYNC_ACTION _backgroundSync;

        internal static string StoreDirectory
        {
            get
            {
                string directory = Environment.GetEnvironmentVariable(StoreVariable);
                if (String.IsNullOrEmpty(directory))
                {
                    directory = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "RssCFLExplorer", "Feeds");
                }
                Directory.CreateDirectory(directory);
                return directory;
            }
        }

        public object RootFolder
        {
            get { return new FeedFolder(StoreDirectory, ""); }
        }

        public bool IsSubscribed(string feedUrl)
        {
            return AllFeeds().Any(feed => feed.Url == feedUrl);
        }

        /// <summary>
        /// The action is only recorded and nothing downloads on its own; on Windows, enabling
        /// background sync has the platform download subscribed feeds on their schedule.
        /// </summary>
        public void BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION action)
        {
            _backgroundSync = action;
        }

        public void AsyncSyncAll()
        {
            List<Feed> feeds = AllFeeds().ToList();
            Task.Run(() =>
            {
                foreach (Feed feed in feeds)
                {
                    try
                    {
                        feed.Download();
                    }
                    catch
                    {
                    }
                }
            });
        }

        private static IEnumerable<Feed> AllFeeds()
        {
            string root = StoreDirectory;
            foreach (string file in Directory.GetFiles(root, "*" + Feed.Extension, SearchOption.AllDirectories))
            {
                yield return new Feed(file);
            }
        }
    }

    internal class FeedsEnum : IFeedsEnum
    {
        private readonly IEnumerable _items;

        public FeedsEnum(IEnumerable items)
        {
            _items = items;
        }

        public IEnumerator GetEnumerator()
        {
            return _items.GetEnumerator();
        }
    }

    internal class FeedFolder : IFeedFolder
    {
        private readonly string _directory;
        private readonly string _path;

        public FeedFolder(string directory, string path)
        {
            _directory = directory;
            _path = path;
        }

        public string Name
        {
            get { return _path.Substring(_path.LastIndexOf('\\') + 1); }
        }

        public string Path
        {
            get { return _path; }
        }

        public object Feeds
        {
            get { return new FeedsEnum(FeedList()); }
        }

        public object Subfolders
        {
            get { return new FeedsEnum(FolderList()); }
        }

        public int TotalItemCount
        {
            get { return FeedList().Sum(feed => feed.ItemElements().Count()) + FolderList().Sum(folder => folder.TotalItemCount); }
        }

        public int TotalUnreadItemCount
        {
            // Nothing marks an item read, so every item counts as unread.
            get { return TotalItemCount; }
        }

        public bool ExistsSubfolder(string folderName)
        {
            return Directory.Exists(System.IO.Path.Combine(_directory, folderName));
        }

        public object CreateSubfolder(string folderName)
        {
            string directory = System.IO.Path.Combine(_directory, folderName);
            if (Directory.Exists(directory))
            {
                throw new InvalidOperationException("Folder already exists: " + folderName);
            }
            Directory.CreateDirectory(directory);
            return new FeedFolder(directory, ChildPath(folderName));
        }

        public object CreateFeed(string feedName, string feedUrl)
        {
            string file = System.IO.Path.Combine(_directory, feedName + Feed.Extension);
            if (File.Exists(file))
            {
                throw new InvalidOperationException("Feed already exists: " + feedName);
            }
            new XElement("feed", new XAttribute("url", feedUrl), new XAttribute("link", "")).Save(file);
            return new Feed(file);
        }

        private string ChildPath(string name)
        {
            return _path == "" ? name : _path + "\\" + name;
        }

        private List<Feed> FeedList()
        {
            return Directory.GetFiles(_directory, "*" + Feed.Extension).OrderBy(file => file, StringComparer.Ordinal).Select(file => new Feed(file)).ToList();
        }

        private List<FeedFolder> FolderList()
        {
            return Directory.GetDirectories(_directory).OrderBy(dir => dir, StringComparer.Ordinal).Select(dir => new FeedFolder(dir, ChildPath(System.IO.Path.GetFileName(dir)))).ToList();
        }
    }

    internal class Feed : IFeed
    {
        public const string Extension = ".feed";
        private static readonly HttpClient _client = new HttpClient();
        private readonly string _file;

        public Feed(string file)
        {
            _file = file;
        }

        public string Name
        {
            get { return System.IO.Path.GetFileNameWithoutExtension(_file); }
        }

        public string Url
        {
            get { return (string)XElement.Load(_file).Attribute("url"); }
        }

        public string Link
        {
            get { return (string)XElement.Load(_file).Attribute("link"); }
        }

        public object Items
        {
            get { return new FeedsEnum(ItemElements().Select(item => new FeedItem(this, item)).ToList()); }
        }

        internal IEnumerable<XElement> ItemElements()
        {
            return XElement.Load(_file).Elements("item");
        }

        /// <summary>
        /// Fetches and parses the whole document before the stored file is replaced, so a failure
        /// throws and leaves the feed as it was.
        /// </summary>
        public void Download()
        {
            string url = Url;
            Uri uri = new Uri(url);
            string text;
            if (uri.IsFile)
            {
                text = File.ReadAllText(uri.LocalPath);
            }
            else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
            {
                text = _client.GetStringAsync(uri).GetAwaiter().GetResult();
            }
            else
            {
                throw new NotSupportedException("Unsupported feed address: " + uri);
            }
            XElement channel = XDocument.Parse(text).Root.Element("channel");
            if (channel == null)
            {
                throw new InvalidDataException("Not an RSS 2.0 document: " + uri);
            }
            XElement stored = new XElement("feed", new XAttribute("url", url), new XAttribute("link", (string)channel.Element("link") ?? ""));
            foreach (XElement item in channel.Elements("item"))
            {
                stored.Add(new XElement("item",
                    new XAttribute("title", (string)item.Element("title") ?? ""),
                    new XAttribute("link", (string)item.Element("link") ?? ""),
                    new XAttribute("pubDate", ParseDate((string)item.Element("pubDate")).ToString("o", CultureInfo.InvariantCulture))));
            }
            string temporary = _file + ".tmp";
            stored.Save(temporary);
            File.Move(temporary, _file, true);
        }

        public void Delete()
        {
            File.Delete(_file);
        }

        private static DateTime ParseDate(string text)
        {
            DateTimeOffset date;
            if (text != null && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out date))
            {
                return date.LocalDateTime;
            }
            return DateTime.MinValue;
        }
    }

    internal class FeedItem : IFeedItem
    {
        private readonly Feed _parent;
        private readonly XElement _item;

        public FeedItem(Feed parent, XElement item)
        {
            _parent = parent;
            _item = item;
        }

        public string Title
        {
            get { return (string)_item.Attribute("title"); }
        }

        public string Link
        {
            get { return (string)_item.Attribute("link"); }
        }

        public DateTime PubDate
        {
            get { return DateTime.Parse((string)_item.Attribute("pubDate"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind); }
        }

        public object Parent
        {
            get { return _parent; }
        }
    }
}
