/*
 * Holds the fields of a canonical RIFF WAV header in file order: the RIFF chunk, the fmt chunk
 * with channels, rates and sample size, then the data chunk's id and size.
 */
using System;

namespace BurnAudio
{
    //This Structure holds the header of a WAV file.
    public struct WAV_HEADER
    {
        public Int32 chunkID;
        public Int32 chunkSize;
        public Int32 format;
        public Int32 formatChunkId;
        public Int32 formatChunkSize;
        public Int16 audioFormat;
        public Int16 numChannels;
        public Int32 sampleRate;
        public Int32 byteRate;
        public Int16 blockAlign;
        public Int16 bitsPerSample;
        public Int32 dataChunkId;
        public Int32 dataChunkSize;
    }
}
