/*
 * Tests httpmethod.get against a local HttpListener that answers one request. serve_once starts
 * that listener on a free loopback port and answers on a background task, and each test calls get
 * on the returned URL to check either the body or the WebException raised for an error status.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Proxy_Grabber_scrapper_WPF.Tests
{
    public class httpmethodTests
    {
        /// <summary>
        /// Serves one request on 127.0.0.1 with the given status and body, and returns its URL.
        /// </summary>
        static string serve_once(int status, string body)
        {
            // Port 0 makes the system choose a free port, which is read back and released so
            // HttpListener can bind it.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string url = string.Format("http://127.0.0.1:{0}/", port);
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // The listener is started before the URL is returned, so the request waits until this
            // task takes it; after one response the listener stops.
            Task.Run(() =>
            {
                var context = listener.GetContext();
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.StatusCode = status;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
                listener.Stop();
            });
            return url;
        }

        [Fact]
        public void get_returns_the_body_the_server_sent()
        {
            string body = "192.0.2.1:8080\r\n192.0.2.2:3128\r\n";
            Assert.Equal(body, httpmethod.get(serve_once(200, body)));
        }

        [Fact]
        public void get_throws_WebException_on_an_error_status()
        {
            string url = serve_once(404, "not found");
            var e = Assert.Throws<WebException>(() => httpmethod.get(url));
            // The exception carries the server's response, which shows that the 404 reached the
            // caller.
            Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)e.Response).StatusCode);
        }
    }
}
