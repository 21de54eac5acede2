/*
 * Tests NetUtil's HTTP helpers against an in-process server. LocalServer is a class fixture shared
 * by all tests in NetUtilTests. It takes a free loopback port and answers each request on a pool
 * thread with a body chosen by path: a short page, an echo of the request, a body that stays empty
 * until the third call, 100000 bytes, an empty body, a chunked body, or 404 for any other path.
 * The test class keeps only the server's base URL.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace ValvoVel.Tests
{
    /// <summary>
    /// A local HttpListener on 127.0.0.1 that serves the pages the tests ask for.
    /// </summary>
    public sealed class LocalServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Counts calls to /empty-twice over the fixture's whole life, since every test shares one
        /// server.
        /// </summary>
        int emptyAnswers;
        public readonly string Url;

        public LocalServer()
        {
            // Binding to port 0 lets the system pick a free port. The probe is then stopped so
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            // Dispose closes the listener, which makes GetContext throw and ends this loop.
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                // Each request gets its own thread, so a write to a client that gave up (GetFileSize
                // reads only the headers) cannot hold up the next request.
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string body = "";
            switch (request.Url.AbsolutePath)
            {
                case "/page": body = "hello"; break;
                case "/post":
                    // Echoing the method, content type and body lets a test see how
                    // DownloadContent sends form data.
                    body = request.HttpMethod + " " + request.ContentType + " " +
                        new StreamReader(request.InputStream).ReadToEnd();
                    break;
                // The first two calls get an empty body and later calls get "third", so a retry
                // must make at least three requests.
                case "/empty-twice": body = ++emptyAnswers > 2 ? "third" : ""; break;
                case "/file": body = new string('x', 100000); break;
                case "/blank": break;
                case "/chunked": body = "abc"; context.Response.SendChunked = true; break;
                default: context.Response.StatusCode = 404; break;
            }
            byte[] data = Encoding.ASCII.GetBytes(body);
            // Chunked replies get no Content-Length, so the client sees their size as unknown.
            if (!context.Response.SendChunked) context.Response.ContentLength64 = data.Length;
            try
            {
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    public class NetUtilTests : IClassFixture<LocalServer>
    {
        readonly string url;

        public NetUtilTests(LocalServer server)
        {
            url = server.Url;
        }

        [Fact]
        public void Exists()
        {
            // A 200 answer counts as existing, while a 404 and text that is not a URL do not.
            Assert.True(NetUtil.Exists(url + "page"));
            Assert.False(NetUtil.Exists(url + "missing"));
            Assert.False(NetUtil.Exists("not a url"));
        }

        [Fact]
        public void ToAbsoluteURL()
        {
            // A query-only reference keeps the base path and replaces its query. "../" climbs one
            // folder, so a/x/y.html with ../b/c.html gives a/b/c.html.
            Assert.Equal("http://h.com/list?p=2", NetUtil.ToAbsoluteURL("?p=2", "http://h.com/list?p=1"));
            Assert.Equal("http://h.com/a/b/c.html", NetUtil.ToAbsoluteURL("../b/c.html", "http://h.com/a/x/y.html"));
            Assert.Equal("http://h.com/d/?q", NetUtil.ToAbsoluteURL("?q", "http://h.com/d/"));
        }

        [Fact]
        public void DownloadContentGetsPostsAndRetries()
        {
            Assert.Equal("hello", NetUtil.DownloadContent(url + "page"));
            // A 404 gives an empty string rather than an exception.
            Assert.Equal("", NetUtil.DownloadContent(url + "missing"));
            // A second argument is sent as a POST body with the form-urlencoded content type.
            Assert.Equal("POST application/x-www-form-urlencoded a=1&b=2", NetUtil.DownloadContent(url + "post", "a=1&b=2"));
            // Retries until a non-empty body comes back, at most 10 tries. Here it succeeds on the
            // third.
            Assert.Equal("third", NetUtil.TryDownloadContent(url + "empty-twice", 10));
        }

        [Fact]
        public void GetFileSizeAndDownloadFile()
        {
            // The size is read from the Content-Length of the 100000-byte answer.
            Assert.Equal(100000, NetUtil.GetFileSize(url + "file"));
            string path = Path.GetTempFileName();
            NetUtil.DownloadFile(url + "file", path);
            Assert.Equal(100000, new FileInfo(path).Length);
            File.Delete(path);
            // With the third argument false, the same file is still written in full.
            NetUtil.DownloadFile(url + "file", path, false);
            Assert.Equal(100000, new FileInfo(path).Length);
            // No Content-Length (size -1) and an empty file (size 0) are each downloaded once.
            Thread download = new Thread(() => NetUtil.DownloadFile(url + "chunked", path)) { IsBackground = true };
            download.Start();
            Assert.True(download.Join(5000));
            Assert.Equal(3, new FileInfo(path).Length);
            File.Delete(path);
            NetUtil.DownloadFile(url + "blank", path);
            // An empty body still creates the file.
            Assert.True(File.Exists(path));
        }

        [Fact]
        public void SetConnectionLimit()
        {
            // Sets both the process-wide default limit and the limit of this host's service point.
            NetUtil.SetConnectionLimit(url, 7);
            Assert.Equal(7, ServicePointManager.DefaultConnectionLimit);
            Assert.Equal(7, ServicePointManager.FindServicePoint(new Uri(url)).ConnectionLimit);
        }
    }
}
