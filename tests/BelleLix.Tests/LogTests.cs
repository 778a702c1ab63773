/*
 * Exercises the process-wide crash log through its static Log calls and Log.Current. The first
 * test shows that formatted messages are written, a passing assertion writes nothing, and
 * CloseAndClean deletes the file and moves Current to a new one. The second test writes from eight
 * threads at once and counts only whole lines.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using BelleLix.Utilities;
using Xunit;

namespace BelleLix.Tests
{
    /// <summary>
    /// The crash log: what is written can be read back for the report, then the file goes.
    /// </summary>
    public class LogTests
    {
        [Fact]
        public void LogWritesReadsBackClosesAndCleans()
        {
            // Start from a fresh log so lines left by other tests cannot satisfy the checks.
            Log.CloseAndClean();
            Log.Notice("opened {0}", "design.mh3d");
            Log.Error("failed: {0}", 42);
            Log.Assert(true, "not written");
            Log.Assert(false, "assertion written");
            // With no arguments, a lone brace must come through as written rather than fail as a
            // format string.
            Log.Notice("unbalanced {braces");

            string text = Log.Current.ReadAll();
            string file = Log.Current.FullName;

            Assert.Contains("opened design.mh3d", text);
            Assert.Contains("failed: 42", text);
            Assert.Contains("assertion written", text);
            Assert.Contains("unbalanced {braces", text);
            Assert.DoesNotContain("not written", text);
            Assert.True(File.Exists(file));

            Log.CloseAndClean();
            Assert.False(File.Exists(file));
            Assert.NotEqual(file, Log.Current.FullName);
            // Leaves no log file behind for the next test.
            Log.CloseAndClean();
        }

        [Fact]
        public void LinesLoggedAtOnceAllArrive()
        {
            Log.CloseAndClean();
            Parallel.For(0, 8, t =>
            {
                for (int i = 0; i < 2000; i++)
                {
                    Log.Error("thread {0} line {1} end", t, i);
                }
            });

            // A line counts only if it is the bracketed prefix followed by the complete message,
            // so 16000 matches means no line was lost, split or interleaved.
            var lines = Log.Current.ReadAll().Split('\n').Where(l => Regex.IsMatch(l, @"^\[[^\]]*\] thread \d line \d+ end\r?$")).ToList();
            Log.CloseAndClean();
            Assert.Equal(8 * 2000, lines.Count);
        }
    }
}
