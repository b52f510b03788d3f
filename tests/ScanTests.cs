/*
 * Types two codes into the program's window with xdotool, as a keyboard-mode scanner would, and
 * checks each is posted back, in order, as a scan message whose payload is the code.
 */
using Xunit;
using static BelriZo.Tests.RunningProgram;

namespace BelriZo.Tests
{
    /// <summary>
    /// A keyboard-mode scanner typing into the window, played by xdotool on the X display.
    /// </summary>
    [Collection("Program")]
    public class ScanTests
    {
        private readonly RunningProgram _program;

        public ScanTests(RunningProgram program) => _program = program;

        [Fact]
        public void CodesTypedIntoTheWindowArePostedAsScans()
        {
            string window = Run("xdotool", "search --onlyvisible --name ^BelriZo$").Split('\n')[0];
            Run("xdotool", "windowfocus --sync " + window);
            Run("xdotool", "type --delay 20 4006381333931");
            // The second Return ends an empty code, which must post no scan.
            Run("xdotool", "key Return Return");
            Run("xdotool", "type --delay 20 ABC-12");
            Run("xdotool", "key Return");

            Assert.Equal("4006381333931", _program.WaitForPosted("scan")?.GetProperty("payload").GetString());
            Assert.Equal("ABC-12", _program.WaitForPosted("scan")?.GetProperty("payload").GetString());
        }
    }
}
