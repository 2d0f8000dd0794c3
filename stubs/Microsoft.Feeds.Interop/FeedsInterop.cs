/*
 * Stands in for the Windows RSS Platform's COM interop types (Microsoft.Feeds.Interop), which exist
 * only on Windows. Only the members that RssCFLExplorer calls are declared; like the COM interop,
 * collections and created objects are returned as object and cast by the caller.
 */
using System;
using System.Collections;

namespace Microsoft.Feeds.Interop
{
    public enum FEEDS_BACKGROUNDSYNC_ACTION
    {
        FBSA_ENABLE
    }

    public interface IFeedsEnum : IEnumerable
    {
    }

    public interface IFeedsManager
    {
        object RootFolder { get; }
        bool IsSubscribed(string feedUrl);
        void BackgroundSync(FEEDS_BACKGROUNDSYNC_ACTION action);
        void AsyncSyncAll();
    }

    public interface IFeedFolder
    {
        object Feeds { get; }
        object Subfolders { get; }
        string Name { get; }
        string Path { get; }
        int TotalItemCount { get; }
        int TotalUnreadItemCount { get; }
        bool ExistsSubfolder(string folderName);
        object CreateSubfolder(string folderName);
        object CreateFeed(string feedName, string feedUrl);
    }

    public interface IFeed
    {
        string Name { get; }
        string Link { get; }
        object Items { get; }
        void Download();
        void Delete();
    }

    public interface IFeedItem
    {
        string Title { get; }
        string Link { get; }
        DateTime PubDate { get; }
        object Parent { get; }
    }
}
