using System;
using Ionic.Zip;
using System.IO;

namespace ModCheckerLib
{
    /// <summary>
    /// Die Klasse ModHandler handelt alle Fälle aus die für die Bearbeitung des FS11-Mods
    /// nötig sind. Dabei wird versucht möglichst keine graphischen Informationen des Archives
    /// (alle Dateien werden wieder nach der Bearbeitung ins neue Archiv geschrieben. Nur die Teile
    /// die gerippt wurden, haben allenfalls einen veränderten Zeitstempel, da diese als 
    /// Temp-Datei ausgelangert wurden)
    /// </summary>
    public static class ModHandler
    {
        /// <summary>
        /// ExtractMod entpackt ids zip-File und packt die enthaltenden
        /// Daten in einen Ordner gleichen Namens im Temp-Pfad aus
        /// </summary>
        /// <param name="tmpPath">Pfad, in den das zip-Archiv entpackt werden soll</param>
        /// <param name="modPath">Pfad des zip-Files, welches entpackt werden soll</param>
        /// <returns>gibt Pfad zurück unter welchem das ZIP-Archive in den Temp-Folder
        /// extrahiert wurde</returns>
        public static string ExtractMod(string tmpPath, string modPath)
        {
            // A missing archive yields null instead of an exception, so callers must check for it.
            if (!File.Exists(modPath))
            {
                return null;
            }
            else
            {
                if (!Directory.Exists(tmpPath))
                {
                    Directory.CreateDirectory(tmpPath);
                }

                // The folder is named after the archive file including its extension, e.g.
                // "C:\mods\tractor.zip" extracts into "<tmpPath>\tractor.zip".
                string modName = modPath.Substring(modPath.LastIndexOf(Path.DirectorySeparatorChar) + 1, modPath.Length - modPath.LastIndexOf(Path.DirectorySeparatorChar) - 1);
                // CreateDirectory does nothing if the folder already exists. Files left there from
                // an earlier run are overwritten below.
                Directory.CreateDirectory(tmpPath + Path.DirectorySeparatorChar + modName);

                using (ZipFile zip = ZipFile.Read(modPath))
                {
                    // The path is normalised so the entry paths resolved below compare against the
                    // same form.
                    string targetDir = Path.GetFullPath(tmpPath + Path.DirectorySeparatorChar + modName);
                    // The trailing separator keeps the prefix test from accepting a sibling folder
                    // such as "tractor.zip2".
                    string targetRoot = targetDir.EndsWith(Path.DirectorySeparatorChar.ToString())
                        ? targetDir
                        : targetDir + Path.DirectorySeparatorChar;

                    foreach (ZipEntry entry in zip)
                    {
                        // Entries whose resolved path leaves the target folder, through ".."
                        // segments or an absolute name, are skipped. The comparison ignores case.
                        string entryPath = Path.GetFullPath(Path.Combine(targetDir, entry.FileName));
                        if (!entryPath.StartsWith(targetRoot, StringComparison.OrdinalIgnoreCase)
                            && !entryPath.Equals(targetDir, StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        // The entry keeps its relative path from the archive below the mod folder.
                        entry.Extract(tmpPath + Path.DirectorySeparatorChar + modName, ExtractExistingFileAction.OverwriteSilently);
                    }
                }

                // The path is returned as built, not in the normalised form used for the checks
                // above.
                return tmpPath + Path.DirectorySeparatorChar + modName;
            }
        }

        /// <summary>
        /// PackMod packt annhängig davon ob überschreiben gewünscht ist oder nicht ein Verzeichnis als 
        /// zip-File in den Mod-Ordner. Es wird zum Umbenennen die Klasse System.File genutzt. Da diese
        /// Methode nur einen Full-Path unterstützt wird dieser genutzt. Es kann dadurch kein Modziel
        /// angegeben werden.
        /// </summary>
        /// <param name="targetFolder">Pfad des Mod-Folders</param>
        /// <param name="sourceFolder">Pfad des Quell Ordners (i.d.R. der Temp-Ordner)</param>
        /// <param name="overwriteExisting">Sollen Bestehende Zip-Archive Überschrieben werden</param>
        public static void PackMod(string targetFolder, string sourceFolder, bool overwriteExisting)
        {
            // The archive name is the last segment of the source folder, matching the folder
            // ExtractMod creates, so "...\tractor.zip" is saved back as
            // "<targetFolder>\tractor.zip".
            string modName = sourceFolder.Substring(sourceFolder.LastIndexOf(Path.DirectorySeparatorChar) + 1, sourceFolder.Length - sourceFolder.LastIndexOf(Path.DirectorySeparatorChar) - 1);
            using (ZipFile zip = new ZipFile())
            {
                zip.AddDirectory(sourceFolder);

                // Only with overwriteExisting is an existing backup replaced by the current
                // archive. Otherwise the first backup made is kept and the current archive is
                // simply overwritten.
                if (overwriteExisting && File.Exists(targetFolder + Path.DirectorySeparatorChar + modName + ".backup"))
                {
                    try
                    {
                        File.Delete(targetFolder + Path.DirectorySeparatorChar + modName + ".backup");
                        File.Move(targetFolder + Path.DirectorySeparatorChar + modName, targetFolder + Path.DirectorySeparatorChar + modName + ".backup");
                        zip.Save(targetFolder + Path.DirectorySeparatorChar + modName);
                    }
                    catch (Exception e)
                    {
                        // Failures are logged, not rethrown, so the caller cannot tell whether the
                        // archive was saved.
                        GlobalLogWriter.WriteException("Main-Module ", e.Message, e.Data, e.TargetSite.ReflectedType.FullName, e.TargetSite.Name, e.TargetSite.ReflectedType.Module.ScopeName);
                    }
                }
                else
                {
                    try
                    {
                        if (!File.Exists(targetFolder + Path.DirectorySeparatorChar + modName + ".backup"))
                        {
                            // The archive must already exist in targetFolder. If it does not, Move
                            // throws and the new archive is not saved.
                            File.Move(targetFolder + Path.DirectorySeparatorChar + modName, targetFolder + Path.DirectorySeparatorChar + modName + ".backup");
                        }
                        zip.Save(targetFolder + Path.DirectorySeparatorChar + modName);
                    }
                    catch (Exception e)
                    {
                        GlobalLogWriter.WriteException("Main-Module ", e.Message, e.Data, e.TargetSite.ReflectedType.FullName, e.TargetSite.Name, e.TargetSite.ReflectedType.Module.ScopeName);
                    }
                }
            }

        }

        /// <summary>
        /// Das modDesc-File enthält die Visuellen Informationen des Zip-Archives.
        /// Die Methode ExtractModDesc entpackt nur das ModDesc-File aus dem Zip-Archive
        /// und kopiert dieses in den Temp-Ordner zurück 
        /// </summary>
        /// <param name="tmpPath">Der Pfad wo die modDesc.xml hinkopiert werden soll</param>
        /// <param name="modPath">der Pfad, aus dem die Datei raus extrahiert werden soll</param>
        /// <returns>gibt den absoluten Pfad der gespeicherten Datei zurück</returns>
        public static string ExtractModDesc(string tmpPath, string modPath)
        {
            if (!File.Exists(modPath))
            {
                return null;
            }
            else
            {
                if (!Directory.Exists(tmpPath))
                {
                    Directory.CreateDirectory(tmpPath);
                }

                using (ZipFile zip = ZipFile.Read(modPath))
                {
                    // The archive must hold modDesc.xml at its root for this lookup to find it.
                    ZipEntry descriptionEntry = zip["modDesc.xml"];
                    // A root entry extracts straight into tmpPath, which gives the path returned
                    // below.
                    descriptionEntry.Extract(tmpPath, ExtractExistingFileAction.OverwriteSilently);
                }

                return tmpPath + Path.DirectorySeparatorChar + "modDesc.xml";
            }
        }

        /// <summary>
        /// AddModDescToMod Methode ersetzt die ModDesc.xml-Datei im Zip-Archiv (modPath)
        /// mit der angegebenen (modDescPath)
        /// </summary>
        /// <param name="modDescPath">modDescPath ist der Pfad zur gewünschten modDesc.xml-Datei 
        /// welche an der letzt-gefundenen Stelle zu überschreiben ist</param>
        /// <param name="modPath">modPath der Pfad wo die modDesc.xml-Datei zu suchen ist</param>
        public static void AddModDescToMod(string modDescPath, string modPath)
        {
            using (ZipFile zip = ZipFile.Read(modPath))
            {
                zip.RemoveEntry("modDesc.xml");
                try
                {
                    // An empty directory path puts the file at the archive root, where the removed
                    // entry was. The new entry takes the file name of modDescPath.
                    zip.AddFile(modDescPath, "");
                    // Save without a name writes back to the archive read from modPath.
                    zip.Save();
                    
                }
                catch (Exception e)
                {
                    GlobalLogWriter.WriteException("Main-Module ", e.Message, e.Data, e.TargetSite.ReflectedType.FullName, e.TargetSite.Name, e.TargetSite.ReflectedType.Module.ScopeName);
                }

                
            }
        }
    }
}
