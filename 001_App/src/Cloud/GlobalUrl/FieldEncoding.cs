/*
 * Byte-sized field encodings whose values 0–5 match the Protocol Buffers wire types.
 */
namespace App.Cloud.GlobalUrl
{
    enum FieldEncoding : byte
    {
        VARINT = 0,
        FIXED64 = 1,
        LENGTH_DELIMITED = 2,
        GROUP_OPEN = 3,
        GROUP_CLOSE = 4,
        FIXED32 = 5
    }
}
