// Stand-in for Plugin.DownloadManager (Plugin.DownloadManager.Abstractions): IDownloadManager, IDownloadFile, DownloadFileStatus.
using System;
using System.ComponentModel;

namespace Plugin.DownloadManager.Abstractions
{
    public enum DownloadFileStatus
    {
        INITIALIZED,
        PENDING,
        RUNNING,
        COMPLETED,
        CANCELED,
        FAILED
    }

    // PropertyChanged is raised for Status, TotalBytesExpected and TotalBytesWritten.
    public interface IDownloadFile : INotifyPropertyChanged
    {
        string Url { get; }
        DownloadFileStatus Status { get; }
        // Bytes the server announced (Content-Length); 0 while unknown.
        float TotalBytesExpected { get; }
        float TotalBytesWritten { get; }
    }

    public interface IDownloadManager
    {
        // Chooses where a file is stored; set by the app. When null, the file goes to the temp folder under its URL's name.
        Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }

        IDownloadFile CreateDownloadFile(string url);
        void Start(IDownloadFile file, bool mobileNetworkAllowed = true);
    }
}
