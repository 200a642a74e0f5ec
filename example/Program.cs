/*
 * Runs ModCheckerLib once from the command line: it reads the format of a WAV file, makes a mono
 * copy when the file has more than one channel, unpacks a mod archive into a work folder, moves
 * its modDesc.xml out and back in, and finally repacks the unpacked folder. The log path is set
 * first, so every later library call logs into the work folder.
 */
using System;
using System.IO;

namespace ModCheckerLib.Example
{
    /// <summary>
    /// Kurzes Beispiel für ModCheckerLib: prüft eine WAV-Datei (und legt bei mehr als einem Kanal eine
    /// Mono-Kopie an), entpackt einen Mod, tauscht dessen modDesc.xml aus und packt ihn wieder.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The three arguments are the WAV file, the mod archive and the work folder, in that
            // order; any other count exits with code 1.
            if (args.Length != 3)
            {
                Console.WriteLine("Aufruf: dotnet run --project example -- <sound.wav> <mod.zip> <Arbeitsordner>");
                return 1;
            }

            string wavPath = Path.GetFullPath(args[0]);
            string modPath = Path.GetFullPath(args[1]);
            string workPath = Path.GetFullPath(args[2]);

            Directory.CreateDirectory(workPath);
            // Setting LogPath creates or empties ModCheckerLog.txt in that folder, so each run
            // starts with a fresh log.
            GlobalLogWriter.LogPath = workPath;
            Console.WriteLine("Log: " + Path.Combine(workPath, "ModCheckerLog.txt"));

            WaveFormatEntity entity = AudioWrapper.CheckWaveFile(wavPath);
            Print(entity);
            if (entity.Channels > 1)
            {
                AudioWrapper.ConvertToMono(entity, false, "mono_");
                // The copy sits next to the original, named with the prefix plus the original file
                // name, so it is checked again to show its new channel count.
                Print(AudioWrapper.CheckWaveFile(Path.Combine(entity.Path, "mono_" + entity.FileName)));
            }

            // The returned folder lies under the work folder and is named like the archive,
            // extension included, e.g. work/tractor.zip; it is null when the archive does not
            // exist.
            string modFolder = ModHandler.ExtractMod(workPath, modPath);
            if (modFolder == null)
            {
                Console.WriteLine("Mod nicht gefunden: " + modPath);
                return 1;
            }
            Console.WriteLine("Mod entpackt nach: " + modFolder);

            string modDescPath = ModHandler.ExtractModDesc(workPath, modPath);
            Console.WriteLine("modDesc.xml ausgelagert nach: " + modDescPath);
            // This writes the unchanged modDesc.xml straight back, so it only shows the out-and-in
            // round trip.
            ModHandler.AddModDescToMod(modDescPath, modPath);
            Console.WriteLine("modDesc.xml zurückgeschrieben in: " + modPath);

            // Because the folder carries the archive's file name, packing it into the archive's
            // directory rewrites modPath itself; false keeps any backup that already exists.
            ModHandler.PackMod(Path.GetDirectoryName(modPath), modFolder, false);
            Console.WriteLine("Mod gepackt: " + modPath + " (Backup: " + modPath + ".backup)");
            return 0;
        }

        private static void Print(WaveFormatEntity entity)
        {
            Console.WriteLine(entity.CompletePath + ": " + entity.Channels + " Kanäle, " + entity.Bits + " Bit, "
                + entity.SampleRate + " Hz (Datei " + entity.FileName + " in " + entity.Path + ")");
        }
    }
}
