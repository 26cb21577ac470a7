/*
 * Builds the protobuf descriptor for inputservice.proto once, in the static constructor, by
 * decoding embedded base64 bytes and linking them to the generated InputData and InputResult
 * classes, so Descriptor can hand it out without further work.
 */
#pragma warning disable 0414, 1591
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
/// <summary>Holder for reflection information generated from inputservice.proto</summary>
public static partial class InputserviceReflection {
  #region Descriptor
  /// <summary>File descriptor for inputservice.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    // The static constructor runs before this first access, so the field is already set when read.
    get { return descriptor; }
  }
  private static pbr::FileDescriptor descriptor;

  static InputserviceReflection() {
    // The pieces are joined before decoding, so they form one base64 payload.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "ChJpbnB1dHNlcnZpY2UucHJvdG8iGQoJSW5wdXREYXRhEgwKBGRhdGEYASAB",
          "KAwiHQoLSW5wdXRSZXN1bHQSDgoGc3RhdHVzGAEgASgFMj4KDElucHV0U2Vy",
          "dmljZRIuCg5pbnB1dFRvVGV4dGJveBIKLklucHV0RGF0YRoMLklucHV0UmVz",
          "dWx0IgAoAUIUChJjb20uaGV5dGFwLnN5bmVyZ3liBnByb3RvMw=="));
    // The empty array means no imported descriptors; each type info pairs a generated class and
    // its parser with its property names, Data and Status.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { },
        new pbr::GeneratedClrTypeInfo(null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::InputData), global::InputData.Parser, new[]{ "Data" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::InputResult), global::InputResult.Parser, new[]{ "Status" }, null, null, null)
        }));
  }
  #endregion
}
#endregion Designer generated code
