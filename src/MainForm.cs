/*
 * Hosts a web UI in a WebView2 control and acts as the bridge between it and local devices. Web
 * messages from the page are dispatched by their "type" field to printing, cash-drawer,
 * card-machine, token and receipt-cache handlers, and barcode scans from a global keyboard hook
 * are posted back to the page as "scan" messages. A local HTTP listener on port 5000 passes
 * incoming text to TelephoneManager. The constructor's order matters: the control must exist and
 * the app URL must be read before the WebView2 starts navigating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.Json;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;
using Microsoft.Web.WebView2.Core;
using System.Configuration;
using BelriZo.Printers;

namespace BelriZo
{
    public class MainForm : Form
    {
        /// <summary>
        /// Created in OnLoad and disposed in OnFormClosing, so it is null until the form has
        /// loaded.
        /// </summary>
        private KeyboardHook _keyboardHook;
        private WebView2 webView;
        /// <summary>
        /// Serves both as the page to navigate to and as the reference origin that IsAppOrigin
        /// checks incoming web messages against.
        /// </summary>
        private string _appUrl = string.Empty;
        private IContainer components = null;

        public MainForm()
        {
            // Must run first because InitWebView2 uses the webView it creates; setupConfiguration
            // must also run before InitWebView2 so that _appUrl is set before Navigate.
            InitializeComponent();
            setupConfiguration();
            InitService(); // Start local service
            InitWebView2(); // Start loading UI
        }

        private void setupConfiguration()
        {
            // A missing "ApiUrl" setting makes the Uri constructor throw, which aborts form
            // construction.
            _appUrl = ConfigurationManager.AppSettings["ApiUrl"];
            var baseUri = new Uri(_appUrl);
            var parts = baseUri.Host.Split('.');
            // Appends "api" to the first host label and keeps the other labels, so a host whose
            // first label is "pos" becomes one whose first label is "posapi". The scheme, port and
            // path carry over through UriBuilder.
            parts[0] = parts[0] + "api";

            string newHost = string.Join(".", parts);
            string appApiUrl = new UriBuilder(baseUri) { Host = newHost }.Uri.ToString();

            Cache.SetApi(appApiUrl);
        }

        private void InitService()
        {
            var localApi = new LocalApiHost("http://127.0.0.1:5000/");
            // When the form's window handle exists, BeginInvoke queues the call on the UI thread
            // without blocking the listener. Before that, there is no handle to marshal through,
            // so the handler runs directly on the raising thread.
            localApi.MessageReceived += msg =>
            {
                if (IsHandleCreated) // Ensure form window handle is ready
                {
                    BeginInvoke(new Action(() => messageReceived(msg)));
                }
                else
                {
                    messageReceived(msg);
                }
            };
            localApi.Start();
        }


        private void messageReceived(string msg)
        {
            // The returned task is discarded, so the listener never waits for it and never
            // observes its failures.
            _ = TelephoneManager.Add(msg);
        }

        // Start global keyboard hook after form loads
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Each complete barcode reported by the hook is forwarded to the page as it arrives.
            _keyboardHook = new KeyboardHook(barcode =>
            {
                SendScanToWeb(barcode);
            });
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            _keyboardHook?.Dispose();
            base.OnFormClosing(e);
        }

        private async void InitWebView2()
        {
            // InitWebView2 is async void, so the constructor returns before this await completes,
            // and CoreWebView2 stays null until then.
            await webView.EnsureCoreWebView2Async();

            webView.CoreWebView2.Settings.IsScriptEnabled = true;
            webView.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = true;

            // Listen for messages from JavaScript
            webView.CoreWebView2.WebMessageReceived += WebView_WebMessageReceived;
            webView.CoreWebView2.Navigate(_appUrl);
        }

        private void WebView_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            // Messages from any scheme, host or port other than the app URL's are ignored.
            if (!IsAppOrigin(e.Source))
                return;

            string input = e.WebMessageAsJson;
            // Deserializing to dynamic yields a JsonElement, so fields are read with GetProperty
            // and GetString.
            dynamic? msg = JsonSerializer.Deserialize<dynamic>(input);
            string type = msg.GetProperty("type").GetString();

            // The type checks are separate ifs, but each message carries only one type string, so
            // at most one branch runs. Matching is case-sensitive.
            if (type == "log")
            {
                string payload = msg.GetProperty("payload").GetString();
                MessageBox.Show(payload);
            }
            if (type == "getData")
            {
                webView.CoreWebView2.PostWebMessageAsJson("{ \"type\": \"data\", \"payload\": \"Hello from C#\" }");
            }
            if (type == "token")
            {
                try
                {
                    string token = msg.GetProperty("data").GetString();
                    Cache.SetToken(token);
                }
                catch (Exception) { }
            }
            if (type == "saveAndPrint")
            {
                try
                {
                    // The "data" field holds the receipt as a JSON string, not as a nested object,
                    // so it is parsed a second time.
                    string payload = msg.GetProperty("data").GetString();
                    ReceiptData? receiptData = JsonSerializer.Deserialize<ReceiptData>(payload);
                    if (receiptData == null) {
                        MessageBox.Show("Error: save and print , payload data" + payload);
                        return;
                    }

                    ReceiptManager receiptManager = new ReceiptManager();
                    // The receipt is stored before any printing, so a printing failure does not
                    // lose it.
                    receiptManager.Add(payload, receiptData);

                    // A receipt tagged "ejectCashDrawer" opens the drawer and returns without
                    // printing.
                    if (receiptData.receipt.tag.Equals("ejectCashDrawer"))
                    {
                        EjectCashDrawer();
                        return;
                    }

                    foreach (PrinterSettings ps in receiptData.receipt.printerSettings)
                    {
                        Print(receiptData, ps);
                    }
                }
                catch (Exception ex) { MessageBox.Show("Error: printing " + Environment.NewLine + ex.ToString()); }

            }
            // Prints exactly like saveAndPrint but stores nothing and never opens the drawer.
            if (type == "print")
            {
                try
                {
                    string payload = msg.GetProperty("data").GetString();
                    ReceiptData? receiptData = JsonSerializer.Deserialize<ReceiptData>(payload);
                    if (receiptData == null)
                    {
                        MessageBox.Show("Error: save and print , payload data" + payload);
                        return;
                    }
                    foreach (PrinterSettings ps in receiptData.receipt.printerSettings)
                    {
                        Print(receiptData, ps);
                    }
                }
                catch (Exception ex) { MessageBox.Show("Error: printing " + Environment.NewLine + ex.ToString()); }

            }
            if (type == "EOD")
            {
                try
                {
                    string payload = msg.GetProperty("data").GetString();
                    // Unlike the receipt branches, EOD properties are matched regardless of letter
                    // case.
                    var options = new JsonSerializerOptions
                    {
                        PropertyNameCaseInsensitive = true
                    };
                    EOD? eodData = JsonSerializer.Deserialize<EOD>(payload, options);
                    if (eodData == null)
                    {
                        MessageBox.Show("Error: end of day print , payload data" + payload);
                        return;
                    }

                    PrintEOD printer = new PrintEOD(eodData);
                    printer.Print();
                }
                catch (Exception ex) { MessageBox.Show("Error: printing end of day " + Environment.NewLine + ex.ToString()); }
            }
            if (type == "startCardTransaction")
            {
                try
                {
                    string payload = msg.GetProperty("data").GetString();
                    CardManager cardManager = new CardManager(webView);
                    cardManager.SendToCardMachine(payload);
                }
                catch (Exception ex) { MessageBox.Show("Error: sending to card machine" + Environment.NewLine + ex.ToString()); }
            }
            if (type == "syncReceipt")
            {
                try
                {
                    // List<ReceiptItem> - versus trying to merge into old cache, simply overwrite entire list
                    string payload = msg.GetProperty("data").GetString();

                    List<ReceiptItem> receiptItems = JsonSerializer.Deserialize<List<ReceiptItem>>(payload);
                    if (receiptItems == null)
                    {
                        MessageBox.Show("Error: Sync data not in correct format: " + payload);
                        return;
                    }

                    // The whole cache is replaced with the list received, rather than merged into
                    // the existing entries.
                    ReceiptCache.ReplaceAll(receiptItems);
                }
                catch (Exception ex) { MessageBox.Show("Error: sync receipt failed" + Environment.NewLine + ex.ToString()); }
            }
        }

        private bool IsAppOrigin(string source)
        {
            if (!Uri.TryCreate(source, UriKind.Absolute, out Uri? sourceUri) ||
                !Uri.TryCreate(_appUrl, UriKind.Absolute, out Uri? appUri))
                return false;

            // Only scheme, host and port are compared, ignoring case. Two URLs on the same server
            // with different paths therefore match.
            return Uri.Compare(sourceUri, appUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Being async void, each call returns at its first await, so calls made for several
        /// printer settings run interleaved and are not awaited. Errors are shown here because the
        /// caller's catch cannot see them.
        /// </summary>
        private async void Print(ReceiptData receiptData, PrinterSettings printerSettings)
        {
            try
            {
                // noOfPrints sets the number of copies: with 2, two printers are created and each
                // prints once. Zero or a negative value prints nothing, and the name "ignore"
                // skips every copy.
                for (int i = 0; i < printerSettings.noOfPrints; i++)
                {
                    if (printerSettings.name.Equals("ignore"))
                        continue;

                    PrintStandard printer = await PrintStandard.CreateAsync(receiptData.receipt, printerSettings);
                    printer.Print();
                }
            }
            catch (Exception ex) 
            {
                MessageBox.Show("Error printing standard: " + Environment.NewLine + ex.ToString());
            }
        }

        private void EjectCashDrawer()
        {
            // A new PrinterSettings refers to the system default printer, so both byte sequences
            // go to that printer.
            System.Drawing.Printing.PrinterSettings settings = new System.Drawing.Printing.PrinterSettings();

            string namePrinter = settings.PrinterName;

            byte[] open_drawer_1 = { 27, 112, 0, 25, 250 };
            RawPrinterHelper.SendBytesToPrinter(namePrinter, open_drawer_1);
            byte[] open_drawer_2 = { 27, 112, 1, 25, 250 };
            RawPrinterHelper.SendBytesToPrinter(namePrinter, open_drawer_2);
        }

        private void webView_NavigationStarting(object? sender, CoreWebView2NavigationStartingEventArgs e)
        {
            try
            {
                //check if we need to return some data
                string url = e.Uri;
                // Any URL that contains both "store" and "data", in any case, is cancelled. When
                // "data=" is absent, the index below throws before the cancel, the exception is
                // swallowed and the navigation goes ahead.
                if (url.ToLower().Contains("store") && url.ToLower().Contains("data"))
                {
                    var query = url.Split(new[] { "data=" }, StringSplitOptions.None);
                    var dataString = query[1];

                    //Prevent the WebView from navigating to the URL
                    e.Cancel = true;
                }
            }
            catch (Exception)
            {
                //ignore any errors here
            }
        }

        private void SendScanToWeb(string barcode)
        {
            var message = new
            {
                type = "scan",
                payload = barcode,
                timestamp = DateTime.UtcNow
            };
            // Scans made before CoreWebView2 is ready are dropped. The page receives an object
            // with type "scan", the barcode as its payload, and a UTC timestamp.
            webView.CoreWebView2?.PostWebMessageAsJson(JsonSerializer.Serialize(message));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Subscribing to NavigationStarting here means the handler is in place before InitWebView2
        /// issues the first Navigate.
        /// </summary>
        private void InitializeComponent()
        {
            webView = new WebView2();
            ((ISupportInitialize)webView).BeginInit();
            SuspendLayout();
            // 
            // webView
            // 
            webView.AllowExternalDrop = true;
            webView.CreationProperties = null;
            webView.DefaultBackgroundColor = System.Drawing.Color.White;
            webView.Dock = DockStyle.Fill;
            webView.Location = new System.Drawing.Point(0, 0);
            webView.Name = "webView";
            webView.Size = new System.Drawing.Size(1392, 754);
            webView.TabIndex = 0;
            webView.ZoomFactor = 1D;
            webView.NavigationStarting += new EventHandler<CoreWebView2NavigationStartingEventArgs>(webView_NavigationStarting);
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(10F, 25F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1392, 754);
            Controls.Add(webView);
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "BelriZo";
            ((ISupportInitialize)webView).EndInit();
            ResumeLayout(false);

        }
    }
}
