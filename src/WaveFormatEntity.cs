namespace ModCheckerLib
{
    /// <summary>
    /// Die Klasse WaveFormatEntity beschreibt die wav-Daten. 
    /// Damit kann festgestellt werden ob es sich um ein Mono/Stereo File
    /// mit welche SampleRate und mit welcher Bitrate gearbeitet wird.
    /// </summary>
        public class WaveFormatEntity 
        {
            /// <summary>
            /// Get or Set die Kanalkonfiguration des Audiofiles
            /// </summary>
            public int Channels { get; set; }

            /// <summary>
            /// Get or set die Bit-Daten des Audiofiles
            /// </summary>
            public int Bits { get; set; }

            /// <summary>
            /// Get or set die Samplerate des Audiofiles
            /// </summary>
            public int SampleRate { get; set; }

            /// <summary>
            /// Get or set der absolute Pfad des zu bearbeitenden Audiofiles
            /// </summary>
            public string CompletePath { get; set; }

            /// <summary>
            /// Get or set den Dateinamen  des zu bearbeitenden Audiofiles
            /// </summary>
            public string FileName { get; set; }

            /// <summary>
            /// Get or set den Pfad des zu bearbeitenden Audiofiles (ohne Dateinamen)
            /// </summary>
            public string Path { get; set; }
        }
}
