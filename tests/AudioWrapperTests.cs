using System.IO;
using NAudio.Wave;
using Xunit;

namespace ModCheckerLib.Tests
{
    public class AudioWrapperTests : TempFolderTest
    {
        [Fact]
        public void CheckWaveFileReadsFormatAndSplitsPath()
        {
            string wav = Path.Combine(Dir, "motor.wav");
            using (WaveFileWriter writer = new WaveFileWriter(wav, new WaveFormat(22050, 16, 2)))
            {
                writer.Write(new byte[400], 0, 400);
            }

            WaveFormatEntity entity = AudioWrapper.CheckWaveFile(wav);

            Assert.Equal(2, entity.Channels);
            Assert.Equal(16, entity.Bits);
            Assert.Equal(22050, entity.SampleRate);
            Assert.Equal(wav, entity.CompletePath);
            Assert.Equal("motor.wav", entity.FileName);
            Assert.Equal(Dir, entity.Path);
        }
    }
}
