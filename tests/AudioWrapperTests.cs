/*
 * Tests the WAV helpers against a small 16-bit, 22050 Hz stereo file built fresh for each test. A
 * shared helper reads a result file back, checks its format and returns its raw samples for exact
 * comparison.
 */
using System;
using System.IO;
using NAudio.Wave;
using Xunit;

namespace ModCheckerLib.Tests
{
    public class AudioWrapperTests : TempFolderTest
    {
        /// <summary>
        /// Interleaved left/right pairs, three frames; Mono holds each pair's average, e.g. (100 +
        /// 300) / 2 = 200 and (1000 + 0) / 2 = 500.
        /// </summary>
        private static readonly short[] Stereo = { 100, 300, -200, -400, 1000, 0 };
        private static readonly short[] Mono = { 200, -300, 500 };
        private readonly string wav;

        public AudioWrapperTests()
        {
            wav = Path.Combine(Dir, "motor.wav");
            // The writer must be disposed before the tests read the file, because disposing it
            // finishes the WAV header.
            using (WaveFileWriter writer = new WaveFileWriter(wav, new WaveFormat(22050, 16, 2)))
            {
                writer.WriteSamples(Stereo, 0, Stereo.Length);
            }
        }

        private static short[] Samples(string file, int channels)
        {
            using (WaveFileReader reader = new WaveFileReader(file))
            {
                // Checking the whole format here means any change of rate or bit depth during
                // conversion fails the test, not just a wrong channel count.
                Assert.Equal(new WaveFormat(22050, 16, channels), reader.WaveFormat);
                byte[] data = new byte[reader.Length];
                reader.Read(data, 0, data.Length);
                short[] samples = new short[data.Length / 2];
                // Copies the bytes into 16-bit values; the count is halved because each sample is
                // two bytes.
                Buffer.BlockCopy(data, 0, samples, 0, data.Length);
                return samples;
            }
        }

        [Fact]
        public void CheckWaveFileReadsFormatAndSplitsPath()
        {
            WaveFormatEntity entity = AudioWrapper.CheckWaveFile(wav);

            Assert.Equal(2, entity.Channels);
            Assert.Equal(16, entity.Bits);
            Assert.Equal(22050, entity.SampleRate);
            Assert.Equal(wav, entity.CompletePath);
            Assert.Equal("motor.wav", entity.FileName);
            Assert.Equal(Dir, entity.Path);
        }

        [Fact]
        public void ConvertToMonoWritesMonoCopyWithPrefix()
        {
            AudioWrapper.ConvertToMono(AudioWrapper.CheckWaveFile(wav), false, "mono_");

            Assert.Equal(Mono, Samples(Path.Combine(Dir, "mono_motor.wav"), 1));
            // With false the original file must keep its stereo samples untouched.
            Assert.Equal(Stereo, Samples(wav, 2));
        }

        [Fact]
        public void ConvertToMonoOverwritesOriginalAndKeepsBackup()
        {
            // With true the mono result replaces the original, and the old stereo data survives
            // only in the .backup file.
            AudioWrapper.ConvertToMono(AudioWrapper.CheckWaveFile(wav), true, "mono_");

            Assert.Equal(Mono, Samples(wav, 1));
            Assert.Equal(Stereo, Samples(wav + ".backup", 2));
        }
    }
}
