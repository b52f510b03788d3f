using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelriZo.Tests
{
    /// <summary>
    /// BelriZo started as its entry point starts it, in this test process, with the stand-in page on
    /// the console: what a test sends is what the page says, and what the program posts comes back.
    /// One program serves all tests, as its local service holds port 5000.
    /// </summary>
    public sealed class RunningProgram
    {
        private readonly BlockingCollection<string> _toProgram = new BlockingCollection<string>();
        private readonly BlockingCollection<string> _posted = new BlockingCollection<string>();

        public RunningProgram()
        {
            Console.SetIn(new PageReader(_toProgram));
            Console.SetOut(new PageWriter(_posted));
            var main = new Thread(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            Assert.NotNull(Ask("{\"type\":\"getData\"}", "data", 60));
        }

        public const string AppUrl = "http://pos.localhost:8080/";

        public static string StandInFolder => Environment.GetEnvironmentVariable("STANDIN_DIR") ?? ".";

        /// <summary>
        /// Sends a line from the page (a web message, or a URL to go to) and returns the first message of
        /// that type the program then posts, or null when none comes in time.
        /// </summary>
        public JsonElement? Ask(string line, string type, double seconds = 10)
        {
            while (_posted.TryTake(out _)) { }
            _toProgram.Add(line);
            return WaitForPosted(type, seconds);
        }

        public void Send(string line) => _toProgram.Add(line);

        public JsonElement? WaitForPosted(string type, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (_posted.TryTake(out string line, TimeSpan.FromSeconds(Math.Max(0, seconds - clock.Elapsed.TotalSeconds))))
            {
                JsonElement message = JsonDocument.Parse(line).RootElement;
                if (message.GetProperty("type").GetString() == type)
                    return message;
            }
            return null;
        }

        /// <summary>
        /// True once the page's messages sent so far have all been handled.
        /// </summary>
        public bool Idle() => Ask("{\"type\":\"getData\"}", "data") != null;

        /// <summary>
        /// Waits for a message box, closes it and returns its text.
        /// </summary>
        public string? CloseMessageBox(double seconds = 10)
        {
            Form main = Application.OpenForms.Cast<Form>().First(f => f is MainForm);
            string? text = null;
            WaitFor(() => (text = (string?)main.Invoke(new Func<string?>(() =>
            {
                Form? box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                box?.Close();
                // Mono's message box keeps its text in this field.
                return (string?)box?.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
            }))) != null, seconds);
            return text;
        }

        public static bool WaitFor(Func<bool> condition, double seconds = 15)
        {
            for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < seconds; Thread.Sleep(100))
                if (condition())
                    return true;
            return false;
        }

        public static string Json(object value) => JsonSerializer.Serialize(value);

        /// <summary>
        /// A page message whose "data" is itself JSON, as the page sends them.
        /// </summary>
        public static string Message(string type, object data) => Json(new { type, data = Json(data) });

        public static string Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private class PageReader : TextReader
        {
            private readonly BlockingCollection<string> _lines;

            public PageReader(BlockingCollection<string> lines) => _lines = lines;

            public override string ReadLine() => _lines.Take();
        }

        private class PageWriter : TextWriter
        {
            private readonly BlockingCollection<string> _lines;
            private readonly StringBuilder _line = new StringBuilder();

            public PageWriter(BlockingCollection<string> lines) => _lines = lines;

            public override Encoding Encoding => Encoding.UTF8;

            public override void Write(char value)
            {
                if (value != '\n')
                {
                    _line.Append(value);
                    return;
                }
                string line = _line.ToString().Trim();
                _line.Clear();
                if (line.StartsWith("{"))
                    _lines.Add(line);
            }
        }
    }

    [CollectionDefinition("Program")]
    public class ProgramCollection : ICollectionFixture<RunningProgram>
    {
    }
}
