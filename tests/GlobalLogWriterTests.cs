/*
 * Tests that setting the static log path creates or empties the log file, and that the write
 * methods append text in their tab-separated layout.
 */
using System.IO;
using Xunit;

namespace ModCheckerLib.Tests
{
    /// <summary>
    /// LogPath is static shared state; putting every class that sets it into one xUnit collection
    /// keeps those classes from running in parallel.
    /// </summary>
    [Collection("GlobalLogWriter")]
    public class GlobalLogWriterTests : TempFolderTest
    {
        private string Log()
        {
            return File.ReadAllText(Path.Combine(Dir, "ModCheckerLog.txt"));
        }

        [Fact]
        public void LogPathCreatesOrEmptiesLogFile()
        {
            GlobalLogWriter.LogPath = Dir;
            Assert.True(File.Exists(Path.Combine(Dir, "ModCheckerLog.txt")));

            GlobalLogWriter.WriteLine("Test", "alt");
            // Setting the same path again must empty the file, so "alt" from the earlier write
            // disappears.
            GlobalLogWriter.LogPath = Dir;

            Assert.DoesNotContain("alt", Log());
        }

        [Fact]
        public void WriteMethodsAppendToLog()
        {
            GlobalLogWriter.LogPath = Dir;

            GlobalLogWriter.WriteLine("Test", "eins\r\n");
            GlobalLogWriter.Write("Test", "zwei", 2);
            GlobalLogWriter.WriteException("Test", "kaputt", null, "Klasse", "Methode", "Lib.dll");

            string log = Log();
            Assert.Contains("\t\tTest\t\teins\n", log);
            // Write with count 2 is expected to append "zwei" followed by three line breaks.
            Assert.Contains("\t\tTest\t\tzwei\n\n\n", log);
            Assert.Contains("START EXCEPTION", log);
            Assert.Contains("Message: kaputt", log);
            Assert.Contains("Mehtode: Methode", log);
            Assert.Contains("END EXCEPTION", log);
        }
    }
}
