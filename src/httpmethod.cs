/*
 * Downloads a URL's body as a string with a blocking GET, used by get_source.
 */
using System.Net;

namespace Proxy_Grabber_scrapper_WPF
{
    class httpmethod
    {
        public static string get(string url)
        {
            // These settings apply to the whole process, so later HTTPS requests use TLS 1.2 as
            // well.
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(url);

            httpWebRequest.Method = "GET";
            // Allows 5000 ms for the response; a timeout throws WebException, which get_source
            // catches.
            httpWebRequest.Timeout = 5000;
            httpWebRequest.UserAgent = "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Ubuntu Chromium/37.0.2062.94 Chrome/37.0.2062.94 Safari/537.36";
            var httpResponse = httpWebRequest.GetResponse();
            using (var streamReader = new System.IO.StreamReader(httpResponse.GetResponseStream()))
            {
                return streamReader.ReadToEnd();
            }
        }
    }
}
