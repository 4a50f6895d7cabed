/*
 * Fetches proxy lists from two web sources, checks each proxy by sending one request through it,
 * and reports progress in listbox1. A button click starts a worker thread that runs the fetch
 * methods in a fixed order. Each fetch gets its text through get_source and passes it to a parser,
 * which runs on the UI thread through Dispatcher.Invoke and adds host:port entries to the list for
 * that type. proxy_check then tests each list in parallel, adds working entries to the Valid lists
 * and appends them to a text file under sync_lock, after which the thread prints the totals. The
 * lists are fields shared by the UI thread and the worker threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Proxy_Grabber_scrapper_WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        [DllImport("Gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        private static extern IntPtr CreateRoundRectRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidthEllipse, int nHeightEllipse);

        /// <summary>
        /// Applies one Timeout, in milliseconds, both to the wait for the response and to each
        /// stream read or write. Inside MainWindow this class hides System.Net.WebClient, so
        /// proxy_check uses it.
        /// </summary>
        private class WebClient : System.Net.WebClient
        {
            public int Timeout { get; set; }
            protected override WebRequest GetWebRequest(Uri uri)
            {
                WebRequest w = base.GetWebRequest(uri);
                w.Timeout = Timeout;
                ((HttpWebRequest)w).ReadWriteTimeout = Timeout;
                return w;
            }

        }
        // Event Drag Drop Form
        [DllImport("user32.DLL", EntryPoint = "ReleaseCapture")]
        private static extern void ReleaseCapture();
        [DllImport("user32.DLL", EntryPoint = "SendMessage")]
        private static extern void SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        //End Drag Drop Form
        private List<string> list_proxi = new List<string>();
        /// <summary>
        /// Grabbed entries per type, each as "host:port"; list_proxi gets http entries from both
        /// sources. During grabbing they change only inside the parsers' Dispatcher.Invoke calls.
        /// </summary>
        private List<string> list_socks4 = new List<string>();
        private List<string> list_socks5 = new List<string>();
        /// <summary>
        /// Filled by proxy_check's parallel workers, so every Add is made under sync_lock.
        /// </summary>
        private List<string> Valid_http = new List<string>();
        private List<string> Valid_socks4 = new List<string>();
        private List<string> Valid_socks5 = new List<string>();
        private List<string> Invalid = new List<string>();
        /// <summary>
        /// Also keeps lines appended to the WorkingBro files by different workers from
        /// interleaving.
        /// </summary>
        private readonly object sync_lock = new object();
        /// <summary>
        /// 1 means the next button click starts a run; 0 means the next click only sets it back to
        /// 1.
        /// </summary>
        private int on = 1;
        /// <summary>
        /// The run last started; the next run waits for it to end before it clears the lists.
        /// </summary>
        private Thread last_run;


        public MainWindow()
        {
            InitializeComponent();
        }

        private void Close_App_Click(object sender, RoutedEventArgs e)
        {
            // Ends the process at once with code -1, even in the middle of a check.
            Environment.Exit(-1);
        }

        private void run()
        {

        }
        /// <summary>
        /// The three API methods differ only in the proxytype query value and the type passed on.
        /// They run on the run thread, so the blocking request does not freeze the window.
        /// </summary>
        void proxy1()
        {
            string a = "https://api.proxyscrape.com/?request=getproxies&proxytype=http&timeout=10000&country=all&ssl=all&anonymity=all";
            string source = get_source(a);
            start_grab_api1(source, "http");
        }
        void proxy_socks4()
        {
            string a = "https://api.proxyscrape.com/?request=getproxies&proxytype=socks4&timeout=10000&country=all&ssl=all&anonymity=all";
            string source = get_source(a);
            start_grab_api1(source, "socks4");
        }
        void proxy_socks5()
        {
            string a = "https://api.proxyscrape.com/?request=getproxies&proxytype=socks5&timeout=10000&country=all&ssl=all&anonymity=all";
            string source = get_source(a);
            start_grab_api1(source, "socks5");
        }

        /// <summary>
        /// httpmethod.get for the run thread. A failed fetch is listed and gives no proxies, so the
        /// other lists are still grabbed and checked.
        /// </summary>
        string get_source(string url)
        {
            try
            {
                return httpmethod.get(url);
            }
            catch (WebException ex)
            {
                Dispatcher.Invoke(new Action(() => {
                    listbox1.Items.Add(string.Format("Failed {0} : {1}", url, ex.Message));
                }));
                // Empty text gives no regex matches, so the parser adds nothing and reports the
                // list's current count.
                return "";
            }
        }

        void start_grab_api1(string source, string type_proxy)
        {
            // The whole parse runs on the UI thread, so the counts shown match the lists.
            Dispatcher.Invoke(new Action(() =>
            {
                string pattern = @"(.*):(.*)";
                foreach (Match item in Regex.Matches(source, pattern))
                {
                    string a = item.Value;
                    // Callers pass exactly "http", "socks4" or "socks5", so only one branch
                    // matches.
                    if (type_proxy.Contains("http"))
                    {
                        list_proxi.Add(a);
                    }
                    if (type_proxy.Contains("socks4"))
                    {
                        list_socks4.Add(a);
                    }
                    if (type_proxy.Contains("socks5"))
                    {
                        list_socks5.Add(a);
                    }

                }
                if (type_proxy.Contains("http"))
                {
                    // This is the list's total, not the number of matches from this call.
                    this.listbox1.Items.Add(string.Format("Found {0} Http From API 1", list_proxi.Count()));
                }
                if (type_proxy.Contains("socks4"))
                {
                    this.listbox1.Items.Add(string.Format("Found {0} Socks4 From API 1", list_socks4.Count()));
                }
                if (type_proxy.Contains("socks5"))
                {
                    this.listbox1.Items.Add(string.Format("Found {0} Socks5 From API 1", list_socks5.Count()));
                }
            }));
        }

        void proxy2()
        {
            string a = "https://us-proxy.org/";
            string source = get_source(a);
            start_grab_api2(source);
        }

        void start_grab_api2(string source)
        {
            Dispatcher.Invoke(new Action(() => {
                int count_api1 = list_proxi.Count();
                // Each match is two adjacent cells; the lazy groups keep it to a single pair.
                string pattern = @"<td>(.*?)</td><td>(.*?)</td>";
                foreach (Match item in Regex.Matches(source, pattern))
                {
                    string a = item.Value.Replace(@"<td>", "");
                    if (a.Contains("."))
                    {
                        string[] b = a.Split(new[] { "</td>" }, StringSplitOptions.None);
                        string proxies = string.Format("{0}:{1}", b[0], b[1]);
                        list_proxi.Add(proxies);
                    }
                }
                // Subtracting count_api1 reports only this source's additions.
                this.listbox1.Items.Add(string.Format("Found {0} Proxies From API 2", list_proxi.Count() - count_api1));
            }));

        }
        void proxy_check(string type_proxy)
        {
            List<string> list_type = type_proxy == "socks4" ? list_socks4 : type_proxy == "socks5" ? list_socks5 : list_proxi;
            // Up to 100 checks run at once. ForEach returns only when all are done, so the run
            // thread checks one type after another.
            Parallel.ForEach(list_type, new ParallelOptions { MaxDegreeOfParallelism = 100 }, proxies =>
            {
                string[] proxy_parse = proxies.Split(':');
                string proxy_address = proxy_parse[0];
                int proxy_port = int.Parse(proxy_parse[1]);
                try
                {
                    IWebProxy proxy = new WebProxy(string.Format("{0}://{1}:{2}", type_proxy, proxy_address, proxy_port));
                    WebClient w = new WebClient();
                    w.Timeout = 3500;
                    w.Proxy = proxy;
                    w.Encoding = Encoding.UTF8;
                    // A proxy counts as working if this download completes within the 3500 ms
                    // timeouts without throwing; the body is not inspected.
                    string source_proxy_test = w.DownloadString("http://ip-api.com/line/?fields=8192");
                    if (type_proxy.Contains("http"))
                    {
                        lock (sync_lock)
                        {
                            Valid_http.Add(proxies);
                            // true opens the file for appending and creates it if missing, so
                            // working proxies from earlier runs stay in it.
                            using (StreamWriter outputFile = new StreamWriter("WorkingBro_Http.txt", true))
                            {
                                outputFile.WriteLine(proxies);
                            }
                        }
                    }
                    if (type_proxy.Contains("socks4"))
                    {
                        lock (sync_lock)
                        {
                            Valid_socks4.Add(proxies);
                            using (StreamWriter outputFile = new StreamWriter("WorkingBro_Socks4.txt", true))
                            {
                                outputFile.WriteLine(proxies);
                            }
                        }
                    }
                    if (type_proxy.Contains("socks5"))
                    {
                        lock (sync_lock)
                        {
                            Valid_socks5.Add(proxies);
                            using (StreamWriter outputFile = new StreamWriter("WorkingBro_Socks5.txt", true))
                            {
                                outputFile.WriteLine(proxies);
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception from building the proxy or from the request marks the entry
                    // invalid.
                    lock (sync_lock)
                    {
                        Invalid.Add(proxies);
                    }
                }
            });


        }

        /// <summary>
        /// The first click starts a run. A later click only resets on to 1 and leaves any running
        /// thread alone; a run started while another is still going waits for it to end.
        /// </summary>
        private void Tg_Btn_Click(object sender, RoutedEventArgs e)
        {
            if (on == 1)
            {
                on = 0;
                listbox1.Items.Add("Processing");
                // The network work runs off the UI thread, in order: fetch all lists, check them,
                // then print the totals. ListBox updates go through Dispatcher.Invoke. Each run
                // starts with empty lists; the WorkingBro files keep earlier results.
                Thread previous = last_run;
                // The lambda captures previous rather than last_run, so each run waits only for
                // the run started just before it.
                Thread run = new Thread(() =>
                {
                    if (previous != null)
                        previous.Join();
                    // Clearing after Join means no earlier run is still filling or reading the
                    // lists.
                    list_proxi.Clear();
                    list_socks4.Clear();
                    list_socks5.Clear();
                    Valid_http.Clear();
                    Valid_socks4.Clear();
                    Valid_socks5.Clear();
                    Invalid.Clear();
                    proxy1();
                    proxy_socks4();
                    proxy_socks5();
                    proxy2();
                    // Invoke blocks until the UI thread has added the line, so messages stay in
                    // order.
                    this.Dispatcher.Invoke(new Action(() => {
                        listbox1.Items.Add("Checking All Proxies");
                    }));
                    // Checks start only after all four fetches, and the totals below read the
                    // Valid lists only after every check has returned.
                    proxy_check("http");
                    proxy_check("socks4");
                    proxy_check("socks5");
                    this.Dispatcher.Invoke(new Action(() => {
                        listbox1.Items.Add("Checking Done");
                        listbox1.Items.Add(string.Format("[x] Total Valid Http : {0}", Valid_http.Count()));
                        listbox1.Items.Add(string.Format("[x] Total Valid Socks4 : {0}", Valid_socks4.Count()));
                        listbox1.Items.Add(string.Format("[x] Total Valid Socks5 : {0}", Valid_socks5.Count()));
                        listbox1.Items.Add("");
                    }));
                });
                // Set on the UI thread before Start, so the next click sees this run.
                last_run = run;
                run.Start();
            }
            else
            {
                // Only resets the flag; the next click starts another run.
                on = 1;
            }
        }

        private void pesbuk_Click(object sender, RoutedEventArgs e)
        {
            var p = "https://profile.example/author";
            var psi = new System.Diagnostics.ProcessStartInfo();
            // Shell execute opens the URL with the default handler instead of trying to run it as
            // a program.
            psi.UseShellExecute = true;
            psi.FileName = p;
            System.Diagnostics.Process.Start(psi);

        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove requires the left button to be held down, hence the check; it lets the user
            // move the window by dragging.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }

        private void listbox1_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
