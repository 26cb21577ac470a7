/*
 * Defines three message types that read and write the protobuf wire format: a group record with a
 * name, two flags and a nested IcdfHybridNotification, and two style records holding strings and
 * byte payloads. Every field is kept as a nullable value sent through a wrapper codec, so an unset
 * field (null) stays distinct from one set to "", false or empty bytes. Only non-null fields are
 * sized or written. Parsing through the static Parser starts from a fresh empty instance and fills
 * it with MergeFrom(CodedInputStream). CalculateSize and WriteTo walk the same fields in
 * field-number order, and tags the type does not know are kept in _unknownFields and written back
 * after the known fields.
 */
using System;
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;

// In the global namespace, with the rest of the notification schema: IcdfNotification and
// notification_manager.cs name these three as global::GroupState, ... .
  #region Messages
  public sealed class GroupState : pb::IMessage<GroupState> {
    /// <summary>
    /// Stays null until a tag this type does not recognise is read. From then on it holds those raw
    /// fields, so a parse-then-write round trip keeps them.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    #region Fields
    /// <summary>Field number for the "group_name" field.</summary>
    public const int GroupNameFieldNumber = 1;
    /// <summary>
    /// Null means the field was absent. The wrapper encoding used for this field lets an explicit
    /// "" be sent and kept apart from absence.
    /// </summary>
    private string groupName_;

    /// <summary>Field number for the "group_summary" field.</summary>
    public const int GroupSummaryFieldNumber = 2;
    /// <summary>
    /// Kept as bool? rather than bool so that a field explicitly set to false survives a round trip
    /// as false instead of reading back as unset.
    /// </summary>
    private bool? groupSummary_;

    /// <summary>Field number for the "children_in_group" field.</summary>
    public const int ChildrenInGroupFieldNumber = 3;
    private bool? childrenInGroup_;

    /// <summary>Field number for the "group_line" field.</summary>
    public const int GroupLineFieldNumber = 4;
    private IcdfHybridNotification groupLine_;
    #endregion

    #region Properties
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<GroupState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks this type up by its position, 4, among the message types of
      // IcdfNotificationManagerReflection's file descriptor. The other two types use positions 5
      // and 6.
      get { return IcdfNotificationManagerReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    #endregion

    #region Constructors
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GroupState() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GroupState(GroupState other) : this() {
      GroupName = other.GroupName;
      GroupSummary = other.GroupSummary;
      ChildrenInGroup = other.ChildrenInGroup;
      // Deep-copies the nested message, so edits to the clone's GroupLine do not reach the
      // original. Strings and bool? values need no copy because they are immutable or plain
      // values.
      groupLine_ = other.groupLine_ != null ? other.groupLine_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public GroupState Clone() {
      return new GroupState(this);
    }
    #endregion

    #region Properties
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string GroupName {
      get { return groupName_; }
      set {
        groupName_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? GroupSummary {
      get { return groupSummary_; }
      set {
        groupSummary_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? ChildrenInGroup {
      get { return childrenInGroup_; }
      set {
        childrenInGroup_ = value;
      }
    }

    /// <summary>
    /// Auxiliary notification that provides a 1 liner title
    /// when notification is a group summary.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IcdfHybridNotification GroupLine {
      get { return groupLine_; }
      set {
        groupLine_ = value;
      }
    }
    #endregion

    #region Methods
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The `as` cast yields null for any other type, and the typed overload returns false for
      // null.
      return Equals(other as GroupState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(GroupState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lifted comparisons on bool? treat null and false as different, so an unset flag never
      // equals one set to false.
      if (GroupName != other.GroupName) return false;
      if (GroupSummary != other.GroupSummary) return false;
      if (ChildrenInGroup != other.ChildrenInGroup) return false;
      // object.Equals copes with either side being null, then uses IcdfHybridNotification's own
      // value equality.
      if (!object.Equals(GroupLine, other.GroupLine)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // XORs each set field's hash into a seed of 1. Unset fields add nothing, so instances that
      // are equal under Equals also hash alike.
      int hash = 1;
      if (groupName_ != null) hash ^= GroupName.GetHashCode();
      if (groupSummary_ != null) hash ^= GroupSummary.GetHashCode();
      if (childrenInGroup_ != null) hash ^= ChildrenInGroup.GetHashCode();
      if (groupLine_ != null) hash ^= GroupLine.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text for logging and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (groupName_ != null) {
        // Tag 10 is field 1 with the length-delimited wire type (1 << 3 | 2). The codec wraps the
        // string in a nested message, so even "" is written when the field is set.
        _single_groupName_codec.WriteTagAndValue(output, GroupName);
      }
      if (groupSummary_ != null) {
        _single_groupSummary_codec.WriteTagAndValue(output, GroupSummary);
      }
      if (childrenInGroup_ != null) {
        _single_childrenInGroup_codec.WriteTagAndValue(output, ChildrenInGroup);
      }
      if (groupLine_ != null) {
        // 34 is field 4, length-delimited (4 << 3 | 2). WriteMessage then writes the nested
        // message's length followed by its bytes.
        output.WriteRawTag(34);
        output.WriteMessage(GroupLine);
      }
      if (_unknownFields != null) {
        // Unknown fields go after all known ones, preserving them through a round trip.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (groupName_ != null) {
        size += _single_groupName_codec.CalculateSizeWithTag(GroupName);
      }
      if (groupSummary_ != null) {
        size += _single_groupSummary_codec.CalculateSizeWithTag(GroupSummary);
      }
      if (childrenInGroup_ != null) {
        size += _single_childrenInGroup_codec.CalculateSizeWithTag(ChildrenInGroup);
      }
      if (groupLine_ != null) {
        // The leading 1 is the single byte of tag 34. ComputeMessageSize adds the length prefix
        // and the nested body, matching what WriteTo emits.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupLine);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(GroupState other) {
      if (other == null) {
        return;
      }
      if (other.groupName_ != null) {
        // Overwrites only when this side is unset or the incoming value is non-empty. For example,
        // merging "" onto "A" keeps "A", while merging "" onto null stores "".
        if (groupName_ == null || other.GroupName != "") {
          GroupName = other.GroupName;
        }
      }
      if (other.groupSummary_ != null) {
        // Same rule for flags: merging false onto true keeps true, but merging false onto null
        // stores false.
        if (groupSummary_ == null || other.GroupSummary != false) {
          GroupSummary = other.GroupSummary;
        }
      }
      if (other.childrenInGroup_ != null) {
        if (childrenInGroup_ == null || other.ChildrenInGroup != false) {
          ChildrenInGroup = other.ChildrenInGroup;
        }
      }
      // Merges the nested message field by field instead of replacing it, first creating an empty
      // one when this side has none.
      if (other.groupLine_ != null) {
        if (groupLine_ == null) {
          GroupLine = new IcdfHybridNotification();
        }
        GroupLine.MergeFrom(other.GroupLine);
      }
      // UnknownFieldSet.MergeFrom returns the combined set, so the result must be assigned back;
      // either side may be null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. Each case consumes exactly one
      // field's bytes before the next tag is read.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Stores any unrecognised tag instead of rejecting it. This includes a known field
            // number arriving with a different wire type, since that produces a different tag
            // value.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            string value = _single_groupName_codec.Read(input);
            // Follows the same keep-non-default rule as MergeFrom(GroupState), so a later empty
            // value for a field that was already read does not clear it.
            if (groupName_ == null || value != "") {
              GroupName = value;
            }
            break;
          }
          case 18: {
            bool? value = _single_groupSummary_codec.Read(input);
            // If tag 18 appears twice, carrying true then false, the flag ends as true, because
            // false only lands on an unset field.
            if (groupSummary_ == null || value != false) {
              GroupSummary = value;
            }
            break;
          }
          case 26: {
            bool? value = _single_childrenInGroup_codec.Read(input);
            if (childrenInGroup_ == null || value != false) {
              ChildrenInGroup = value;
            }
            break;
          }
          case 34: {
            // Repeated occurrences of tag 34 are merged into the same nested instance, so fields
            // from each occurrence accumulate.
            if (groupLine_ == null) {
              GroupLine = new IcdfHybridNotification();
            }
            input.ReadMessage(GroupLine);
            break;
          }
        }
      }
    }

    #endregion
    /// <summary>
    /// A single shared parser whose factory supplies a fresh empty GroupState for each parse.
    /// </summary>
    private static readonly pb::MessageParser<GroupState> _parser = new pb::MessageParser<GroupState>(() => new GroupState());
    private static readonly pb::FieldCodec<string> _single_groupName_codec = pb::FieldCodec.ForClassWrapper<string>(10);
    /// <summary>
    /// ForStructWrapper&lt;bool&gt; encodes the bool? as a nested wrapper message under tag 18
    /// (field 2). This lets an explicit false be present on the wire.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_groupSummary_codec = pb::FieldCodec.ForStructWrapper<bool>(18);
    private static readonly pb::FieldCodec<bool?> _single_childrenInGroup_codec = pb::FieldCodec.ForStructWrapper<bool>(26);
  }
  #endregion

  #region Messages
  /// <summary>
  /// Holds two optional strings and two optional byte payloads. Every field uses the nullable
  /// wrapper encoding, so empty bytes stay distinct from absent bytes.
  /// </summary>
  public sealed class BigPictureStyleState : pb::IMessage<BigPictureStyleState> {
    private pb::UnknownFieldSet _unknownFields;

    #region Fields
    /// <summary>Field number for the "expanded_title" field.</summary>
    public const int ExpandedTitleFieldNumber = 1;
    private string expandedTitle_;

    /// <summary>Field number for the "expanded_summary_text" field.</summary>
    public const int ExpandedSummaryTextFieldNumber = 2;
    private string expandedSummaryText_;

    /// <summary>Field number for the "big_large_icon" field.</summary>
    public const int BigLargeIconFieldNumber = 3;
    /// <summary>
    /// Null when absent. A set but zero-length value is still written on output.
    /// </summary>
    private pb::ByteString bigLargeIcon_;

    /// <summary>Field number for the "big_picture" field.</summary>
    public const int BigPictureFieldNumber = 4;
    private pb::ByteString bigPicture_;
    #endregion

    #region Properties
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<BigPictureStyleState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 5 among the message types of the same file descriptor.
      get { return IcdfNotificationManagerReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    #endregion

    #region Constructors
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public BigPictureStyleState() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public BigPictureStyleState(BigPictureStyleState other) : this() {
      ExpandedTitle = other.ExpandedTitle;
      ExpandedSummaryText = other.ExpandedSummaryText;
      // ByteString is immutable, so copying the reference is enough for an independent clone.
      BigLargeIcon = other.BigLargeIcon;
      BigPicture = other.BigPicture;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public BigPictureStyleState Clone() {
      return new BigPictureStyleState(this);
    }
    #endregion

    #region Properties
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExpandedTitle {
      get { return expandedTitle_; }
      set {
        expandedTitle_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExpandedSummaryText {
      get { return expandedSummaryText_; }
      set {
        expandedSummaryText_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pb::ByteString BigLargeIcon {
      get { return bigLargeIcon_; }
      set {
        bigLargeIcon_ = value;
      }
    }

    /// <summary>
    /// The bytes that are the content for the big picture.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pb::ByteString BigPicture {
      get { return bigPicture_; }
      set {
        bigPicture_ = value;
      }
    }
    #endregion

    #region Methods
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as BigPictureStyleState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(BigPictureStyleState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ExpandedTitle != other.ExpandedTitle) return false;
      if (ExpandedSummaryText != other.ExpandedSummaryText) return false;
      // ByteString's != operator compares contents byte by byte, not references, so two separately
      // parsed identical payloads are equal.
      if (BigLargeIcon != other.BigLargeIcon) return false;
      if (BigPicture != other.BigPicture) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (expandedTitle_ != null) hash ^= ExpandedTitle.GetHashCode();
      if (expandedSummaryText_ != null) hash ^= ExpandedSummaryText.GetHashCode();
      // ByteString hashes its contents, consistent with the content-based equality used in Equals.
      if (bigLargeIcon_ != null) hash ^= BigLargeIcon.GetHashCode();
      if (bigPicture_ != null) hash ^= BigPicture.GetHashCode();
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
      if (expandedTitle_ != null) {
        _single_expandedTitle_codec.WriteTagAndValue(output, ExpandedTitle);
      }
      if (expandedSummaryText_ != null) {
        _single_expandedSummaryText_codec.WriteTagAndValue(output, ExpandedSummaryText);
      }
      if (bigLargeIcon_ != null) {
        // Tag 26 is field 3, length-delimited; the bytes travel inside a wrapper message, like the
        // strings.
        _single_bigLargeIcon_codec.WriteTagAndValue(output, BigLargeIcon);
      }
      if (bigPicture_ != null) {
        _single_bigPicture_codec.WriteTagAndValue(output, BigPicture);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (expandedTitle_ != null) {
        size += _single_expandedTitle_codec.CalculateSizeWithTag(ExpandedTitle);
      }
      if (expandedSummaryText_ != null) {
        size += _single_expandedSummaryText_codec.CalculateSizeWithTag(ExpandedSummaryText);
      }
      if (bigLargeIcon_ != null) {
        size += _single_bigLargeIcon_codec.CalculateSizeWithTag(BigLargeIcon);
      }
      if (bigPicture_ != null) {
        size += _single_bigPicture_codec.CalculateSizeWithTag(BigPicture);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(BigPictureStyleState other) {
      if (other == null) {
        return;
      }
      if (other.expandedTitle_ != null) {
        if (expandedTitle_ == null || other.ExpandedTitle != "") {
          ExpandedTitle = other.ExpandedTitle;
        }
      }
      if (other.expandedSummaryText_ != null) {
        if (expandedSummaryText_ == null || other.ExpandedSummaryText != "") {
          ExpandedSummaryText = other.ExpandedSummaryText;
        }
      }
      if (other.bigLargeIcon_ != null) {
        // Compares with ByteString.Empty by content. An incoming zero-length payload leaves an
        // existing icon in place, but is stored when none was set.
        if (bigLargeIcon_ == null || other.BigLargeIcon != pb::ByteString.Empty) {
          BigLargeIcon = other.BigLargeIcon;
        }
      }
      if (other.bigPicture_ != null) {
        // The same rule applies to the picture bytes: a non-empty incoming payload always replaces
        // the current one.
        if (bigPicture_ == null || other.BigPicture != pb::ByteString.Empty) {
          BigPicture = other.BigPicture;
        }
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognised fields are kept, so data this type does not model still reaches
            // WriteTo.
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
            pb::ByteString value = _single_bigLargeIcon_codec.Read(input);
            // When the same field arrives twice, the later payload wins unless it is empty and an
            // earlier one was already read.
            if (bigLargeIcon_ == null || value != pb::ByteString.Empty) {
              BigLargeIcon = value;
            }
            break;
          }
          case 34: {
            pb::ByteString value = _single_bigPicture_codec.Read(input);
            if (bigPicture_ == null || value != pb::ByteString.Empty) {
              BigPicture = value;
            }
            break;
          }
        }
      }
    }

    #endregion
    /// <summary>
    /// Shared parser whose factory supplies a fresh empty BigPictureStyleState for each parse.
    /// </summary>
    private static readonly pb::MessageParser<BigPictureStyleState> _parser = new pb::MessageParser<BigPictureStyleState>(() => new BigPictureStyleState());
    private static readonly pb::FieldCodec<string> _single_expandedTitle_codec = pb::FieldCodec.ForClassWrapper<string>(10);
    private static readonly pb::FieldCodec<string> _single_expandedSummaryText_codec = pb::FieldCodec.ForClassWrapper<string>(18);
    private static readonly pb::FieldCodec<pb::ByteString> _single_bigLargeIcon_codec = pb::FieldCodec.ForClassWrapper<pb::ByteString>(26);
    /// <summary>
    /// Tag 34 is field 4, length-delimited (4 &lt;&lt; 3 | 2).
    /// </summary>
    private static readonly pb::FieldCodec<pb::ByteString> _single_bigPicture_codec = pb::FieldCodec.ForClassWrapper<pb::ByteString>(34);
  }

  /// <summary>
  /// Three optional strings under fields 1 to 3, following the same null-versus-empty rules as the
  /// other two types.
  /// </summary>
  public sealed class BigTextStyleState : pb::IMessage<BigTextStyleState> {
    private pb::UnknownFieldSet _unknownFields;

    #region Fields
    /// <summary>Field number for the "expanded_title" field.</summary>
    public const int ExpandedTitleFieldNumber = 1;
    private string expandedTitle_;

    /// <summary>Field number for the "expanded_summary_text" field.</summary>
    public const int ExpandedSummaryTextFieldNumber = 2;
    private string expandedSummaryText_;

    /// <summary>Field number for the "bit_text" field.</summary>
    public const int BitTextFieldNumber = 3;
    private string bitText_;
    #endregion

    #region Properties
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<BigTextStyleState> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 6 among the message types of the same file descriptor.
      get { return IcdfNotificationManagerReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    #endregion

    #region Constructors
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public BigTextStyleState() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public BigTextStyleState(BigTextStyleState other) : this() {
      ExpandedTitle = other.ExpandedTitle;
      ExpandedSummaryText = other.ExpandedSummaryText;
      BitText = other.BitText;
      // UnknownFieldSet.Clone copies the unknown set, so later merges into the clone leave the
      // original's unknown fields untouched.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public BigTextStyleState Clone() {
      return new BigTextStyleState(this);
    }
    #endregion

    #region Properties
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExpandedTitle {
      get { return expandedTitle_; }
      set {
        expandedTitle_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExpandedSummaryText {
      get { return expandedSummaryText_; }
      set {
        expandedSummaryText_ = value;
      }
    }

    /// <summary>
    /// The bit text that are the content of the big text style.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string BitText {
      get { return bitText_; }
      set {
        bitText_ = value;
      }
    }
    #endregion

    #region Methods
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as BigTextStyleState);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(BigTextStyleState other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (ExpandedTitle != other.ExpandedTitle) return false;
      if (ExpandedSummaryText != other.ExpandedSummaryText) return false;
      // String != compares by value; null equals only null, so an unset BitText differs from one
      // set to "".
      if (BitText != other.BitText) return false;
      // Unknown fields take part in equality, so two instances with the same known fields but
      // different unrecognised data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (expandedTitle_ != null) hash ^= ExpandedTitle.GetHashCode();
      if (expandedSummaryText_ != null) hash ^= ExpandedSummaryText.GetHashCode();
      // Hashes only non-null fields, relying on the backing fields for the null checks.
      if (bitText_ != null) hash ^= BitText.GetHashCode();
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
      if (expandedTitle_ != null) {
        _single_expandedTitle_codec.WriteTagAndValue(output, ExpandedTitle);
      }
      if (expandedSummaryText_ != null) {
        _single_expandedSummaryText_codec.WriteTagAndValue(output, ExpandedSummaryText);
      }
      if (bitText_ != null) {
        // Tag 26 is field 3; the value is written only when BitText is non-null, even if it is "".
        _single_bitText_codec.WriteTagAndValue(output, BitText);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (expandedTitle_ != null) {
        size += _single_expandedTitle_codec.CalculateSizeWithTag(ExpandedTitle);
      }
      if (expandedSummaryText_ != null) {
        size += _single_expandedSummaryText_codec.CalculateSizeWithTag(ExpandedSummaryText);
      }
      if (bitText_ != null) {
        size += _single_bitText_codec.CalculateSizeWithTag(BitText);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(BigTextStyleState other) {
      if (other == null) {
        return;
      }
      if (other.expandedTitle_ != null) {
        if (expandedTitle_ == null || other.ExpandedTitle != "") {
          ExpandedTitle = other.ExpandedTitle;
        }
      }
      if (other.expandedSummaryText_ != null) {
        if (expandedSummaryText_ == null || other.ExpandedSummaryText != "") {
          ExpandedSummaryText = other.ExpandedSummaryText;
        }
      }
      if (other.bitText_ != null) {
        // Overwrites when this side is unset or the incoming text is non-empty. For example,
        // merging "" onto "x" keeps "x", while merging "y" onto "x" gives "y".
        if (bitText_ == null || other.BitText != "") {
          BitText = other.BitText;
        }
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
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
            string value = _single_bitText_codec.Read(input);
            // The keep-non-default rule also applies while parsing, so repeated tag 26 values
            // resolve the same way as in the object merge.
            if (bitText_ == null || value != "") {
              BitText = value;
            }
            break;
          }
        }
      }
    }

    #endregion
    /// <summary>
    /// Shared parser whose factory supplies a fresh empty BigTextStyleState for each parse.
    /// </summary>
    private static readonly pb::MessageParser<BigTextStyleState> _parser = new pb::MessageParser<BigTextStyleState>(() => new BigTextStyleState());
    private static readonly pb::FieldCodec<string> _single_expandedTitle_codec = pb::FieldCodec.ForClassWrapper<string>(10);
    private static readonly pb::FieldCodec<string> _single_expandedSummaryText_codec = pb::FieldCodec.ForClassWrapper<string>(18);
    /// <summary>
    /// Tag 26 is field 3 with the length-delimited wire type (3 &lt;&lt; 3 | 2), carrying the
    /// string inside a wrapper message.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_bitText_codec = pb::FieldCodec.ForClassWrapper<string>(26);
  }
  #endregion
