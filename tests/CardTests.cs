using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using Xunit;
using static BelriZo.Tests.RunningProgram;

namespace BelriZo.Tests
{
    /// <summary>
    /// Card sales on the card machine stand-in at CardMachineIp:CardMachinePort.
    /// </summary>
    [Collection("Program")]
    public class CardTests
    {
        private readonly RunningProgram _program;

        public CardTests(RunningProgram program) => _program = program;

        /// <summary>
        /// Every sale carries a 1.50 tip, so an amount of 12.50 gives the total of 14.00 checked
        /// below.
        /// </summary>
        private static string Sale(string id, string amount) =>
            Message("startCardTransaction", new SaleCommand { txnPosTxnId = id, txnType = "sale", txnAmtBase = amount, txnAmtTip = "1.50" });

        [Fact]
        public void ASaleIsPostedToThePageAndLogged()
        {
            // With no cardTransaction answer, Ask gives null and payload becomes a default
            // element, so the property reads below throw and the test fails.
            JsonElement payload = _program.Ask(Sale("T-1001", "12.50"), "cardTransaction")?.GetProperty("payload") ?? default;

            Assert.Contains("TOTAL 14.00", payload.GetProperty("rawReceipt").GetString());
            Assert.Equal("T-1001", payload.GetProperty("receiptNumber").GetString());
            Assert.Equal(JsonValueKind.Null, payload.GetProperty("error").ValueKind);
            Assert.Contains("V2/onSaleComplete T-1001", File.ReadAllText(Path.Combine(AppContext.DataFolder, "log.txt")));
        }

        [Fact]
        public void ARefusedSaleIsPostedWithItsError()
        {
            JsonElement payload = _program.Ask(Sale("T-1002", "abc"), "cardTransaction")?.GetProperty("payload") ?? default;

            Assert.Equal("amount is not a number", payload.GetProperty("error").GetString());
        }

        [Fact]
        public void WithNoCardMachineTheErrorIsShownAndTheWindowGoesOn()
        {
            // Port 0 lets the system pick a free port, and stopping the listener at once leaves a
            // port where nothing listens, so the connection is refused.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            string closedPort = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
            free.Stop();

            // Points the CardMachinePort setting at that closed port for this test. Mono builds
            // AppSettings anew from its loaded configuration at each read, so that is what changes.
            object configSystem = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
            var loaded = (Configuration)configSystem.GetType().GetProperty("Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(configSystem);
            KeyValueConfigurationElement setting = ((AppSettingsSection)loaded.GetSection("appSettings")).Settings["CardMachinePort"];
            string port = setting.Value;
            setting.Value = closedPort;
            try
            {
                _program.Send(Sale("T-1003", "12.50"));
                Assert.Contains("Error: sending to card machine", _program.CloseMessageBox(30));
            }
            finally
            {
                // Restored in finally so that a failed assertion does not leave later tests in the
                // shared program pointing at the closed port.
                setting.Value = port;
            }
            // Once the box is closed, the window must still come back idle.
            Assert.True(_program.Idle());
        }
    }
}
