using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;
using static BelriZo.Tests.RunningProgram;

namespace BelriZo.Tests
{
    /// <summary>
    /// Incoming calls: a number posted to the local service goes up to the data centre stand-in.
    /// </summary>
    [Collection("Program")]
    public class CallTests
    {
        private readonly RunningProgram _program;

        public CallTests(RunningProgram program) => _program = program;

        [Fact]
        public void ACallIsUploadedWithTheTokenOnlyOnceThereIsOne()
        {
            string calls = Path.Combine(StandInFolder, "calls.log");
            string log = Path.Combine(AppContext.DataFolder, "log.txt");

            Ring("07700900001");
            Assert.True(_program.Idle());
            Thread.Sleep(1000);
            _program.Send(Json(new { type = "token", data = "tok-calls" }));
            Ring("07700900002");
            Assert.True(WaitFor(() => File.Exists(calls) && File.ReadAllText(calls).Contains("07700900002")));
            Assert.Contains("{\"token\": \"tok-calls\", \"telephoneNumber\": \"07700900002\"}", File.ReadAllLines(calls));
            Assert.DoesNotContain("07700900001", File.ReadAllText(calls));

            // An empty number is refused by the data centre; the refusal lands in the log.
            Ring("");
            Assert.True(WaitFor(() => File.Exists(log) && File.ReadAllText(log).Contains("Error sending incoming call Bad Request")));
            Assert.Contains("telephoneNumber is missing", File.ReadAllText(log));
        }

        private static void Ring(string number)
        {
            using (var client = new HttpClient())
                Assert.True(client.PostAsync("http://127.0.0.1:5000/", new StringContent(number)).Result.IsSuccessStatusCode);
        }
    }
}
