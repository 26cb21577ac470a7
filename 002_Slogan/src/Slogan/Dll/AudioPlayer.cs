using System;
using NAudio.Wave;
using Slogan.DLL.faad;

namespace Slogan.Dll
{
    /// <summary>
    /// A player of the PCM audio the phone sends (a call's sound played on the PC), with the AAC
    /// decoder of its stream when the stream is AAC.
    /// </summary>
    public interface IAudioPlayer : IDisposable
    {
        void Play(byte[] pcm);

        object GetLockObj();

        AAC GetAAC();

        void SetAAC(AAC aac);
    }

    /// <summary>
    /// Plays PCM through the Windows audio output (NAudio WaveOutEvent) from a buffer that
    /// Play appends to.
    /// </summary>
    public class AudioPlayer : IAudioPlayer
    {
        private readonly object lockObj = new object();
        private readonly BufferedWaveProvider buffer;
        private readonly WaveOutEvent output;
        private AAC aac;

        public AudioPlayer(uint sampleRate, int bitsPerSample = 16, int channels = 2, int deviceNumber = -1)
        {
            buffer = new BufferedWaveProvider(new WaveFormat((int)sampleRate, bitsPerSample, channels))
            {
                DiscardOnBufferOverflow = true
            };
            output = new WaveOutEvent { DeviceNumber = deviceNumber };
            output.Init(buffer);
            output.Play();
        }

        public void Play(byte[] pcm)
        {
            if (pcm != null && pcm.Length > 0)
            {
                buffer.AddSamples(pcm, 0, pcm.Length);
            }
        }

        public object GetLockObj()
        {
            return lockObj;
        }

        public AAC GetAAC()
        {
            return aac;
        }

        public void SetAAC(AAC aac)
        {
            this.aac = aac;
        }

        public void Dispose()
        {
            output.Stop();
            output.Dispose();
            aac?.UnInit();
            aac = null;
        }
    }

    public static class PlayerFactory
    {
        /// <summary>
        /// A player on the given output device (0 the first, -1 the default mapper) for PCM of that
        /// sample rate, sample size and channel count.
        /// </summary>
        public static IAudioPlayer CreateAutoPlayer(int deviceNumber, int sampleRate, int bitsPerSample, int channels)
        {
            return new AudioPlayer((uint)sampleRate, bitsPerSample, channels, deviceNumber);
        }
    }
}
