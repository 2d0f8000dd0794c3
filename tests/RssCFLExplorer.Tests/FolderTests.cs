/*
 * Tests Folder and mFeed, the view models of the folder tree, the feed list and the item lists,
 * over the feed store stand-in. Each test points the store at a new temporary directory and
 * downloads its feeds from RSS files that it writes there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Feeds.Interop;
using RssCFLExplorer;
using Xunit;

namespace RssCFLExplorer.Tests
{
    /// <summary>
    /// Each test builds its feeds through the store interfaces, then reads them back through new
    /// Folder or mFeed objects, so every expected list comes from the files on disk. AddFeed
    /// downloads each feed once, from the file URL that WriteRss returns. Dispose removes the whole
    /// temporary directory, RSS sources and store together.
    /// </summary>
    public class FolderTests : IDisposable
    {
        private readonly string _directory;
        private readonly IFeedFolder _root;

        public FolderTests()
        {
            _directory = Path.Combine(Path.GetTempPath(), "rsscfl-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(_directory);
            // The store gets its own subdirectory, which StoreDirectory creates on first access.
            // The variable is set before RootFolder is read because StoreDirectory reads it on
            // every access.
            Environment.SetEnvironmentVariable(FeedsManagerClass.StoreVariable, Path.Combine(_directory, "store"));
            _root = (IFeedFolder)new FeedsManagerClass().RootFolder;
        }

        public void Dispose()
        {
            Directory.Delete(_directory, true);
        }

        private string WriteRss(string name, params int[] days)
        {
            string file = Path.Combine(_directory, name + ".xml");
            // Item titles are the feed name plus the item's position, and each day is a day of one
            // fixed month in UTC. For example, WriteRss("A", 2, 5) writes A0 on day 2 and A1 on
            // day 5.
            string items = String.Concat(days.Select((day, i) => "<item><title>" + name + i + "</title><link>http://example.org/" + name + i + "</link><pubDate>" + new DateTime(2024, 1, day, 0, 0, 0, DateTimeKind.Utc).ToString("r") + "</pubDate></item>"));
            File.WriteAllText(file, "<rss version=\"2.0\"><channel><title>" + name + "</title><link>http://example.org/" + name + "</link>" + items + "</channel></rss>");
            return new Uri(file).AbsoluteUri;
        }

        private IFeed AddFeed(IFeedFolder folder, string name, params int[] days)
        {
            IFeed feed = (IFeed)folder.CreateFeed(name, WriteRss(name, days));
            feed.Download();
            return feed;
        }

        private static List<string> Titles(IEnumerable<IFeedItem> items)
        {
            return items.Select(item => item.Title).ToList();
        }

        [Fact]
        public void RootFolderShowsSubfoldersAndFeedsAndAllFeedsBreadthFirst()
        {
            IFeedFolder news = (IFeedFolder)_root.CreateSubfolder("News");
            IFeedFolder sports = (IFeedFolder)_root.CreateSubfolder("Sports");
            IFeedFolder tech = (IFeedFolder)news.CreateSubfolder("Tech");
            // Feeds are added out of name order, so the order asserted below comes from the
            // listing, not from creation.
            AddFeed(_root, "A", 1);
            AddFeed(tech, "C", 3);
            AddFeed(news, "B", 2, 4);
            AddFeed(sports, "D", 5);

            Folder folder = new Folder();
            folder.FullPath = "";

            Assert.Equal(new[] { "News", "Sports" }, folder.SubFolders.Select(f => f.Name));
            Assert.Equal(new[] { "A" }, folder.Feeds.Select(f => f.Name));
            // The order is breadth-first: the root's A, then News's B and Sports's D, then Tech's
            // C. TotalItems adds 1 + 2 + 1 + 1 = 5.
            Assert.Equal(new[] { "A", "B", "D", "C" }, folder.AllFeeds.Select(f => f.Name));
            Assert.Equal(5, folder.TotalItems);
            Folder newsFolder = folder.SubFolders[0];
            Assert.Equal(new[] { "Tech" }, newsFolder.SubFolders.Select(f => f.Name));
            Assert.Equal(new[] { "B", "C" }, newsFolder.AllFeeds.Select(f => f.Name));
        }

        [Fact]
        public void FeedItemsAreListedNewestFirst()
        {
            mFeed feed = new mFeed();
            feed.Feed = AddFeed(_root, "A", 2, 5, 1, 9);

            // A0 to A3 fall on days 2, 5, 1 and 9, so newest first is A3 (9), A1 (5), A0 (2), A2
            // (1).
            Assert.Equal(new[] { "A3", "A1", "A0", "A2" }, Titles(feed.Items));
        }

        [Fact]
        public void ItemsWithEqualDatesKeepTheFeedsOrder()
        {
            mFeed feed = new mFeed();
            feed.Feed = AddFeed(_root, "A", 10, 8, 5, 8, 10);

            // The days are 10, 8, 5, 8, 10. The ties A0/A4 and A1/A3 stay in feed order, and A2 on
            // day 5 comes last.
            Assert.Equal(new[] { "A0", "A4", "A1", "A3", "A2" }, Titles(feed.Items));
        }

        [Fact]
        public void EmptyFolderListsNothing()
        {
            _root.CreateSubfolder("Empty");
            Folder folder = new Folder();
            folder.FullPath = "";
            Folder empty = folder.SubFolders.Single();

            Assert.Empty(empty.SubFolders);
            Assert.Empty(empty.Feeds);
            Assert.Empty(empty.AllFeeds);
            Assert.Empty(empty.AllItems);
            Assert.Equal(0, empty.TotalItems);
            Assert.Empty(folder.AllFeeds);
        }

        [Fact]
        public void FailedDownloadKeepsTheFeedsLastItems()
        {
            IFeed feed = AddFeed(_root, "A", 3, 7);
            // A's source loses its channel, so the next download throws and A keeps the items of
            // its first download.
            File.WriteAllText(Path.Combine(_directory, "A.xml"), "<html>not a feed</html>");
            Assert.ThrowsAny<Exception>(() => feed.Download());
            // B points at a file that does not exist, so it keeps the empty item list that
            // CreateFeed wrote.
            IFeed missing = (IFeed)_root.CreateFeed("B", new Uri(Path.Combine(_directory, "missing.xml")).AbsoluteUri);
            Assert.ThrowsAny<Exception>(() => missing.Download());

            Folder folder = new Folder();
            folder.FullPath = "";

            Assert.Equal(new[] { "A", "B" }, folder.AllFeeds.Select(f => f.Name));
            Assert.Equal(new[] { "A1", "A0" }, Titles(folder.AllFeeds[0].Items));
            Assert.Empty(folder.AllFeeds[1].Items);
        }
    }
}
