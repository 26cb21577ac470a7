/*
 * A small protobuf wire-format codec for the config service messages. ProtoWriter writes keys,
 * varints and raw bytes to a stream. ProtoReader walks a byte buffer with a moving limit, so each
 * nested message is read inside its length prefix. ProtoAdapterForScalar<T> ties a field type to
 * its wire encoding, and its tagged overloads add the key and, for length-delimited types, a size
 * prefix computed before the body is written. For that reason every adapter must report a size
 * that matches the bytes it writes. The list and map adapters repeat the element adapter for each
 * item, and ProtoAdapter.Decode drives one message, calling back for each tag and skipping
 * whatever the callback left unread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace App.Cloud.GlobalUrl
{
    /// <summary>
    /// Writes protobuf wire data: field keys, varints and raw bytes.
    /// </summary>
    internal class ProtoWriter
    {
        private readonly Stream _stream;

        internal ProtoWriter(Stream stream)
        {
            _stream = stream;
        }

        internal void WriteTag(int tag, FieldEncoding encoding)
        {
            // The field number sits above the 3-bit wire type. The uint cast stops a negative int
            // from being sign-extended into a ten-byte varint.
            WriteVarint((ulong)(uint)((tag << 3) | (int)encoding));
        }

        internal void WriteVarint(ulong value)
        {
            // Each byte carries seven bits, lowest group first, and every byte but the last has
            // its high bit set: 300 is written as 0xAC 0x02.
            while (value >= 0x80)
            {
                _stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            _stream.WriteByte((byte)value);
        }

        internal void WriteBytes(byte[] value)
        {
            _stream.Write(value, 0, value.Length);
        }

        /// <summary>
        /// Repeats WriteVarint's loop without writing anything: 127 takes one byte, 128 takes two,
        /// and a sign-extended negative int32 takes ten.
        /// </summary>
        internal static int VarintSize(ulong value)
        {
            int size = 1;
            for (; value >= 0x80; value >>= 7)
            {
                size++;
            }
            return size;
        }

        internal static int TagSize(int tag)
        {
            // The wire type is left out because its bits sit below bit 3 and cannot change how
            // long the key's varint is.
            return VarintSize((ulong)(uint)(tag << 3));
        }
    }

    /// <summary>
    /// Reads protobuf wire data. The top-level message spans the whole buffer; a nested message
    /// spans the length-delimited value of the field whose tag was read last.
    /// </summary>
    internal class ProtoReader
    {
        private readonly byte[] _data;
        private int _pos;
        private int _limit;
        /// <summary>
        /// The wire type of the last key read. It is cleared as soon as its value is consumed,
        /// which tells SkipUnread whether the callback read the field.
        /// </summary>
        private FieldEncoding? _pending;

        internal ProtoReader(byte[] data)
        {
            _data = data;
            _limit = data.Length;
        }

        /// <summary>
        /// Returns the enclosing limit, to be handed back to EndMessage.
        /// </summary>
        internal int BeginMessage()
        {
            // At the top level nothing is pending, so the limit stays the whole buffer. Inside a
            // field, the length prefix is read here and the limit narrows to the end of that
            // value.
            int outer = _limit;
            if (_pending == FieldEncoding.LENGTH_DELIMITED)
            {
                int length = ReadLength();
                _limit = _pos + length;
            }
            return outer;
        }

        internal void EndMessage(int outer)
        {
            // Jumps past any bytes the nested message left unread, then restores the outer limit.
            _pos = _limit;
            _limit = outer;
        }

        /// <summary>
        /// The next field number, or -1 at the end of the current message.
        /// </summary>
        internal int NextTag()
        {
            if (_pos >= _limit)
            {
                return -1;
            }
            // A key byte of 0x12 gives field 2 with wire type 2.
            ulong key = ReadVarint();
            _pending = (FieldEncoding)(key & 7);
            return (int)(key >> 3);
        }

        internal ulong ReadVarint()
        {
            // Every read, including a length prefix, clears the pending wire type, so SkipUnread
            // does not skip the same value a second time.
            _pending = null;
            ulong result = 0;
            // Ten 7-bit groups cover 64 bits, so a continuation bit that is still set on the tenth
            // byte is rejected.
            for (int shift = 0; shift < 64; shift += 7)
            {
                if (_pos >= _limit)
                {
                    throw new InvalidDataException("Truncated varint");
                }
                byte b = _data[_pos++];
                result |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                {
                    return result;
                }
            }
            throw new InvalidDataException("Malformed varint");
        }

        internal byte[] ReadLengthDelimited()
        {
            int length = ReadLength();
            // Copies exactly length bytes; ReadLength has already checked that they lie within the
            // current limit.
            var value = _data.Skip(_pos).Take(length).ToArray();
            _pos += length;
            return value;
        }

        /// <summary>
        /// Skips the value of the last tag when the caller left it unread.
        /// </summary>
        internal void SkipUnread()
        {
            switch (_pending)
            {
                case null:
                    return;
                case FieldEncoding.VARINT:
                    ReadVarint();
                    break;
                case FieldEncoding.FIXED64:
                    Advance(8);
                    break;
                case FieldEncoding.FIXED32:
                    Advance(4);
                    break;
                case FieldEncoding.LENGTH_DELIMITED:
                    Advance(ReadLength());
                    break;
                default:
                    // Any other wire type stops decoding with InvalidDataException.
                    throw new InvalidDataException($"Unsupported wire type {_pending}");
            }
            _pending = null;
        }

        private int ReadLength()
        {
            ulong length = ReadVarint();
            // The comparison is made as ulong, before the int cast, so an oversized length fails
            // here instead of becoming negative.
            if (length > (ulong)(_limit - _pos))
            {
                throw new InvalidDataException("Truncated length-delimited value");
            }
            return (int)length;
        }

        private void Advance(int count)
        {
            if (count > _limit - _pos)
            {
                throw new InvalidDataException("Truncated value");
            }
            _pos += count;
        }
    }

    /// <summary>
    /// Encodes and decodes one field type. Message adapters derive from it with
    /// LENGTH_DELIMITED; a null value writes no field.
    /// </summary>
    internal abstract class ProtoAdapterForScalar<T>
    {
        private readonly FieldEncoding _encoding;

        protected ProtoAdapterForScalar(FieldEncoding encoding)
        {
            _encoding = encoding;
        }

        protected abstract void Encode(ProtoWriter writer, T value);

        protected abstract int GetEncodedSize(T value);

        internal abstract T Decode(ProtoReader reader);

        /// <summary>
        /// Each access builds a new list adapter around this one.
        /// </summary>
        internal ProtoAdapterForList<T> ForList => new(this);

        internal void Encode(ProtoWriter writer, int tag, T value)
        {
            // A null value writes nothing, which matches the zero size GetEncodedSize reports for
            // it. Value types such as int are never null, so they are always written, zero
            // included.
            if (value == null)
            {
                return;
            }
            writer.WriteTag(tag, _encoding);
            if (_encoding == FieldEncoding.LENGTH_DELIMITED)
            {
                // The size prefix comes before the body, so GetEncodedSize(value) must equal the
                // number of bytes Encode(writer, value) writes.
                writer.WriteVarint((ulong)GetEncodedSize(value));
            }
            Encode(writer, value);
        }

        internal int GetEncodedSize(int tag, T value)
        {
            if (value == null)
            {
                return 0;
            }
            int size = GetEncodedSize(value);
            if (_encoding == FieldEncoding.LENGTH_DELIMITED)
            {
                // For "abc", 3 body bytes plus a 1-byte length prefix plus a 1-byte key give 5.
                size += ProtoWriter.VarintSize((ulong)size);
            }
            return ProtoWriter.TagSize(tag) + size;
        }

        /// <summary>
        /// The value as a top-level message.
        /// </summary>
        internal byte[] Encode(T value)
        {
            using var stream = new MemoryStream();
            // Calls the untagged Encode, so the body is written with no key or length prefix, as a
            // top-level message must be.
            Encode(new ProtoWriter(stream), value);
            return stream.ToArray();
        }

        internal T Decode(byte[] data)
        {
            return Decode(new ProtoReader(data));
        }
    }

    /// <summary>
    /// A repeated field: one tag per element. Decode reads one element; callers append it.
    /// </summary>
    internal class ProtoAdapterForList<T>
    {
        private readonly ProtoAdapterForScalar<T> _element;

        internal ProtoAdapterForList(ProtoAdapterForScalar<T> element)
        {
            _element = element;
        }

        internal void Encode(ProtoWriter writer, int tag, IEnumerable<T> values)
        {
            // A null list writes nothing, and each element gets its own key; null elements are
            // skipped by the element adapter.
            values?.ToList().ForEach(p => _element.Encode(writer, tag, p));
        }

        internal int GetEncodedSize(int tag, IEnumerable<T> values)
        {
            return values?.Sum(p => _element.GetEncodedSize(tag, p)) ?? 0;
        }

        internal T Decode(ProtoReader reader)
        {
            // Reads only the current element; the caller's tag callback appends it, once for each
            // occurrence of the field.
            return _element.Decode(reader);
        }
    }

    /// <summary>
    /// A map field: one entry message per pair, the key as field 1 and the value as field 2.
    /// </summary>
    internal class ProtoAdapterForMap<K, V>
    {
        private readonly ProtoAdapterForScalar<K> _key;
        private readonly ProtoAdapterForScalar<V> _value;

        internal ProtoAdapterForMap(ProtoAdapterForScalar<K> key, ProtoAdapterForScalar<V> value)
        {
            _key = key;
            _value = value;
        }

        private int GetEntrySize(KeyValuePair<K, V> entry)
        {
            // The entry body holds the key as field 1 and the value as field 2, each with its own
            // key; a null key or value is left out.
            return _key.GetEncodedSize(1, entry.Key) + _value.GetEncodedSize(2, entry.Value);
        }

        internal void Encode(ProtoWriter writer, int tag, IDictionary<K, V> map)
        {
            // A null map is treated as empty.
            foreach (var entry in map ?? new Dictionary<K, V>())
            {
                writer.WriteTag(tag, FieldEncoding.LENGTH_DELIMITED);
                // Each entry is its own length-delimited message under the map's field number.
                writer.WriteVarint((ulong)GetEntrySize(entry));
                _key.Encode(writer, 1, entry.Key);
                _value.Encode(writer, 2, entry.Value);
            }
        }

        internal int GetEncodedSize(int tag, IDictionary<K, V> map)
        {
            return map?.Sum(entry =>
            {
                int size = GetEntrySize(entry);
                // The entry "a"→"b" has a body of 3+3 = 6 bytes, so with a one-byte key and a
                // one-byte length it costs 8.
                return ProtoWriter.TagSize(tag) + ProtoWriter.VarintSize((ulong)size) + size;
            }) ?? 0;
        }
    }

    internal static class ProtoAdapter
    {
        private class StringAdapter : ProtoAdapterForScalar<string>
        {
            internal StringAdapter() : base(FieldEncoding.LENGTH_DELIMITED)
            {
            }

            protected override void Encode(ProtoWriter writer, string value) => writer.WriteBytes(Encoding.UTF8.GetBytes(value));

            protected override int GetEncodedSize(string value) => Encoding.UTF8.GetByteCount(value);

            internal override string Decode(ProtoReader reader) => Encoding.UTF8.GetString(reader.ReadLengthDelimited());
        }

        /// <summary>
        /// A negative value takes ten bytes, as int32 is sign-extended to 64 bits on the wire.
        /// </summary>
        private class Int32Adapter : ProtoAdapterForScalar<int>
        {
            internal Int32Adapter() : base(FieldEncoding.VARINT)
            {
            }

            /// <summary>
            /// The cast through long sign-extends, so -1 becomes a value with all 64 bits set.
            /// </summary>
            protected override void Encode(ProtoWriter writer, int value) => writer.WriteVarint((ulong)(long)value);

            protected override int GetEncodedSize(int value) => ProtoWriter.VarintSize((ulong)(long)value);

            /// <summary>
            /// The cast keeps the low 32 bits, so a sign-extended -1 decodes back to -1.
            /// </summary>
            internal override int Decode(ProtoReader reader) => (int)reader.ReadVarint();
        }

        internal static ProtoAdapterForScalar<string> ForString { get; } = new StringAdapter();

        internal static ProtoAdapterForScalar<int> ForInt32 { get; } = new Int32Adapter();

        internal static ProtoAdapterForMap<K, V> ForMap<K, V>(ProtoAdapterForScalar<K> key, ProtoAdapterForScalar<V> value)
        {
            return new ProtoAdapterForMap<K, V>(key, value);
        }

        /// <summary>
        /// Reads one message, calling onTag for each field. A field that onTag leaves unread is
        /// skipped.
        /// </summary>
        internal static void Decode(ProtoReader reader, Action<int> onTag)
        {
            int outer = reader.BeginMessage();
            // NextTag returns -1 at the current limit, which for a nested message is the end of
            // its length prefix.
            for (int tag = reader.NextTag(); tag != -1; tag = reader.NextTag())
            {
                onTag(tag);
                // Runs after every callback, so fields the callback ignores, unknown ones
                // included, are skipped instead of breaking the decode.
                reader.SkipUnread();
            }
            reader.EndMessage(outer);
        }
    }
}
