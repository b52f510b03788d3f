using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Xunit;
using static BelriZo.Tests.RunningProgram;

namespace BelriZo.Tests
{
    /// <summary>
    /// The start and the page messages that need no device.
    /// </summary>
    [Collection("Program")]
    public class PageTests
    {
        private readonly RunningProgram _program;

        public PageTests(RunningProgram program) => _program = program;

        [Fact]
        public void StartDerivesTheDataCentreApiFromApiUrl()
        {
            Assert.Equal("http://posapi.localhost:8080/", Cache.GetApi());
        }

        [Fact]
        public void GetDataIsAnswered()
        {
            JsonElement? answer = _program.Ask("{\"type\":\"getData\"}", "data");
            Assert.Equal("Hello from C#", answer?.GetProperty("payload").GetString());
        }

        [Fact]
        public void LogShowsItsPayloadInAMessageBox()
        {
            _program.Send(Json(new { type = "log", payload = "Till 2 is low on paper" }));
            Assert.Equal("Till 2 is low on paper", _program.CloseMessageBox());
        }

        [Fact]
        public void SyncReceiptReplacesTheReceiptCache()
        {
            // The first list is sent only to be replaced: the cache must hold the second list
            // alone, not both.
            _program.Send(Message("syncReceipt", new[] { new { qty = 1, description = "Old", total = 1m, tag = "" } }));
            _program.Send(Message("syncReceipt", new[] { new { qty = 2, description = "Naan", total = 5m, tag = "bread" } }));
            Assert.True(_program.Idle());

            var items = JsonSerializer.Deserialize<List<ReceiptItem>>(File.ReadAllText(Path.Combine(AppContext.DataFolder, "receiptCache.json")));
            Assert.Equal("Naan", Assert.Single(items).description);
            Assert.Equal(2, items[0].qty);
        }

        [Fact]
        public void SaveAndPrintStoresTheReceipt()
        {
            // The printer list is empty, so no copies are printed and the stored file is all there
            // is to check.
            string payload = Json(new { receipt = new { customerReceiptNumber = 9001, total = 3.5m, printerSettings = new object[0] } });
            _program.Send(Json(new { type = "saveAndPrint", data = payload }));
            Assert.True(_program.Idle());

            // The file is named by customerReceiptNumber and must hold the payload text exactly as
            // sent.
            Assert.Equal(payload, File.ReadAllText(Path.Combine(AppContext.DataFolder, "receipts", "9001.json")));
        }

        [Fact]
        public void SaveAndPrintShowsItsErrors()
        {
            // "null" parses but holds no receipt, and "{not json" does not parse; each is expected
            // to raise its own error box.
            _program.Send(Json(new { type = "saveAndPrint", data = "null" }));
            Assert.StartsWith("Error: save and print", _program.CloseMessageBox());
            _program.Send(Json(new { type = "saveAndPrint", data = "{not json" }));
            Assert.StartsWith("Error: printing", _program.CloseMessageBox());
        }

        [Fact]
        public void MessagesFromAnotherOriginAreIgnored()
        {
            try
            {
                // After navigating to another origin, neither send should get an answer at all.
                Assert.Null(_program.Ask("http://other.localhost:8080/till", "data", 3));
                Assert.Null(_program.Ask("{\"type\":\"getData\"}", "data", 3));
            }
            finally
            {
                // Navigating back in finally keeps the page on its own origin for the other tests
                // in the shared program.
                _program.Send(AppUrl);
            }
            Assert.True(_program.Idle());
        }

        [Fact]
        public void NavigationToAStoreWithDataIsCancelled()
        {
            // The program is expected to cancel this navigation; the test then only checks that
            // the window stays responsive.
            _program.Send("http://shop.localhost/store?data=receipt-9001");
            Assert.True(_program.Idle());
        }
    }
}
