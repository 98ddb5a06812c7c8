using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ALNEVIO.RSProduction.Framework.UI
{
    /// <summary>
    /// Watches a local file for changes (the PDF viewer reloads its document on them).
    /// </summary>
    public static class FileSystemHelper
    {
        /// <summary>
        /// The path may be a file path or a file URI; a document on the web throws (it has no file
        /// to watch). Changes and creations go to changed, renames to renamed.
        /// </summary>
        public static FileSystemWatcher WatchPathForChanges(string path, FileSystemEventHandler changed, RenamedEventHandler renamed, NotifyFilters filters)
        {
            var file = new Uri(path).LocalPath;
            var watcher = new FileSystemWatcher(Path.GetDirectoryName(file), Path.GetFileName(file)) { NotifyFilter = filters };
            watcher.Changed += changed;
            watcher.Created += changed;
            watcher.Renamed += renamed;
            watcher.EnableRaisingEvents = true;
            return watcher;
        }
    }

    /// <summary>
    /// Watches a document on the web: its headers (Last-Modified, ETag, length) are read every
    /// few seconds until the watch is cancelled, and a change calls back with the address.
    /// </summary>
    public static class WebWatcher
    {
        const int PollMilliseconds = 5000;

        public static void WatchURLForChanges(Uri uri, Action<Uri> changed, CancellationTokenSource cancellation)
        {
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                return;
            var token = cancellation.Token;
            Task.Run(async () =>
            {
                using (var client = new HttpClient())
                {
                    string last = null;
                    while (!token.IsCancellationRequested)
                    {
                        try
                        {
                            using (var answer = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, uri), token))
                            {
                                var stamp = answer.Content.Headers.LastModified + "|" + answer.Headers.ETag + "|" + answer.Content.Headers.ContentLength;
                                if (last != null && stamp != last)
                                    changed(uri);
                                last = stamp;
                            }
                            await Task.Delay(PollMilliseconds, token);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                        catch (HttpRequestException)
                        {
                            await Task.Delay(PollMilliseconds);
                        }
                    }
                }
            });
        }
    }
}
