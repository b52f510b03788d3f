using System;
using System.Configuration;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace BelriZo
{
    /// <summary>
    /// Runs a card sale on the card machine at CardMachineIp:CardMachinePort and posts its reply to
    /// the page.
    /// </summary>
    internal class CardManager
    {
        private readonly WebView2 _webView;

        public CardManager(WebView2 webView)
        {
            _webView = webView;
        }

        /// <summary>
        /// Returns at once; the sale runs in the background while the customer pays, and the reply
        /// or the error is handled back on the UI thread.
        /// </summary>
        public async void SendToCardMachine(string payload)
        {
            try
            {
                SaleCommand? sale = JsonSerializer.Deserialize<SaleCommand>(payload);
                string? reply = await Task.Run(() => Exchange(JsonSerializer.Serialize(sale)));
                // No reply, or none that reads as a receiptResponse, throws and is shown below.
                receiptResponse response = JsonSerializer.Deserialize<receiptResponse>(reply);
                ReceiptManager.log(response);
                _webView.CoreWebView2.PostWebMessageAsJson(JsonSerializer.Serialize(new { type = "cardTransaction", payload = response }));
            }
            catch (Exception ex) { MessageBox.Show("Error: sending to card machine" + Environment.NewLine + ex.ToString()); }
        }

        /// <summary>
        /// Sends one JSON line and reads the one-line reply.
        /// </summary>
        private static string? Exchange(string line)
        {
            string ip = ConfigurationManager.AppSettings["CardMachineIp"];
            int port = int.Parse(ConfigurationManager.AppSettings["CardMachinePort"]);
            using (var client = new TcpClient(ip, port))
            using (NetworkStream stream = client.GetStream())
            {
                byte[] request = Encoding.UTF8.GetBytes(line + "\n");
                stream.Write(request, 0, request.Length);
                return new StreamReader(stream, Encoding.UTF8).ReadLine();
            }
        }
    }
}
