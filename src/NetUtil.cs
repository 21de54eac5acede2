/*
 * Offers HTTP helpers built on HttpWebRequest and WebClient: probing a URL, resolving relative
 * links, fetching page text by GET or form POST, and downloading files with an optional size
 * check. The size check first asks the server for Content-Length through GetFileSize and then
 * downloads until the local file length matches.
 */
using System;
using System.Net;
using System.Text;
using System.IO;

namespace ValvoVel
{
    public static class NetUtil
    {
        private static CookieContainer cookieContainer = new CookieContainer();

        /// <summary>
        /// Each read returns a new WebClient, so no settings or headers carry over between calls.
        /// </summary>
        private static WebClient WebClient 
        {
            get
            {
                return new WebClient();
            }
        }

        /// <summary>
        /// True only when the response status is 200 OK. Any exception, including the WebException
        /// that GetResponse raises for error statuses, yields false.
        /// </summary>
        public static bool Exists(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK) return false;
                }
            }
            catch { return false; }
            return true;
        }

        /// <summary>
        /// A query-only reference such as "?p=2" is joined by hand: if the base's last "?" comes
        /// after its last "/", the old query is cut first, so a base ending in "/a?p=1" ends in
        /// "/a?p=2", while a base ending in "/" simply gains "?p=2". Any other reference is
        /// resolved by Uri's own relative resolution.
        /// </summary>
        public static string ToAbsoluteURL(string relativeURL, string absoluteURL)
        {
            if (relativeURL.StartsWith("?"))
            {
                if (absoluteURL.EndsWith("/"))
                {
                    return absoluteURL + relativeURL;
                }
                else
                {
                    if (!absoluteURL.Contains("?")) return absoluteURL + relativeURL;
                    else
                    {
                        int pos = absoluteURL.LastIndexOf('?');
                        if (pos > absoluteURL.LastIndexOf('/'))
                        {
                            absoluteURL = absoluteURL.Remove(pos);
                            return absoluteURL + relativeURL;
                        }
                        else
                        {
                            return absoluteURL + relativeURL;
                        }
                    }
                }
            }
            else
            {
                Uri baseUri = new Uri(absoluteURL);
                Uri uri = new Uri(baseUri, relativeURL);

                return uri.AbsoluteUri;
            }
        }

        /// <summary>
        /// A WebException yields an empty string, so a failed request and an empty page look the
        /// same to callers; other exceptions pass through.
        /// </summary>
        public static string DownloadContent(string pageURL)
        {
            string result = string.Empty;

            try
            {
                result = WebClient.DownloadString(pageURL);
            }
            catch (WebException) 
            {
                return string.Empty;
            }

            return result;
        }

        /// <summary>
        /// Sends postData as ASCII form-urlencoded content, setting ContentLength before writing
        /// the body, and reads the whole response as text. Unlike the GET overload, network errors
        /// are not caught here.
        /// </summary>
        public static string DownloadContent(string pageURL, string postData)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] bytes = encoding.GetBytes(postData);

            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(pageURL);

            httpWebRequest.Method = "POST";
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.ContentLength = bytes.Length;
            Stream stream = httpWebRequest.GetRequestStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();

            HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse();
            string result = new StreamReader(response.GetResponseStream()).ReadToEnd();
            response.Close();

            return result;
        }

        /// <summary>
        /// Keeps calling DownloadContent, sleeping sleepInterval milliseconds between calls, until
        /// a non-empty body comes back, with no attempt limit.
        /// </summary>
        public static string TryDownloadContent(string pageURL, int sleepInterval)
        {
            string result = DownloadContent(pageURL);
            while (result.Equals(string.Empty))
            {
                System.Threading.Thread.Sleep(sleepInterval);
                result = DownloadContent(pageURL);
            }
            return result;
        }

        public static void DownloadFile(string url, string filePath)
        {
            DownloadFile(url, filePath, true);
        }

        /// <summary>
        /// Downloads again until the local length equals the server's Content-Length. If the server
        /// reports -1 (unknown), the file is downloaded once.
        /// </summary>
        public static void DownloadFile(string url, string filePath, bool verifyAfterDownload)
        {
            if (verifyAfterDownload)
            {
                // The expected size is fetched once, before the first download.
                long fileSize = GetFileSize(url), localFileSize = 0;

                do
                {
                    WebClient.DownloadFile(url, filePath);
                    localFileSize = new FileInfo(filePath).Length;
                } while (fileSize >= 0 && localFileSize != fileSize);
            }
            else
                WebClient.DownloadFile(url, filePath);
        }

        /// <summary>
        /// Reads only the response headers: the response is closed and the request aborted before
        /// any body is read. The result is -1 when the server sends no Content-Length, and an error
        /// status raises a WebException.
        /// </summary>
        public static long GetFileSize(string url)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Credentials = CredentialCache.DefaultCredentials;
            req.UserAgent = "Foo";
            req.Accept = "*/*";
            HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
            long contentLength = resp.ContentLength;
            resp.Close();
            req.Abort();
            return contentLength;
        }

        /// <summary>
        /// Sets both the process-wide default for new service points and the limit of the existing
        /// service point for this host.
        /// </summary>
        public static void SetConnectionLimit(string uriString, int numberOfConnection)
        {
            ServicePointManager.DefaultConnectionLimit = numberOfConnection;
            ServicePointManager.FindServicePoint(new Uri(uriString)).ConnectionLimit = numberOfConnection;
        }
    }
}
