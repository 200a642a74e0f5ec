using System;
using System.IO;

namespace ModCheckerLib.Tests
{
    /// <summary>
    /// Basisklasse der Tests: legt für jeden Test einen eigenen Temp-Ordner an und löscht ihn danach
    /// </summary>
    public abstract class TempFolderTest : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets its own GUID-named folder.
        /// </summary>
        protected readonly string Dir = Directory.CreateDirectory(
            Path.Combine(Path.GetTempPath(), "ModCheckerLibTests", Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }
    }
}
