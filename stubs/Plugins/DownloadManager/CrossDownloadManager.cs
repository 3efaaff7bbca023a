// Stand-in for Plugin.DownloadManager: CrossDownloadManager.Current, a real HTTP download (HttpClient) into the path the app names.
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Plugin.DownloadManager.Abstractions;

namespace Plugin.DownloadManager
{
    public static class CrossDownloadManager
    {
        static readonly Lazy<IDownloadManager> current = new Lazy<IDownloadManager>(() => new DownloadManagerImplementation());

        public static IDownloadManager Current
        {
            get { return current.Value; }
        }
    }

    public class DownloadFileImplementation : IDownloadFile
    {
        DownloadFileStatus status = DownloadFileStatus.INITIALIZED;
        float totalBytesExpected;
        float totalBytesWritten;

        // Where Start wrote the file (PathNameForDownloadedFile's answer).
        internal string DestinationPathName;
        // PropertyChanged goes through the context Start was called on (the app's main thread), as the UI expects.
        internal SynchronizationContext Context;

        public DownloadFileImplementation(string url)
        {
            Url = url;
        }

        public string Url { get; }

        public DownloadFileStatus Status
        {
            get { return status; }
            internal set { status = value; OnPropertyChanged(nameof(Status)); }
        }

        public float TotalBytesExpected
        {
            get { return totalBytesExpected; }
            internal set { totalBytesExpected = value; OnPropertyChanged(nameof(TotalBytesExpected)); }
        }

        public float TotalBytesWritten
        {
            get { return totalBytesWritten; }
            internal set { totalBytesWritten = value; OnPropertyChanged(nameof(TotalBytesWritten)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler == null)
                return;
            var args = new PropertyChangedEventArgs(name);
            var context = Context;
            if (context != null && SynchronizationContext.Current != context)
                context.Send(_ => handler(this, args), null);
            else
                handler(this, args);
        }
    }

    class DownloadManagerImplementation : IDownloadManager
    {
        static readonly HttpClient client = new HttpClient();
        // Progress is reported at most once per this many bytes (and at the end).
        const int ReportStep = 64 * 1024;

        public Func<IDownloadFile, string> PathNameForDownloadedFile { get; set; }

        public IDownloadFile CreateDownloadFile(string url)
        {
            return new DownloadFileImplementation(url);
        }

        /// <summary>
        /// mobileNetworkAllowed is ignored in this stub, so the download uses whatever network the
        /// host has, unlike the plugin, which can hold a download to Wi-Fi when it is false.
        /// </summary>
        public void Start(IDownloadFile file, bool mobileNetworkAllowed = true)
        {
            var f = file as DownloadFileImplementation
                ?? throw new ArgumentException("Not a file made by CreateDownloadFile", nameof(file));
            if (f.Status == DownloadFileStatus.PENDING || f.Status == DownloadFileStatus.RUNNING)
                return;
            f.Context = SynchronizationContext.Current;
            f.DestinationPathName = PathNameForDownloadedFile?.Invoke(f)
                ?? Path.Combine(Path.GetTempPath(), new Uri(f.Url).Segments.Last());
            f.Status = DownloadFileStatus.PENDING;
            // The transfer runs as a task inside this process over HttpClient, whereas the plugin
            // hands it to the platform's own download service.
            Task.Run(() => Download(f));
        }

        static async Task Download(DownloadFileImplementation f)
        {
            var path = f.DestinationPathName;
            try
            {
                using (var response = await client.GetAsync(f.Url, HttpCompletionOption.ResponseHeadersRead))
                {
                    response.EnsureSuccessStatusCode();
                    var dir = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(dir))
                        Directory.CreateDirectory(dir);
                    f.TotalBytesExpected = response.Content.Headers.ContentLength ?? 0;
                    f.Status = DownloadFileStatus.RUNNING;
                    using (var input = await response.Content.ReadAsStreamAsync())
                    using (var output = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        var buffer = new byte[16 * 1024];
                        long written = 0, reported = 0;
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read);
                            written += read;
                            if (written - reported >= ReportStep)
                            {
                                reported = written;
                                f.TotalBytesWritten = written;
                            }
                        }
                        if (reported != written || written == 0)
                            f.TotalBytesWritten = written;
                    }
                }
                f.Status = DownloadFileStatus.COMPLETED;
            }
            catch (Exception)
            {
                TryDelete(path);
                f.Status = DownloadFileStatus.FAILED;
            }
        }

        static void TryDelete(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
