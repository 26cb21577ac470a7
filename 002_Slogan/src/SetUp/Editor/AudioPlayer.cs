using NAudio.Wave;

namespace SetUp.Editor
{
    /// <summary>
    /// Plays blocks of 16-bit mono PCM at a fixed sample rate on the default output device, in
    /// the order they are given; playback starts with the first block.
    /// </summary>
    public class AudioPlayer
    {
        private readonly BufferedWaveProvider buffer;
        private readonly WaveOut output;

        public AudioPlayer(uint sampleRate)
        {
            // A block that would overflow the queue is dropped rather than blocking the caller.
            buffer = new BufferedWaveProvider(new WaveFormat((int)sampleRate, 16, 1)) { DiscardOnBufferOverflow = true };
            output = new WaveOut();
            output.Init(buffer);
        }

        public void Play(byte[] pcm)
        {
            if (pcm == null || pcm.Length == 0)
            {
                return;
            }
            buffer.AddSamples(pcm, 0, pcm.Length);
            if (output.PlaybackState != PlaybackState.Playing)
            {
                output.Play();
            }
        }
    }
}
