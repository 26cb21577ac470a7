/*
 * Defines two protocol buffer message classes, ExpandedChild and HeaderView, that parse themselves
 * from a CodedInputStream, write themselves back, measure their encoded size, merge, clone and
 * compare. ExpandedChild holds a list of IcdfAction messages, a list of wrapped strings, a
 * NotificationStyle enum and four optional nested state messages, while HeaderView holds six
 * optional wrapper-typed values. In both, the static parser creates an empty instance and
 * MergeFrom(CodedInputStream) routes each tag to its field. WriteTo and CalculateSize walk the
 * fields in field-number order and must agree exactly. Tags the switch does not recognize are kept
 * in _unknownFields and written back out, so a round trip preserves them.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
/// <summary>
/// Holder for expanded layout with custom content
/// </summary>
public sealed class ExpandedChild : pb::IMessage<ExpandedChild>
{
  /// <summary>
  /// The parser builds each message by calling the parameterless constructor and then merging input
  /// into it, so every parse starts from empty lists, a Default style and null nested states.
  /// </summary>
  private static readonly pb::MessageParser<ExpandedChild> _parser = new pb::MessageParser<ExpandedChild>(() => new ExpandedChild());
  /// <summary>
  /// Stays null until an unrecognized tag is read or merged in; each method checks it for null
  /// first, so a message without unknown data adds nothing to size, hash or output.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<ExpandedChild> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 2 selects this message's descriptor by its position among the file descriptor's
    // message types; reflection and JSON formatting read the schema through it.
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[2]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ExpandedChild() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ExpandedChild(ExpandedChild other) : this() {
    // Cloning the lists gives the copy its own containers, so adding or removing entries on one
    // instance does not change the other.
    actions_ = other.actions_.Clone();
    replyContent_ = other.replyContent_.Clone();
    notificationStyle_ = other.notificationStyle_;
    // Each nested state is cloned only when present; a null source stays null, which keeps an
    // absent state distinct from a present but empty one.
    bigPictureStyleState_ = other.bigPictureStyleState_ != null ? other.bigPictureStyleState_.Clone() : null;
    bigTextStyleState_ = other.bigTextStyleState_ != null ? other.bigTextStyleState_.Clone() : null;
    inboxStyleState_ = other.inboxStyleState_ != null ? other.inboxStyleState_.Clone() : null;
    messagingStyleState_ = other.messagingStyleState_ != null ? other.messagingStyleState_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public ExpandedChild Clone() {
    return new ExpandedChild(this);
  }

  /// <summary>Field number for the "actions" field.</summary>
  public const int ActionsFieldNumber = 1;
  /// <summary>
  /// A protobuf tag is the field number shifted left three bits OR'd with the wire type, so field 1
  /// with wire type 2 (length-delimited) gives (1 &lt;&lt; 3) | 2 = 10.
  /// </summary>
  private static readonly pb::FieldCodec<global::IcdfAction> _repeated_actions_codec
      = pb::FieldCodec.ForMessage(10, global::IcdfAction.Parser);
  private readonly pbc::RepeatedField<global::IcdfAction> actions_ = new pbc::RepeatedField<global::IcdfAction>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<global::IcdfAction> Actions {
    get { return actions_; }
  }

  /// <summary>Field number for the "reply_content" field.</summary>
  public const int ReplyContentFieldNumber = 2;
  /// <summary>
  /// The class-wrapper codec writes each string as its own nested wrapper message under tag 18, (2
  /// &lt;&lt; 3) | 2, rather than as a bare string.
  /// </summary>
  private static readonly pb::FieldCodec<string> _repeated_replyContent_codec
      = pb::FieldCodec.ForClassWrapper<string>(18);
  private readonly pbc::RepeatedField<string> replyContent_ = new pbc::RepeatedField<string>();
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pbc::RepeatedField<string> ReplyContent {
    get { return replyContent_; }
  }

  /// <summary>Field number for the "notification_style" field.</summary>
  public const int NotificationStyleFieldNumber = 3;
  /// <summary>
  /// Default counts as unset: WriteTo, CalculateSize and GetHashCode skip it, and MergeFrom never
  /// copies it over an existing value.
  /// </summary>
  private global::NotificationStyle notificationStyle_ = global::NotificationStyle.Default;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::NotificationStyle NotificationStyle {
    get { return notificationStyle_; }
    set {
      notificationStyle_ = value;
    }
  }

  /// <summary>Field number for the "big_picture_style_state" field.</summary>
  public const int BigPictureStyleStateFieldNumber = 4;
  /// <summary>
  /// The four nested states are null when absent, and that null decides whether each one is
  /// written, sized, hashed or merged.
  /// </summary>
  private global::BigPictureStyleState bigPictureStyleState_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::BigPictureStyleState BigPictureStyleState {
    get { return bigPictureStyleState_; }
    set {
      bigPictureStyleState_ = value;
    }
  }

  /// <summary>Field number for the "big_text_style_state" field.</summary>
  public const int BigTextStyleStateFieldNumber = 5;
  private global::BigTextStyleState bigTextStyleState_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::BigTextStyleState BigTextStyleState {
    get { return bigTextStyleState_; }
    set {
      bigTextStyleState_ = value;
    }
  }

  /// <summary>Field number for the "inbox_style_state" field.</summary>
  public const int InboxStyleStateFieldNumber = 6;
  private global::InboxStyleState inboxStyleState_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::InboxStyleState InboxStyleState {
    get { return inboxStyleState_; }
    set {
      inboxStyleState_ = value;
    }
  }

  /// <summary>Field number for the "messaging_style_state" field.</summary>
  public const int MessagingStyleStateFieldNumber = 7;
  private global::MessagingStyleState messagingStyleState_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public global::MessagingStyleState MessagingStyleState {
    get { return messagingStyleState_; }
    set {
      messagingStyleState_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as ExpandedChild);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(ExpandedChild other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // RepeatedField equality compares elements in order, so the same actions in a different order
    // make the messages unequal.
    if(!actions_.Equals(other.actions_)) return false;
    if(!replyContent_.Equals(other.replyContent_)) return false;
    if (NotificationStyle != other.NotificationStyle) return false;
    // The static object.Equals handles nulls, so two messages both lacking a state compare equal,
    // while a null state and an empty one do not.
    if (!object.Equals(BigPictureStyleState, other.BigPictureStyleState)) return false;
    if (!object.Equals(BigTextStyleState, other.BigTextStyleState)) return false;
    if (!object.Equals(InboxStyleState, other.InboxStyleState)) return false;
    if (!object.Equals(MessagingStyleState, other.MessagingStyleState)) return false;
    // Preserved unknown data takes part in equality, so messages with identical known fields but
    // different unknown tags are unequal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Each set field's hash is XOR-ed into a seed of 1; a Default style and null states contribute
    // nothing.
    int hash = 1;
    hash ^= actions_.GetHashCode();
    hash ^= replyContent_.GetHashCode();
    if (NotificationStyle != global::NotificationStyle.Default) hash ^= NotificationStyle.GetHashCode();
    if (bigPictureStyleState_ != null) hash ^= BigPictureStyleState.GetHashCode();
    if (bigTextStyleState_ != null) hash ^= BigTextStyleState.GetHashCode();
    if (inboxStyleState_ != null) hash ^= InboxStyleState.GetHashCode();
    if (messagingStyleState_ != null) hash ^= MessagingStyleState.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // Fields go out in field-number order; empty lists write nothing, so a fresh message with no
    // unknown data encodes to zero bytes.
    actions_.WriteTo(output, _repeated_actions_codec);
    replyContent_.WriteTo(output, _repeated_replyContent_codec);
    if (NotificationStyle != global::NotificationStyle.Default) {
      // Tag 24 is field 3 with wire type 0, (3 << 3) | 0, and the enum's integer value follows as
      // a varint.
      output.WriteRawTag(24);
      output.WriteEnum((int) NotificationStyle);
    }
    if (bigPictureStyleState_ != null) {
      // Tags 34, 42, 50 and 58 are fields 4 to 7 with wire type 2, for example (4 << 3) | 2 = 34;
      // WriteMessage puts the length prefix before the nested bytes.
      output.WriteRawTag(34);
      output.WriteMessage(BigPictureStyleState);
    }
    if (bigTextStyleState_ != null) {
      output.WriteRawTag(42);
      output.WriteMessage(BigTextStyleState);
    }
    if (inboxStyleState_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(InboxStyleState);
    }
    if (messagingStyleState_ != null) {
      output.WriteRawTag(58);
      output.WriteMessage(MessagingStyleState);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Must mirror WriteTo field by field, because an enclosing message's length prefix is taken
    // from this size and any mismatch corrupts the surrounding output.
    int size = 0;
    size += actions_.CalculateSize(_repeated_actions_codec);
    size += replyContent_.CalculateSize(_repeated_replyContent_codec);
    if (NotificationStyle != global::NotificationStyle.Default) {
      // The added 1 is the tag, which fits in one varint byte because every tag here is below 128.
      size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) NotificationStyle);
    }
    if (bigPictureStyleState_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(BigPictureStyleState);
    }
    if (bigTextStyleState_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(BigTextStyleState);
    }
    if (inboxStyleState_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(InboxStyleState);
    }
    if (messagingStyleState_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(MessagingStyleState);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(ExpandedChild other) {
    if (other == null) {
      return;
    }
    // Lists are appended, not replaced: merging a message with two actions into one with three
    // leaves five.
    actions_.Add(other.actions_);
    replyContent_.Add(other.replyContent_);
    // A Default style in other counts as unset and leaves the current style in place, so merging
    // cannot reset the style to Default.
    if (other.NotificationStyle != global::NotificationStyle.Default) {
      NotificationStyle = other.NotificationStyle;
    }
    if (other.bigPictureStyleState_ != null) {
      // A missing target state is first created empty and then merged into, so fields already set
      // in an existing state survive unless other sets them.
      if (bigPictureStyleState_ == null) {
        BigPictureStyleState = new global::BigPictureStyleState();
      }
      BigPictureStyleState.MergeFrom(other.BigPictureStyleState);
    }
    if (other.bigTextStyleState_ != null) {
      if (bigTextStyleState_ == null) {
        BigTextStyleState = new global::BigTextStyleState();
      }
      BigTextStyleState.MergeFrom(other.BigTextStyleState);
    }
    if (other.inboxStyleState_ != null) {
      if (inboxStyleState_ == null) {
        InboxStyleState = new global::InboxStyleState();
      }
      InboxStyleState.MergeFrom(other.InboxStyleState);
    }
    if (other.messagingStyleState_ != null) {
      if (messagingStyleState_ == null) {
        MessagingStyleState = new global::MessagingStyleState();
      }
      MessagingStyleState.MergeFrom(other.MessagingStyleState);
    }
    // Unknown fields from both messages are combined rather than one replacing the other.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop; each case must consume exactly
    // its field's bytes so the next read lands on a tag.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Unrecognized tags, including a known field number with an unexpected wire type, are
          // stored rather than rejected and are written back by WriteTo.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // AddEntriesFrom appends, so a field 1 that appears several times in the stream
          // accumulates all its entries.
          actions_.AddEntriesFrom(input, _repeated_actions_codec);
          break;
        }
        case 18: {
          replyContent_.AddEntriesFrom(input, _repeated_replyContent_codec);
          break;
        }
        case 24: {
          // The integer is cast without checking, so a number the enum does not name is kept as
          // that raw number.
          notificationStyle_ = (global::NotificationStyle) input.ReadEnum();
          break;
        }
        case 34: {
          // A repeated occurrence of a nested field merges into the existing instance instead of
          // replacing it, matching MergeFrom(ExpandedChild).
          if (bigPictureStyleState_ == null) {
            BigPictureStyleState = new global::BigPictureStyleState();
          }
          input.ReadMessage(BigPictureStyleState);
          break;
        }
        case 42: {
          if (bigTextStyleState_ == null) {
            BigTextStyleState = new global::BigTextStyleState();
          }
          input.ReadMessage(BigTextStyleState);
          break;
        }
        case 50: {
          if (inboxStyleState_ == null) {
            InboxStyleState = new global::InboxStyleState();
          }
          input.ReadMessage(InboxStyleState);
          break;
        }
        case 58: {
          if (messagingStyleState_ == null) {
            MessagingStyleState = new global::MessagingStyleState();
          }
          input.ReadMessage(MessagingStyleState);
          break;
        }
      }
    }
  }
}

/// <summary>
/// Holder for headerview layout for custom expanded views
/// </summary>
public sealed class HeaderView : pb::IMessage<HeaderView>
{
  /// <summary>
  /// Works like ExpandedChild's parser: an empty instance is created and filled by MergeFrom.
  /// </summary>
  private static readonly pb::MessageParser<HeaderView> _parser = new pb::MessageParser<HeaderView>(() => new HeaderView());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<HeaderView> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 3 selects the entry after ExpandedChild's in the file descriptor's message list.
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[3]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HeaderView() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HeaderView(HeaderView other) : this() {
    // Strings and ByteString are immutable, so copying references is enough, and the nullable
    // values copy by value with null still meaning absent.
    Label = other.Label;
    ShowWhen = other.ShowWhen;
    When = other.When;
    SmallIcon = other.SmallIcon;
    HeaderTextSecondary = other.HeaderTextSecondary;
    HeaderText = other.HeaderText;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public HeaderView Clone() {
    return new HeaderView(this);
  }

  /// <summary>Field number for the "label" field.</summary>
  public const int LabelFieldNumber = 1;
  /// <summary>
  /// Every field here uses a wrapper codec, so null means absent and a set value, even "" or false,
  /// is a present field; Label travels under tag 10, (1 &lt;&lt; 3) | 2.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_label_codec = pb::FieldCodec.ForClassWrapper<string>(10);
  private string label_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Label {
    get { return label_; }
    set {
      label_ = value;
    }
  }

  /// <summary>Field number for the "show_when" field.</summary>
  public const int ShowWhenFieldNumber = 2;
  /// <summary>
  /// The bool travels in a nested wrapper under tag 18, so it is length-delimited rather than a
  /// bare varint.
  /// </summary>
  private static readonly pb::FieldCodec<bool?> _single_showWhen_codec = pb::FieldCodec.ForStructWrapper<bool>(18);
  private bool? showWhen_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool? ShowWhen {
    get { return showWhen_; }
    set {
      showWhen_ = value;
    }
  }

  /// <summary>Field number for the "when" field.</summary>
  public const int WhenFieldNumber = 3;
  /// <summary>
  /// When is also wrapped, under tag 26, (3 &lt;&lt; 3) | 2, even though it holds an integer.
  /// </summary>
  private static readonly pb::FieldCodec<long?> _single_when_codec = pb::FieldCodec.ForStructWrapper<long>(26);
  private long? when_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public long? When {
    get { return when_; }
    set {
      when_ = value;
    }
  }

  /// <summary>Field number for the "small_icon" field.</summary>
  public const int SmallIconFieldNumber = 4;
  /// <summary>
  /// SmallIcon carries raw bytes inside a wrapper under tag 34.
  /// </summary>
  private static readonly pb::FieldCodec<pb::ByteString> _single_smallIcon_codec = pb::FieldCodec.ForClassWrapper<pb::ByteString>(34);
  private pb::ByteString smallIcon_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public pb::ByteString SmallIcon {
    get { return smallIcon_; }
    set {
      smallIcon_ = value;
    }
  }

  /// <summary>Field number for the "header_text_secondary" field.</summary>
  public const int HeaderTextSecondaryFieldNumber = 5;
  private static readonly pb::FieldCodec<string> _single_headerTextSecondary_codec = pb::FieldCodec.ForClassWrapper<string>(42);
  private string headerTextSecondary_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string HeaderTextSecondary {
    get { return headerTextSecondary_; }
    set {
      headerTextSecondary_ = value;
    }
  }

  /// <summary>Field number for the "header_text" field.</summary>
  public const int HeaderTextFieldNumber = 6;
  private static readonly pb::FieldCodec<string> _single_headerText_codec = pb::FieldCodec.ForClassWrapper<string>(50);
  private string headerText_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string HeaderText {
    get { return headerText_; }
    set {
      headerText_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    return Equals(other as HeaderView);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(HeaderView other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    // Strings compare by value and nullable values match only when both are null or both hold the
    // same value, so an absent field differs from a set default.
    if (Label != other.Label) return false;
    if (ShowWhen != other.ShowWhen) return false;
    if (When != other.When) return false;
    if (SmallIcon != other.SmallIcon) return false;
    if (HeaderTextSecondary != other.HeaderTextSecondary) return false;
    if (HeaderText != other.HeaderText) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    int hash = 1;
    // Only non-null fields enter the hash, so a HeaderView with nothing set and no unknown data
    // hashes to 1.
    if (label_ != null) hash ^= Label.GetHashCode();
    if (showWhen_ != null) hash ^= ShowWhen.GetHashCode();
    if (when_ != null) hash ^= When.GetHashCode();
    if (smallIcon_ != null) hash ^= SmallIcon.GetHashCode();
    if (headerTextSecondary_ != null) hash ^= HeaderTextSecondary.GetHashCode();
    if (headerText_ != null) hash ^= HeaderText.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void WriteTo(pb::CodedOutputStream output) {
    // WriteTagAndValue writes tag, length and wrapped value; a null field writes nothing, while a
    // set default such as "" still writes its tag so a reader sees it as present.
    if (label_ != null) {
      _single_label_codec.WriteTagAndValue(output, Label);
    }
    if (showWhen_ != null) {
      _single_showWhen_codec.WriteTagAndValue(output, ShowWhen);
    }
    if (when_ != null) {
      _single_when_codec.WriteTagAndValue(output, When);
    }
    if (smallIcon_ != null) {
      _single_smallIcon_codec.WriteTagAndValue(output, SmallIcon);
    }
    if (headerTextSecondary_ != null) {
      _single_headerTextSecondary_codec.WriteTagAndValue(output, HeaderTextSecondary);
    }
    if (headerText_ != null) {
      _single_headerText_codec.WriteTagAndValue(output, HeaderText);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Each size includes the tag and wrapper bytes and uses the same null checks as WriteTo.
    int size = 0;
    if (label_ != null) {
      size += _single_label_codec.CalculateSizeWithTag(Label);
    }
    if (showWhen_ != null) {
      size += _single_showWhen_codec.CalculateSizeWithTag(ShowWhen);
    }
    if (when_ != null) {
      size += _single_when_codec.CalculateSizeWithTag(When);
    }
    if (smallIcon_ != null) {
      size += _single_smallIcon_codec.CalculateSizeWithTag(SmallIcon);
    }
    if (headerTextSecondary_ != null) {
      size += _single_headerTextSecondary_codec.CalculateSizeWithTag(HeaderTextSecondary);
    }
    if (headerText_ != null) {
      size += _single_headerText_codec.CalculateSizeWithTag(HeaderText);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(HeaderView other) {
    if (other == null) {
      return;
    }
    if (other.label_ != null) {
      // A set field in other overwrites only when this one is unset or other's value is not the
      // default: with Label "a" here and "" in other, "a" stays; with Label null here, "" is
      // copied in.
      if (label_ == null || other.Label != "") {
        Label = other.Label;
      }
    }
    if (other.showWhen_ != null) {
      // false plays the role "" plays for strings, so merging a false ShowWhen cannot turn an
      // existing true off.
      if (showWhen_ == null || other.ShowWhen != false) {
        ShowWhen = other.ShowWhen;
      }
    }
    if (other.when_ != null) {
      // A zero When in other leaves an existing value alone, so merging 0 into 42 keeps 42, while
      // merging 0 into an unset When sets it to 0.
      if (when_ == null || other.When != 0L) {
        When = other.When;
      }
    }
    if (other.smallIcon_ != null) {
      // An empty ByteString only fills an unset icon and never replaces existing bytes.
      if (smallIcon_ == null || other.SmallIcon != pb::ByteString.Empty) {
        SmallIcon = other.SmallIcon;
      }
    }
    if (other.headerTextSecondary_ != null) {
      // Same rule as Label: an empty secondary text only fills an unset field.
      if (headerTextSecondary_ == null || other.HeaderTextSecondary != "") {
        HeaderTextSecondary = other.HeaderTextSecondary;
      }
    }
    if (other.headerText_ != null) {
      // Same rule again for HeaderText.
      if (headerText_ == null || other.HeaderText != "") {
        HeaderText = other.HeaderText;
      }
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // Reading stops when ReadTag returns 0 at the end of input.
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          string value = _single_label_codec.Read(input);
          // Parsing applies the same rule as MergeFrom(HeaderView), so a later occurrence of field
          // 1 holding "" does not clear an earlier non-empty label.
          if (label_ == null || value != "") {
            Label = value;
          }
          break;
        }
        case 18: {
          bool? value = _single_showWhen_codec.Read(input);
          // A later false does not overwrite an earlier true read from the same stream.
          if (showWhen_ == null || value != false) {
            ShowWhen = value;
          }
          break;
        }
        case 26: {
          long? value = _single_when_codec.Read(input);
          // A later zero keeps an earlier non-zero When; a zero on an unset field still marks it
          // present.
          if (when_ == null || value != 0L) {
            When = value;
          }
          break;
        }
        case 34: {
          pb::ByteString value = _single_smallIcon_codec.Read(input);
          // Empty bytes only set an icon that has not yet been read.
          if (smallIcon_ == null || value != pb::ByteString.Empty) {
            SmallIcon = value;
          }
          break;
        }
        case 42: {
          string value = _single_headerTextSecondary_codec.Read(input);
          // A later empty string keeps any earlier non-empty secondary text.
          if (headerTextSecondary_ == null || value != "") {
            HeaderTextSecondary = value;
          }
          break;
        }
        case 50: {
          string value = _single_headerText_codec.Read(input);
          // A later empty string keeps any earlier non-empty header text.
          if (headerText_ == null || value != "") {
            HeaderText = value;
          }
          break;
        }
      }
    }
  }
}

#endregion

#endregion Designer generated code
