/*
 * Holds a list of IcdfMessagingMessage entries and an optional IcdfPerson as a protobuf message,
 * with binary encoding, merging, equality and cloning. Parser builds an empty instance and
 * MergeFrom(CodedInputStream) fills it. WriteTo and CalculateSize cover the list, then Person,
 * then any unknown fields, in that order. Merging appends list entries and merges Person field by
 * field instead of replacing it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
/// <summary>
/// Represents an individual Notification
/// </summary>
public sealed class IcdfMessage : pb::IMessage<IcdfMessage> {
  private pb::UnknownFieldSet _unknownFields;

  public static pb::MessageParser<IcdfMessage> Parser { get { return _parser; } }
  private static readonly pb::MessageParser<IcdfMessage> _parser = new pb::MessageParser<IcdfMessage>(() => new IcdfMessage());

  public static pbr::MessageDescriptor Descriptor {
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[10]; }
  }

  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public IcdfMessage() {
  }

  /// <summary>
  /// The list and Person are cloned rather than shared, so edits to the copy do not reach the
  /// source; a null Person stays null.
  /// </summary>
  public IcdfMessage(IcdfMessage other) : this() {
    messagingMessage_ = other.messagingMessage_.Clone();
    Person = other.person_ != null ? other.Person.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  public IcdfMessage Clone() {
    return new IcdfMessage(this);
  }

  public const int MessagingMessageFieldNumber = 1;
  /// <summary>
  /// Tag 10 is field 1 with wire type 2; each list element is written and read as its own tagged,
  /// length-prefixed entry.
  /// </summary>
  private static readonly pb::FieldCodec<global::IcdfMessagingMessage> _repeated_messagingMessage_codec
      = pb::FieldCodec.ForMessage(10, global::IcdfMessagingMessage.Parser);
  /// <summary>
  /// Readonly and created with the instance, so it is never null; callers change its contents
  /// through MessagingMessage but cannot swap the list.
  /// </summary>
  private readonly pbc::RepeatedField<global::IcdfMessagingMessage> messagingMessage_ = new pbc::RepeatedField<global::IcdfMessagingMessage>();
  public pbc::RepeatedField<global::IcdfMessagingMessage> MessagingMessage {
    get { return messagingMessage_; }
  }

  public const int PersonFieldNumber = 2;
  private global::IcdfPerson person_;
  public global::IcdfPerson Person {
    get { return person_; }
    set {
      person_ = value;
    }
  }

  public override bool Equals(object other) {
    return Equals(other as IcdfMessage);
  }

  public bool Equals(IcdfMessage other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if(!messagingMessage_.Equals(other.messagingMessage_)) return false;
    if (!object.Equals(Person, other.Person)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  public override int GetHashCode() {
    int hash = 1;
    hash ^= messagingMessage_.GetHashCode();
    // An absent Person adds nothing, while the list always contributes, even when empty.
    if (person_ != null) hash ^= Person.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    messagingMessage_.WriteTo(output, _repeated_messagingMessage_codec);
    if (person_ != null) {
      // 18 is field 2 with wire type 2 (2 << 3 | 2); WriteMessage then writes the length and the
      // Person bytes.
      output.WriteRawTag(18);
      output.WriteMessage(Person);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  public int CalculateSize() {
    int size = 0;
    size += messagingMessage_.CalculateSize(_repeated_messagingMessage_codec);
    if (person_ != null) {
      // The 1 counts the single-byte tag 18 written in WriteTo, and ComputeMessageSize covers the
      // length prefix and the body, so the two methods must change together.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Person);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  public void MergeFrom(IcdfMessage other) {
    if (other == null) {
      return;
    }
    this.messagingMessage_.Add(other.messagingMessage_);
    if (other.person_ != null) {
      // A missing Person is created first so the incoming fields merge into it; an existing Person
      // keeps any fields the incoming one leaves unset.
      if (person_ == null) {
        Person = new global::IcdfPerson();
      }
      Person.MergeFrom(other.Person);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // Each occurrence of tag 10 appends one element, so the list builds up in input order.
          messagingMessage_.AddEntriesFrom(input, _repeated_messagingMessage_codec);
          break;
        }
        case 18: {
          // A second occurrence of tag 18 merges into the Person read earlier rather than
          // replacing it.
          if (person_ == null) {
            Person = new global::IcdfPerson();
          }
          input.ReadMessage(Person);
          break;
        }
      }
    }
  }

}

#endregion


#endregion Designer generated code
