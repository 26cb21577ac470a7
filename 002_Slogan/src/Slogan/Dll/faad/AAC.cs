using System;
using System.Runtime.InteropServices;

namespace Slogan.DLL.faad
{
    /// <summary>
    /// An AAC (ADTS) decoder over the FAAD2 library (libfaad2.dll, NeAACDec* API) giving 16-bit
    /// PCM, and the ADTS header fields a stream is read by.
    /// </summary>
    public class AAC
    {
        private const string FaadDll = "libfaad2.dll";

        private const byte FAAD_FMT_16BIT = 1;

        private static readonly int[] SampleRates = { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 };

        [StructLayout(LayoutKind.Sequential)]
        private struct NeAACDecConfiguration
        {
            public byte defObjectType;
            public uint defSampleRate;
            public byte outputFormat;
            public byte downMatrix;
            public byte useOldADTSFormat;
            public byte dontUpSampleImplicitSBR;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NeAACDecFrameInfo
        {
            public uint bytesconsumed;
            public uint samples;
            public byte channels;
            public byte error;
            public uint samplerate;
            public byte sbr;
            public byte object_type;
            public byte header_type;
            public byte num_front_channels;
            public byte num_side_channels;
            public byte num_back_channels;
            public byte num_lfe_channels;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] channel_position;
            public byte ps;
        }

        [DllImport(FaadDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NeAACDecOpen();

        [DllImport(FaadDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NeAACDecGetCurrentConfiguration(IntPtr hDecoder);

        [DllImport(FaadDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern byte NeAACDecSetConfiguration(IntPtr hDecoder, IntPtr config);

        [DllImport(FaadDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern int NeAACDecInit(IntPtr hDecoder, byte[] buffer, uint bufferSize, out uint samplerate, out byte channels);

        [DllImport(FaadDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NeAACDecDecode(IntPtr hDecoder, ref NeAACDecFrameInfo hInfo, byte[] buffer, uint bufferSize);

        [DllImport(FaadDll, CallingConvention = CallingConvention.Cdecl)]
        private static extern void NeAACDecClose(IntPtr hDecoder);

        private IntPtr decoder;
        private bool initialized;

        public uint SampleRate { get; private set; }

        public byte Channels { get; private set; }

        /// <summary>
        /// Opens a decoder for a stream of that sample rate and channel count (from its first
        /// ADTS header); it is initialised with the first frame decoded.
        /// </summary>
        public AAC(uint sampleRate, byte channels)
        {
            SampleRate = sampleRate;
            Channels = channels;
            decoder = NeAACDecOpen();
            if (decoder == IntPtr.Zero)
            {
                throw new InvalidOperationException("NeAACDecOpen failed");
            }
            IntPtr configPtr = NeAACDecGetCurrentConfiguration(decoder);
            NeAACDecConfiguration config = Marshal.PtrToStructure<NeAACDecConfiguration>(configPtr);
            config.defSampleRate = sampleRate;
            config.outputFormat = FAAD_FMT_16BIT;
            Marshal.StructureToPtr(config, configPtr, false);
            NeAACDecSetConfiguration(decoder, configPtr);
        }

        /// <summary>
        /// Decodes the ADTS frame(s) in buffer[offset, offset+length) to 16-bit PCM; an empty
        /// array when nothing could be decoded.
        /// </summary>
        public byte[] Decode(byte[] buffer, int offset, int length)
        {
            if (decoder == IntPtr.Zero || buffer == null || length <= 0)
            {
                return new byte[0];
            }
            byte[] frame = new byte[length];
            Array.Copy(buffer, offset, frame, 0, length);
            if (!initialized)
            {
                if (NeAACDecInit(decoder, frame, (uint)frame.Length, out uint rate, out byte channels) < 0)
                {
                    return new byte[0];
                }
                SampleRate = rate;
                Channels = channels;
                initialized = true;
            }
            NeAACDecFrameInfo info = new NeAACDecFrameInfo();
            IntPtr samples = NeAACDecDecode(decoder, ref info, frame, (uint)frame.Length);
            if (samples == IntPtr.Zero || info.error != 0 || info.samples == 0)
            {
                return new byte[0];
            }
            byte[] pcm = new byte[info.samples * 2];
            Marshal.Copy(samples, pcm, 0, pcm.Length);
            return pcm;
        }

        public void UnInit()
        {
            if (decoder != IntPtr.Zero)
            {
                NeAACDecClose(decoder);
                decoder = IntPtr.Zero;
            }
            initialized = false;
        }

        /// <summary>
        /// The index of the first ADTS sync word (0xFFF) in buffer[offset, offset+length), or -1.
        /// </summary>
        public static int FindFirstFrameHeadPos(byte[] buffer, int offset, int length)
        {
            int end = Math.Min(buffer.Length, offset + length) - 1;
            for (int i = offset; i < end; i++)
            {
                if (buffer[i] == 0xFF && (buffer[i + 1] & 0xF0) == 0xF0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// aac_frame_length of the ADTS header at pos: the whole frame, header included.
        /// </summary>
        public static int GetAACFramelength(byte[] buffer, int pos)
        {
            return ((buffer[pos + 3] & 0x03) << 11) | (buffer[pos + 4] << 3) | ((buffer[pos + 5] & 0xE0) >> 5);
        }

        /// <summary>
        /// channel_configuration of the ADTS header at pos.
        /// </summary>
        public static int GetAACFrameChannel(byte[] buffer, int pos)
        {
            return ((buffer[pos + 2] & 0x01) << 2) | ((buffer[pos + 3] & 0xC0) >> 6);
        }

        /// <summary>
        /// The sample rate the ADTS header at pos names (sampling_frequency_index), 0 when the
        /// index is reserved.
        /// </summary>
        public static int GetAACFrameRate(byte[] buffer, int pos)
        {
            int index = (buffer[pos + 2] & 0x3C) >> 2;
            return index < SampleRates.Length ? SampleRates[index] : 0;
        }
    }
}
