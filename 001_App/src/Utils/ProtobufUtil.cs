using Google.Protobuf;

namespace App.Utils
{
  // Usage: <GeneratedClassType>.Parser.ParseFrom(byte[] data);
  internal class ProtobufUtil
  {
    // Usage: MessageExtensions.ToByteArray(IMessage message);
    internal static byte[] Serialize(IMessage message) => message.ToByteArray();

    // T is the generated class type
    internal static T Deserialize<T>(byte[] data) where T : IMessage, new() { T message = new T(); return (T)message.Descriptor.Parser.ParseFrom(data); }
  }
}
