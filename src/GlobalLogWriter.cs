using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Collections;

namespace ModCheckerLib
{
    /// <summary>
    /// Klasse GlobalLogWriter ermöglicht das zentrale Logging beider Applikationen
    /// und genauso das File-Logging eines Servises - Da kein Console Log eines Services
    /// verfügbar ist. 
    /// </summary>
    public static class GlobalLogWriter
    {
        /// <summary>
        /// This file name is fixed. Every method builds the full path from LogPath, a directory
        /// separator and this name.
        /// </summary>
        private static string FileName = "ModCheckerLog.txt";
        private static string logPath;

        /// <summary>
        /// Get or set den LogPfad für beide Anwnendungen, somit kann der Service-Pfad und der
        /// ClientPfad unterschiedlich festgelegt werden.
        /// </summary>
        public static string LogPath
        {
            get
            {
                return logPath;
            }
            set
            {
                logPath = value;
                // Setting the path creates or empties the log right away, so each assignment
                // starts a fresh log.
                PrepareLogFile();
            }

        }

        /// <summary>
        /// Die Methode PrepareLogFile bereitet das Log-File vor: Es wird angelegt, falls es
        /// noch nicht existiert, sonst wird es geleert
        /// </summary>
        public static void PrepareLogFile()
        {
            // Without a path, no log file is created.
            if (String.IsNullOrEmpty(LogPath)) {
                return;
            } 

            if (!File.Exists(LogPath + Path.DirectorySeparatorChar + FileName))
            {
                // File.Create returns an open stream. Closing it at once releases the file for the
                // later append calls.
                File.Create(LogPath + Path.DirectorySeparatorChar + FileName).Close();
            }
            else 
            {
                // An existing log is emptied rather than appended to.
                ClearLog();
            }

            
        }

        /// <summary>
        /// Nullt und initiiert das Logfile wenn gewünscht
        /// </summary>
        public static void ClearLog()
        {
            if (File.Exists(LogPath + Path.DirectorySeparatorChar + FileName))
            {
               
                // The single element is null, which WriteAllLines writes as an empty line, so the
                // file holds one line break instead of zero bytes.
                string[] line = new string[1];
                File.WriteAllLines(LogPath + Path.DirectorySeparatorChar + FileName, line);

            }
        }

        /// <summary>
        /// WriteLine ist eine Methode wie Console.Writeline, nur dass in die Logdatei geschrieben wird. Hier sollen nur einfache Log-
        /// Nachrichten reingeschrieben werden. Für Exceptions gibt es eine bestimmte Write-Methode dafür.
        /// </summary>
        /// <param name="module">übergibt den Aufrufenden Prozess, bzw die zugehörige Klasse, die loggt</param>
        /// <param name="line">übergibt die eigentliche Log-Nachricht</param>
        public static void WriteLine(string module, string line)
        {
            // Logging is skipped silently when the file does not exist, so messages are lost until
            // LogPath points to a directory where the log was created.
            if (File.Exists(LogPath + Path.DirectorySeparatorChar + FileName))
            {
                // A lone line break is dropped here. The trimming loop below cannot handle it,
                // because Length - 2 would be -1 and Substring would throw.
                if (line.Length == 1 && line.Contains("\n")) {
                    return;
                }
                // Each pass removes two characters, which strips a trailing "\r\n" pair:
                // "done\r\n" becomes "done".
                while (line.EndsWith("\n"))
                {
                    line = line.Substring(0, line.Length - 2);
                }
                // The file is opened and closed on every call, so no handle stays open between
                // messages.
                StreamWriter sw = File.AppendText(LogPath + Path.DirectorySeparatorChar + FileName);
                // The entry layout is local time, two tabs, module, two tabs, message.
                sw.WriteLine(DateTime.Now + "\t\t" + module + "\t\t" + line);
                sw.Close();

            }
        }

        /// <summary>
        /// Write ist eine Methode wie Console.Writeline, nur dass in die Logdatei geschrieben wird. Hier sollen nur einfache Log-
        /// Nachrichten reingeschrieben werden. Für Exceptions gibt es eine bestimmte Write-Methode dafür.
        /// Die Zeilenumbrüchen werden aus dem String entfernt, und mit der angegebenen Zahl
        /// mit '\n' hinzugefüht
        /// </summary>
        /// <param name="module">übergibt den Aufrufenden Prozeß, bzw die zugehörige Klasse, die loggt</param>
        /// <param name="line">übergibt die eigentliche Log-Nachricht</param>
        /// <param name="returns">übergibt die Anzahl der Zeilenumbrüche</param>
        public static void Write(string module, string line, int returns)
        {
            if (File.Exists(LogPath + Path.DirectorySeparatorChar + FileName))
            {
                // This is the same guard and trimming as in WriteLine.
                if (line.Length == 1 && line.Contains("\n"))
                {
                    return;
                }
                while (line.EndsWith("\n"))
                {
                    line = line.Substring(0, line.Length - 2);
                }
                // The requested breaks are added after trimming. With returns = 2 the entry ends
                // in two line breaks plus the one WriteLine adds, and zero or a negative count
                // adds none.
                for (int i = 0; i < returns; i++)
                {
                    line += "\n";
                }
                StreamWriter sw = File.AppendText(LogPath + Path.DirectorySeparatorChar + FileName);
                sw.WriteLine(DateTime.Now + "\t\t" + module + "\t\t" + line);
                sw.Close();

            }
        }

        /// <summary>
        /// WriteException ist im Gegensatz zum Write oder Writeline komplexer um an die zugehörigen Daten
        /// einer Exception zu gelangen, um so den Fehler aufzuzeigen und nachverfolgen zu können. Um die 
        /// Exception-Datenstrukturen kümmert sich der aufrufende Prozess, der werden NUR die erhaltenen
        /// Informationen übergeben!
        /// </summary>
        /// <param name="module">Übergibt den Aufrufenden Prozeß, bzw die die zugehörige Klasse, die loggt</param>
        /// <param name="message">enthaltene Message der Exception</param>
        /// <param name="data">übergibt Daten, die ggfs zu einer Exception gehören. Ist normalerweiße 
        /// Dictionay.empty</param>
        /// <param name="reflectetType">Enthaltene Klasse, bei der sich die Exception in einer bestimmten
        /// Methode aufgehängt hat</param>
        /// <param name="source">Source, der die Exception enthält, bzw Methode</param>
        /// <param name="targetSide">Die Datei in welcher die Exception geworfen wurde.</param>
        public static void WriteException(string module, string message, IDictionary data, string reflectetType, string source, string targetSide)
        {
            // The whole block is written in one open and close, framed by start and end markers,
            // with each line stamped with time and module.
            if (File.Exists(LogPath + Path.DirectorySeparatorChar + FileName))
            {
                StreamWriter sw = File.AppendText(LogPath + Path.DirectorySeparatorChar + FileName);
                sw.WriteLine("\t\t\t\t********** START EXCEPTION **********");
                sw.WriteLine(DateTime.Now + "\t\t" + module + "\t\t" + "Message: " + message);
                sw.WriteLine(DateTime.Now + "\t\t" + module + "\t\t" + "Klasse: " + reflectetType);
                sw.WriteLine(DateTime.Now + "\t\t" + module + "\t\t" + "Mehtode: " + source);
                sw.WriteLine(DateTime.Now + "\t\t" + module + "\t\t" + "Library: " + targetSide);
                sw.WriteLine("\t\t\t\t********** END EXCEPTION **********");
                sw.Close();
            }
        }
    }
}
