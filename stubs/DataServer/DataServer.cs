// Stands in for the data-update server that the app downloads newer data from: a loopback HTTP server serving the files of a folder by their relative path.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace DataServer
{
    /// <summary>
    /// Answers GET /RELATIVE/PATH with the file of that path under the folder (200 with the file's bytes), or
    /// 404 when there is no such file; anything else is 405. The files are read at each request, so changes
    /// to the folder show at once. Listens on the loopback address, on a free port.
    /// </summary>
    public sealed class DataServer : IDisposable
    {
        private readonly string root;
        private readonly TcpListener listener;
        private readonly CancellationTokenSource stop = new CancellationTokenSource();

        private DataServer(string folder)
        {
            root = Path.GetFullPath(folder);
            listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = new Uri("http://" + listener.LocalEndpoint + "/");
            _ = Task.Run(AcceptAsync);
        }

        /// <summary>
        /// The server's address, ending with a slash (http://HOST:PORT/).
        /// </summary>
        public Uri Url { get; }

        public static DataServer Start(string folder)
        {
            return new DataServer(folder);
        }

        public void Dispose()
        {
            stop.Cancel();
            listener.Stop();
        }

        private async Task AcceptAsync()
        {
            while (!stop.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync(stop.Token);
                }
                catch (Exception e) when (e is OperationCanceledException || e is SocketException || e is ObjectDisposedException)
                {
                    return;
                }
                _ = Task.Run(() => ServeAsync(client));
            }
        }

        /// <summary>
        /// One request a connection: the request line is read, the headers are skipped, the answer is sent and
        /// the connection closed.
        /// </summary>
        private async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var request = (await reader.ReadLineAsync() ?? string.Empty).Split(' ');
                    string header;
                    while (!string.IsNullOrEmpty(header = await reader.ReadLineAsync()))
                    {
                    }

                    if (request.Length < 2 || request[0] != "GET")
                    {
                        await AnswerAsync(stream, "405 Method Not Allowed", null);
                        return;
                    }

                    var path = FilePath(request[1]);
                    if (path == null || !File.Exists(path))
                    {
                        await AnswerAsync(stream, "404 Not Found", null);
                        return;
                    }

                    using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                    {
                        await AnswerAsync(stream, "200 OK", file);
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
                {
                    // The client went away; nothing to answer.
                }
            }
        }

        /// <summary>
        /// The file a request target names, or null when it lies outside the folder.
        /// </summary>
        private string FilePath(string target)
        {
            var query = target.IndexOfAny(new[] { '?', '#' });
            var relative = Uri.UnescapeDataString(query < 0 ? target : target.Substring(0, query)).TrimStart('/');
            var path = Path.GetFullPath(Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar)));
            return path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) ? path : null;
        }

        private static async Task AnswerAsync(Stream stream, string status, Stream body)
        {
            var head = "HTTP/1.1 " + status + "\r\n"
                + "Content-Type: application/octet-stream\r\n"
                + "Content-Length: " + (body?.Length ?? 0) + "\r\n"
                + "Connection: close\r\n\r\n";
            var bytes = Encoding.ASCII.GetBytes(head);
            await stream.WriteAsync(bytes, 0, bytes.Length);
            if (body != null)
            {
                await body.CopyToAsync(stream);
            }
            await stream.FlushAsync();
        }
    }
}
