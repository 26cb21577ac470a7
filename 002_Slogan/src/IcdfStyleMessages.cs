/*
 * Two protobuf message types hold notification style state. InboxStyleState carries an optional
 * expanded title, a summary text and a list of lines. MessagingStyleState carries an optional
 * conversation title, two lists of IcdfMessage and an optional IcdfPerson. Each type is parsed by
 * creating an empty instance through Parser and filling it with MergeFrom(CodedInputStream), and
 * written by WriteTo, with CalculateSize counting the same fields in the same order. Optional
 * strings are wrapper fields, where null means absent. Merging appends lists, merges nested
 * messages in place, and replaces a string unless the incoming one is empty and a value is already
 * held.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
/// <summary>
/// Represents android.app.Notification.InboxStyle
/// </summary>
public sealed class InboxStyleState : pb::IMessage<InboxStyleState> {
  private pb::UnknownFieldSet _unknownFields;

  public static pb::MessageParser<InboxStyleState> Parser { get { return _parser; } }
  private static readonly pb::MessageParser<InboxStyleState> _parser = new pb::MessageParser<InboxStyleState>(() => new InboxStyleState());

  public static pbr::MessageDescriptor Descriptor {
    // Position 7 among the shared file descriptor's message types; reordering the types there
    // would point this at another message.
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[7]; }
  }

  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public InboxStyleState() {
  }

  /// <summary>
  /// Strings are shared because they are immutable, while the line list is cloned so appending to
  /// the copy leaves the source's list unchanged.
  /// </summary>
  public InboxStyleState(InboxStyleState other) : this() {
    ExpandedTitle = other.ExpandedTitle;
    ExpandedSummaryText = other.ExpandedSummaryText;
    inboxLines_ = other.inboxLines_.Clone();
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  public InboxStyleState Clone() {
    return new InboxStyleState(this);
  }

  public const int ExpandedTitleFieldNumber = 1;
  private string expandedTitle_;
  public string ExpandedTitle {
    get { return expandedTitle_; }
    set {
      expandedTitle_ = value;
    }
  }
  /// <summary>
  /// Tag 10 is field 1 with wire type 2; a null ExpandedTitle is left out of the output entirely,
  /// while an empty one is still written.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_expandedTitle_codec = pb::FieldCodec.ForClassWrapper<string>(10);

  public const int ExpandedSummaryTextFieldNumber = 2;
  private string expandedSummaryText_;
  public string ExpandedSummaryText {
    get { return expandedSummaryText_; }
    set {
      expandedSummaryText_ = value;
    }
  }
  private static readonly pb::FieldCodec<string> _single_expandedSummaryText_codec = pb::FieldCodec.ForClassWrapper<string>(18);

  public const int InboxLinesFieldNumber = 3;
  /// <summary>
  /// Each line is written as its own tagged entry with tag 26, which is field 3 with wire type 2 (3
  /// &lt;&lt; 3 | 2).
  /// </summary>
  private static readonly pb::FieldCodec<string> _repeated_inboxLines_codec
      = pb::FieldCodec.ForClassWrapper<string>(26);
  /// <summary>
  /// Readonly and created with the instance, so InboxLines is never null; callers edit its
  /// contents, and MergeFrom appends to it.
  /// </summary>
  private readonly pbc::RepeatedField<string> inboxLines_ = new pbc::RepeatedField<string>();
  public pbc::RepeatedField<string> InboxLines {
    get { return inboxLines_; }
  }

  public override bool Equals(object other) {
    return Equals(other as InboxStyleState);
  }

  public bool Equals(InboxStyleState other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // String != compares contents ordinally and treats null as equal only to null, so a missing
    // title and an empty one are unequal.
    if (ExpandedTitle != other.ExpandedTitle) return false;
    if (ExpandedSummaryText != other.ExpandedSummaryText) return false;
    if(!inboxLines_.Equals(other.inboxLines_)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  public override int GetHashCode() {
    int hash = 1;
    if (expandedTitle_ != null) hash ^= ExpandedTitle.GetHashCode();
    if (expandedSummaryText_ != null) hash ^= ExpandedSummaryText.GetHashCode();
    // The list hash is XORed in even when the list is empty, matching Equals, which compares the
    // lists element by element.
    hash ^= inboxLines_.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  public void WriteTo(pb::CodedOutputStream output) {
    if (expandedTitle_ != null) {
      _single_expandedTitle_codec.WriteTagAndValue(output, ExpandedTitle);
    }
    if (expandedSummaryText_ != null) {
      _single_expandedSummaryText_codec.WriteTagAndValue(output, ExpandedSummaryText);
    }
    inboxLines_.WriteTo(output, _repeated_inboxLines_codec);
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  public int CalculateSize() {
    int size = 0;
    if (expandedTitle_ != null) {
      size += _single_expandedTitle_codec.CalculateSizeWithTag(ExpandedTitle);
    }
    if (expandedSummaryText_ != null) {
      size += _single_expandedSummaryText_codec.CalculateSizeWithTag(ExpandedSummaryText);
    }
    size += inboxLines_.CalculateSize(_repeated_inboxLines_codec);
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  public void MergeFrom(InboxStyleState other) {
    if (other == null) {
      return;
    }
    if (other.expandedTitle_ != null) {
      // For example, a current title of "Inbox" with an incoming "" keeps "Inbox"; a null title
      // with an incoming "" becomes ""; an incoming "New" always replaces.
      if (expandedTitle_ == null || other.ExpandedTitle != "") {
        ExpandedTitle = other.ExpandedTitle;
      }
    }
    if (other.expandedSummaryText_ != null) {
      if (expandedSummaryText_ == null || other.ExpandedSummaryText != "") {
        ExpandedSummaryText = other.ExpandedSummaryText;
      }
    }
    // Lines are appended, not replaced: merging ["b"] into ["a"] gives ["a", "b"].
    this.inboxLines_.Add(other.inboxLines_);
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // A tag of 0 from ReadTag means the end of the input; unrecognised tags go to _unknownFields
    // so WriteTo can emit them after the known fields.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          string value = _single_expandedTitle_codec.Read(input);
          if (expandedTitle_ == null || value != "") {
            ExpandedTitle = value;
          }
          break;
        }
        case 18: {
          string value = _single_expandedSummaryText_codec.Read(input);
          if (expandedSummaryText_ == null || value != "") {
            ExpandedSummaryText = value;
          }
          break;
        }
        case 26: {
          // Each tag 26 adds one line, in the order the tags appear.
          inboxLines_.AddEntriesFrom(input, _repeated_inboxLines_codec);
          break;
        }
      }
    }
  }

}

/// <summary>
/// Represents android.app.Notification.MessagingStyle
/// </summary>
public sealed class MessagingStyleState : pb::IMessage<MessagingStyleState> {
  private pb::UnknownFieldSet _unknownFields;

  public static pb::MessageParser<MessagingStyleState> Parser { get { return _parser; } }
  private static readonly pb::MessageParser<MessagingStyleState> _parser = new pb::MessageParser<MessagingStyleState>(() => new MessagingStyleState());

  public static pbr::MessageDescriptor Descriptor {
    // Position 8 among the shared descriptor's message types; it must stay in step with that
    // order.
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[8]; }
  }

  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public MessagingStyleState() {
  }

  /// <summary>
  /// Both message lists and Person are cloned, so the copy can change without touching the source;
  /// a null Person stays null.
  /// </summary>
  public MessagingStyleState(MessagingStyleState other) : this() {
    ConversationTitle = other.ConversationTitle;
    messages_ = other.messages_.Clone();
    historicMessages_ = other.historicMessages_.Clone();
    Person = other.person_ != null ? other.Person.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  public MessagingStyleState Clone() {
    return new MessagingStyleState(this);
  }

  public const int ConversationTitleFieldNumber = 1;
  private string conversationTitle_;
  public string ConversationTitle {
    get { return conversationTitle_; }
    set {
      conversationTitle_ = value;
    }
  }
  /// <summary>
  /// Tag 10 is field 1 with wire type 2; a null ConversationTitle is never written.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_conversationTitle_codec = pb::FieldCodec.ForClassWrapper<string>(10);

  public const int MessagesFieldNumber = 2;
  /// <summary>
  /// Tag 18 is field 2 (2 &lt;&lt; 3 | 2); each IcdfMessage is a separate length-prefixed entry,
  /// parsed with IcdfMessage.Parser.
  /// </summary>
  private static readonly pb::FieldCodec<global::IcdfMessage> _repeated_messages_codec
      = pb::FieldCodec.ForMessage(18, global::IcdfMessage.Parser);
  private readonly pbc::RepeatedField<global::IcdfMessage> messages_ = new pbc::RepeatedField<global::IcdfMessage>();
  public pbc::RepeatedField<global::IcdfMessage> Messages {
    get { return messages_; }
  }

  public const int HistoricMessagesFieldNumber = 3;
  /// <summary>
  /// Tag 26 is field 3 (3 &lt;&lt; 3 | 2). It is encoded like Messages but kept as a separate list,
  /// so entries under one tag never land in the other.
  /// </summary>
  private static readonly pb::FieldCodec<global::IcdfMessage> _repeated_historicMessages_codec
      = pb::FieldCodec.ForMessage(26, global::IcdfMessage.Parser);
  private readonly pbc::RepeatedField<global::IcdfMessage> historicMessages_ = new pbc::RepeatedField<global::IcdfMessage>();
  public pbc::RepeatedField<global::IcdfMessage> HistoricMessages {
    get { return historicMessages_; }
  }

  public const int PersonFieldNumber = 4;
  /// <summary>
  /// Null means no Person; WriteTo, CalculateSize and GetHashCode skip it in that case.
  /// </summary>
  private global::IcdfPerson person_;
  public global::IcdfPerson Person {
    get { return person_; }
    set {
      person_ = value;
    }
  }

  public override bool Equals(object other) {
    return Equals(other as MessagingStyleState);
  }

  public bool Equals(MessagingStyleState other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (ConversationTitle != other.ConversationTitle) return false;
    // Lists compare element by element in order, with each element checked through IcdfMessage
    // equality.
    if(!messages_.Equals(other.messages_)) return false;
    if(!historicMessages_.Equals(other.historicMessages_)) return false;
    if (!object.Equals(Person, other.Person)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  public override int GetHashCode() {
    int hash = 1;
    if (conversationTitle_ != null) hash ^= ConversationTitle.GetHashCode();
    hash ^= messages_.GetHashCode();
    hash ^= historicMessages_.GetHashCode();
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
    if (conversationTitle_ != null) {
      _single_conversationTitle_codec.WriteTagAndValue(output, ConversationTitle);
    }
    messages_.WriteTo(output, _repeated_messages_codec);
    historicMessages_.WriteTo(output, _repeated_historicMessages_codec);
    if (person_ != null) {
      // 34 is field 4 with wire type 2 (4 << 3 | 2), which still fits in one byte, so
      // CalculateSize adds 1 for it.
      output.WriteRawTag(34);
      output.WriteMessage(Person);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  public int CalculateSize() {
    int size = 0;
    if (conversationTitle_ != null) {
      size += _single_conversationTitle_codec.CalculateSizeWithTag(ConversationTitle);
    }
    size += messages_.CalculateSize(_repeated_messages_codec);
    size += historicMessages_.CalculateSize(_repeated_historicMessages_codec);
    if (person_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Person);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  public void MergeFrom(MessagingStyleState other) {
    if (other == null) {
      return;
    }
    if (other.conversationTitle_ != null) {
      if (conversationTitle_ == null || other.ConversationTitle != "") {
        ConversationTitle = other.ConversationTitle;
      }
    }
    // Both lists append the incoming entries after the existing ones, keeping their order.
    this.messages_.Add(other.messages_);
    this.historicMessages_.Add(other.historicMessages_);
    if (other.person_ != null) {
      // Person is merged field by field into the existing one, or into a fresh one if absent, so
      // values the incoming Person leaves unset survive.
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
          string value = _single_conversationTitle_codec.Read(input);
          // The same rule as the message merge applies: an empty incoming title only fills a null
          // and never overwrites a value.
          if (conversationTitle_ == null || value != "") {
            ConversationTitle = value;
          }
          break;
        }
        case 18: {
          messages_.AddEntriesFrom(input, _repeated_messages_codec);
          break;
        }
        case 26: {
          historicMessages_.AddEntriesFrom(input, _repeated_historicMessages_codec);
          break;
        }
        case 34: {
          // A repeated tag 34 merges into the Person already read, so later occurrences add to it
          // instead of replacing it.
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
