// Stand-in for the WebView2 control (Microsoft.Web.WebView2), only the members BelriZo uses, for
// machines with no Edge runtime. The page is standard input: a line starting with "{" is a web message
// the page posts, any other line is a URL the page navigates to. What the program posts to the page
// is written to standard output, one JSON message a line.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
    }

    public class WebView2 : Control, ISupportInitialize
    {
        private Thread? _pageReader;

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties? CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; }
        public double ZoomFactor { get; set; } = 1;
        public CoreWebView2? CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2NavigationStartingEventArgs>? NavigationStarting;

        /// <summary>
        /// Creates CoreWebView2 at once and returns a finished task; the real control starts a
        /// browser process and completes later.
        /// </summary>
        public Task EnsureCoreWebView2Async()
        {
            CoreWebView2 ??= new CoreWebView2(this);
            return Task.CompletedTask;
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        internal void OnNavigationStarting(CoreWebView2NavigationStartingEventArgs e) => NavigationStarting?.Invoke(this, e);

        // The page starts talking once the window exists, so each line can be handed to the UI thread.
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (_pageReader != null)
                return;
            _pageReader = new Thread(ReadPage) { IsBackground = true, Name = "WebView2 page" };
            _pageReader.Start();
        }

        private void ReadPage()
        {
            string? line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string text = line.Trim();
                if (text.Length == 0)
                    continue;
                BeginInvoke(new Action(() =>
                {
                    if (CoreWebView2 == null)
                        return;
                    if (text.StartsWith("{"))
                        CoreWebView2.ReceiveWebMessage(text);
                    else
                        CoreWebView2.Navigate(text);
                }));
            }
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private readonly WinForms.WebView2 _view;
        private string _source = "about:blank";

        internal CoreWebView2(WinForms.WebView2 view)
        {
            _view = view;
        }

        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();

        public event EventHandler<CoreWebView2WebMessageReceivedEventArgs>? WebMessageReceived;

        /// <summary>
        /// Raises NavigationStarting synchronously and only records the address; the real control
        /// raises it after Navigate returns and loads the page.
        /// </summary>
        public void Navigate(string uri)
        {
            var args = new CoreWebView2NavigationStartingEventArgs(uri);
            _view.OnNavigationStarting(args);
            if (!args.Cancel)
                _source = uri;
        }

        /// <summary>
        /// Writes the message to standard output; the real control delivers it to the page's
        /// script.
        /// </summary>
        public void PostWebMessageAsJson(string webMessageAsJson)
        {
            Console.Out.WriteLine(webMessageAsJson);
            Console.Out.Flush();
        }

        internal void ReceiveWebMessage(string webMessageAsJson) =>
            WebMessageReceived?.Invoke(this, new CoreWebView2WebMessageReceivedEventArgs(_source, webMessageAsJson));
    }

    public class CoreWebView2Settings
    {
        public bool IsScriptEnabled { get; set; } = true;
        public bool AreDefaultScriptDialogsEnabled { get; set; } = true;
    }

    public class CoreWebView2WebMessageReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebMessageReceivedEventArgs(string source, string webMessageAsJson)
        {
            Source = source;
            WebMessageAsJson = webMessageAsJson;
        }

        public string Source { get; }
        public string WebMessageAsJson { get; }
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        internal CoreWebView2NavigationStartingEventArgs(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public bool Cancel { get; set; }
    }
}
