/*
 * Holds an optional title and an optional text as a protobuf message, and handles its binary
 * encoding, merging, equality and cloning. Both strings travel as wrapper fields, so null means
 * the field is absent, which is not the same as an empty string. Parsing goes through Parser,
 * which creates an empty instance and fills it with MergeFrom(CodedInputStream). WriteTo and
 * CalculateSize walk the same fields in the same order. Tags the reader does not recognise are
 * kept in _unknownFields and written back after the known fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
/// <summary>
/// Represents android.app.Notification.HybridNotification
/// </summary>
public sealed class IcdfHybridNotification : pb::IMessage<IcdfHybridNotification> {
  private pb::UnknownFieldSet _unknownFields;

  public static pb::MessageParser<IcdfHybridNotification> Parser { get { return _parser; } }
  private static readonly pb::MessageParser<IcdfHybridNotification> _parser = new pb::MessageParser<IcdfHybridNotification>(() => new IcdfHybridNotification());

  public static pbr::MessageDescriptor Descriptor {
    // Picks this type by its position in the shared file descriptor, so the index must follow the
    // order of message types there.
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[9]; }
  }

  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public IcdfHybridNotification() {
  }

  /// <summary>
  /// Strings are immutable, so sharing them is enough, while the unknown field set goes through
  /// UnknownFieldSet.Clone rather than being shared.
  /// </summary>
  public IcdfHybridNotification(IcdfHybridNotification other) : this() {
    Title = other.Title;
    Text = other.Text;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  public IcdfHybridNotification Clone() {
    return new IcdfHybridNotification(this);
  }

  public const int TitleFieldNumber = 1;
  private string title_;
  public string Title {
    get { return title_; }
    set {
      title_ = value;
    }
  }
  /// <summary>
  /// Tag 10 is field 1 with wire type 2 (1 &lt;&lt; 3 | 2), the length-delimited form a wrapped
  /// string uses; a null Title is left out of the output.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_title_codec = pb::FieldCodec.ForClassWrapper<string>(10);

  public const int TextFieldNumber = 2;
  private string text_;
  public string Text {
    get { return text_; }
    set {
      text_ = value;
    }
  }
  /// <summary>
  /// Tag 18 is field 2 with wire type 2 (2 &lt;&lt; 3 | 2).
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_text_codec = pb::FieldCodec.ForClassWrapper<string>(18);

  public override bool Equals(object other) {
    return Equals(other as IcdfHybridNotification);
  }

  public bool Equals(IcdfHybridNotification other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Title != other.Title) return false;
    if (Text != other.Text) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  public override int GetHashCode() {
    int hash = 1;
    // Null fields are skipped, so an absent string adds nothing; the same fields feed Equals, so
    // equal messages get equal hashes.
    if (title_ != null) hash ^= Title.GetHashCode();
    if (text_ != null) hash ^= Text.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    if (title_ != null) {
      _single_title_codec.WriteTagAndValue(output, Title);
    }
    if (text_ != null) {
      _single_text_codec.WriteTagAndValue(output, Text);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  public int CalculateSize() {
    int size = 0;
    if (title_ != null) {
      size += _single_title_codec.CalculateSizeWithTag(Title);
    }
    if (text_ != null) {
      size += _single_text_codec.CalculateSizeWithTag(Text);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  public void MergeFrom(IcdfHybridNotification other) {
    if (other == null) {
      return;
    }
    if (other.title_ != null) {
      // An incoming value wins unless it is empty and this side already holds one: merging "" into
      // "Hi" keeps "Hi", while merging "" into null sets "".
      if (title_ == null || other.Title != "") {
        Title = other.Title;
      }
    }
    if (other.text_ != null) {
      if (text_ == null || other.Text != "") {
        Text = other.Text;
      }
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, which ends the loop; each known tag follows the
    // same empty-string rule as the message merge, so a later non-empty value overrides an earlier
    // one.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          string value = _single_title_codec.Read(input);
          if (title_ == null || value != "") {
            Title = value;
          }
          break;
        }
        case 18: {
          string value = _single_text_codec.Read(input);
          if (text_ == null || value != "") {
            Text = value;
          }
          break;
        }
      }
    }
  }

}

#endregion


#endregion Designer generated code
