using System;
using NAudio.Wave;
using System.IO;

namespace ModCheckerLib
{
    /// <summary>
    /// Farming Simulator 2011 hat für short-files eine MonoLimitierung, deshalb wird
    /// in der Klasse AudioWrapper ein einfacher Mono-Converter bereit gestellt um Files zu konvertieren.
    /// Als Referenz wird hier auf die NAudio-Library zugegriffen.  
    /// </summary>
    public static class AudioWrapper
    {
        /// <summary>
        /// Die Methode CheckWaveFile liest das übergebendene File aus und erstellt daraus ein 
        /// WaveFormatEntity. Dieses kann im Client oder im Service weiterverwendet werden um 
        /// z.B. nur Mono-Files zuzulassen. 
        /// </summary>
        /// <param name="input">inputfile Pfad zum wav-file</param>
        /// <returns>das WaveFormatEntity</returns>
        public static WaveFormatEntity CheckWaveFile(string input)
        {
            // The entity is filled only from the wave format of the file.
            WaveFormatEntity entity = new WaveFormatEntity();

            #region check via WaveStream

            WaveStream fileReader = new WaveFileReader(input);
            entity.Bits = fileReader.WaveFormat.BitsPerSample;
            entity.Channels = fileReader.WaveFormat.Channels;
            entity.SampleRate = fileReader.WaveFormat.SampleRate;
            entity.CompletePath = input;
            // The name is everything after the last directory separator, e.g. "C:\snd\horn.wav"
            // gives "horn.wav".
            entity.FileName = input.Substring(input.LastIndexOf(Path.DirectorySeparatorChar)+1, input.Length - input.LastIndexOf(Path.DirectorySeparatorChar)-1);
            // The input must contain a directory separator. With none, LastIndexOf returns -1 and
            // this Substring throws.
            entity.Path = input.Substring(0, input.LastIndexOf(Path.DirectorySeparatorChar));


            // The reader is closed before returning, so the entity holds no open handle to the
            // file.
            fileReader.Close();
            fileReader.Dispose();

            return entity;
            #endregion
        }


        /// <summary>
        /// Die Methode ConvertToMono konvertiert das WaveFile zu einer Mono-Spur. Dabei unterteilt
        /// die Methode in zwei Arten von Konvertierung. Sie überschreibt entweder die Originaldatei
        /// (und legt dabei eine Backup-Datei an) oder speichert die konvertierte Datei als Kopie
        /// zum Original  
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="overwrite"></param>
        /// <param name="prefix"></param>
        public static void ConvertToMono(WaveFormatEntity entity, bool overwrite, string prefix)
        {
            // Only the channel count changes. Sample rate and bit depth come from the source, so a
            // 44100 Hz 16-bit stereo file becomes 44100 Hz 16-bit mono.
            WaveFormat monoFormat = new WaveFormat(entity.SampleRate, entity.Bits, 1);

            WaveStream fileReader = new WaveFileReader(entity.CompletePath);
            WaveFormatConversionStream conversionStream =
                new WaveFormatConversionStream(monoFormat, fileReader);

            if (overwrite == true)
            {
                string tmpFile = entity.Path + Path.DirectorySeparatorChar + "tmpFile.wav";

                // The converted data is written in full to a temporary file before the original is
                // touched, so a failed conversion leaves the original in place.
                WaveFileWriter.CreateWaveFile(tmpFile, conversionStream);

                // Both streams still hold the original open, so they are closed before the
                // original is renamed below.
                fileReader.Close();
                fileReader.Dispose();
                conversionStream.Close();
                conversionStream.Dispose();

                // The original is kept as "<name>.backup". File.Move throws if that backup already
                // exists, and the temporary file then stays behind.
                File.Move(entity.CompletePath, entity.CompletePath+".backup");

                File.Move(tmpFile, entity.CompletePath);
                
            }
            else
            {
                // The copy sits next to the original with the prefix in front of the name, e.g.
                // prefix "mono_" gives "mono_horn.wav".
                string newFile = entity.Path + Path.DirectorySeparatorChar + prefix + entity.FileName;
                WaveFileWriter.CreateWaveFile(newFile, conversionStream);

                fileReader.Close();
                fileReader.Dispose();
                conversionStream.Close();
                conversionStream.Dispose();
            }
        }
    }
}
