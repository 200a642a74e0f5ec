/*
 * Tests the mod archive helpers against a small zip holding modDesc.xml and one nested file, built
 * fresh in each test's own folder. Helpers list sorted entry names or read one entry, so the tests
 * compare whole archive contents. Unpacking, packing with backups, logged failures, moving
 * modDesc.xml out and putting it back are each checked, including missing input.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace ModCheckerLib.Tests
{
    /// <summary>
    /// Shares the GlobalLogWriter collection because PackModLogsFailure sets the static log path
    /// too.
    /// </summary>
    [Collection("GlobalLogWriter")]
    public class ModHandlerTests : TempFolderTest
    {
        private readonly string mods;
        private readonly string mod;
        private readonly string tmp;

        public ModHandlerTests()
        {
            mods = Directory.CreateDirectory(Path.Combine(Dir, "mods")).FullName;
            mod = Path.Combine(mods, "tractor.zip");
            // tmp is not created here; the extraction calls must create it themselves.
            tmp = Path.Combine(Dir, "tmp");
            using (ZipArchive zip = ZipFile.Open(mod, ZipArchiveMode.Create))
            {
                Add(zip, "modDesc.xml", "<modDesc/>");
                Add(zip, "sounds/motor.txt", "brumm");
            }
        }

        private static void Add(ZipArchive zip, string name, string content)
        {
            using (StreamWriter writer = new StreamWriter(zip.CreateEntry(name).Open()))
            {
                writer.Write(content);
            }
        }

        private static string[] Entries(string zipPath)
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                // Sorting makes the listing order-independent, so whole arrays can be compared.
                return zip.Entries.Select(e => e.FullName).OrderBy(n => n).ToArray();
            }
        }

        private static string Read(string zipPath, string name)
        {
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            using (StreamReader reader = new StreamReader(zip.GetEntry(name).Open()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ExtractModUnpacksIntoFolderNamedLikeMod()
        {
            string folder = ModHandler.ExtractMod(tmp, mod);

            // The folder keeps the archive's full file name, ".zip" included.
            Assert.Equal(Path.Combine(tmp, "tractor.zip"), folder);
            Assert.Equal("<modDesc/>", File.ReadAllText(Path.Combine(folder, "modDesc.xml")));
            Assert.Equal("brumm", File.ReadAllText(Path.Combine(folder, "sounds", "motor.txt")));
            // A missing archive yields null instead of an exception.
            Assert.Null(ModHandler.ExtractMod(tmp, Path.Combine(mods, "missing.zip")));
        }

        [Fact]
        public void ExtractModSkipsEntryOutsideTargetFolder()
        {
            using (ZipArchive zip = ZipFile.Open(mod, ZipArchiveMode.Update))
            {
                // An entry whose name leaves the target folder through "..".
                Add(zip, "../evil.txt", "boese");
            }

            string folder = ModHandler.ExtractMod(tmp, mod);

            Assert.True(File.Exists(Path.Combine(folder, "modDesc.xml")));
            // The search covers all of Dir, so the entry may not be written anywhere, not even one
            // level above tmp.
            Assert.Empty(Directory.GetFiles(Dir, "evil.txt", SearchOption.AllDirectories));
        }

        [Fact]
        public void PackModZipsFolderAndKeepsBackup()
        {
            string folder = ModHandler.ExtractMod(tmp, mod);
            File.WriteAllText(Path.Combine(folder, "new.txt"), "neu");

            // Packing replaces mods/tractor.zip and moves the previous archive to .backup, which
            // therefore still lacks new.txt.
            ModHandler.PackMod(mods, folder, false);

            Assert.Contains("new.txt", Entries(mod));
            Assert.Contains("sounds/motor.txt", Entries(mod));
            Assert.DoesNotContain("new.txt", Entries(mod + ".backup"));

            ModHandler.PackMod(mods, folder, false);
            // With false an existing backup stays as it was, even though the archive is rewritten.
            Assert.DoesNotContain("new.txt", Entries(mod + ".backup"));

            ModHandler.PackMod(mods, folder, true);
            // With true the backup is replaced by the archive as it stood before this call, which
            // already contained new.txt.
            Assert.Contains("new.txt", Entries(mod + ".backup"));
        }

        [Fact]
        public void PackModLogsFailure()
        {
            GlobalLogWriter.LogPath = Dir;
            string folder = ModHandler.ExtractMod(tmp, mod);

            // The target folder does not exist; the failure is expected to end up in the log
            // rather than be thrown.
            ModHandler.PackMod(Path.Combine(Dir, "missing"), folder, false);

            Assert.Contains("START EXCEPTION", File.ReadAllText(Path.Combine(Dir, "ModCheckerLog.txt")));
        }

        [Fact]
        public void ExtractModDescExtractsOnlyModDesc()
        {
            string desc = ModHandler.ExtractModDesc(tmp, mod);

            Assert.Equal(Path.Combine(tmp, "modDesc.xml"), desc);
            Assert.Equal("<modDesc/>", File.ReadAllText(desc));
            // Only modDesc.xml lands in tmp, directly and not in a subfolder.
            Assert.Equal(new[] { desc }, Directory.GetFileSystemEntries(tmp));
            Assert.Null(ModHandler.ExtractModDesc(tmp, Path.Combine(mods, "missing.zip")));
        }

        [Fact]
        public void AddModDescToModReplacesModDesc()
        {
            string desc = Path.Combine(Dir, "modDesc.xml");
            File.WriteAllText(desc, "<modDesc version=\"2\"/>");

            ModHandler.AddModDescToMod(desc, mod);

            // Adding replaces the entry instead of adding a second modDesc.xml.
            Assert.Equal(new[] { "modDesc.xml", "sounds/motor.txt" }, Entries(mod));
            Assert.Equal("<modDesc version=\"2\"/>", Read(mod, "modDesc.xml"));

            // A missing source file must leave the archive exactly as it was.
            ModHandler.AddModDescToMod(Path.Combine(Dir, "missing.xml"), mod);
            Assert.Equal(new[] { "modDesc.xml", "sounds/motor.txt" }, Entries(mod));
            Assert.Equal("<modDesc version=\"2\"/>", Read(mod, "modDesc.xml"));
        }
    }
}
