/*
 * Defines two protocol buffer message classes for the Google.Protobuf runtime: IcdfNotification,
 * and ContractedChild, which IcdfNotification holds as its field 6. Their scalar fields are
 * nullable wrappers, and their message fields are nested objects. Each class parses from a
 * CodedInputStream by looping over tags until ReadTag returns 0. WriteTo emits fields in ascending
 * field-number order, and CalculateSize must add up exactly the bytes that WriteTo writes. Tags
 * the switch does not recognise go into an UnknownFieldSet and are written back after the known
 * fields. Descriptors are looked up by position 0 and 1 in IcdfNotificationManagerReflection.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages
/// <summary>
/// Fields 1–4, 9 and 10 are nullable wrapper values, and fields 5–8 are nested messages. For every
/// field, null means absent, and absent is distinct from an empty string or false.
/// </summary>
public sealed class IcdfNotification : pb::IMessage<IcdfNotification> {
  /// <summary>
  /// The parser's factory makes a fresh empty instance for each parse, so parsed messages start
  /// with every field null.
  /// </summary>
  private static readonly pb::MessageParser<IcdfNotification> _parser = new pb::MessageParser<IcdfNotification>(() => new IcdfNotification());
  /// <summary>
  /// This stays null until parsing meets an unrecognised tag or a merge brings unknown fields in.
  /// Every use below checks for null first.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<IcdfNotification> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Position 0 in the reflection descriptor's message list; ContractedChild uses position 1.
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public IcdfNotification() {
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public IcdfNotification(IcdfNotification other) : this() {
    PkgName = other.PkgName;
    Pinned = other.Pinned;
    OnGoing = other.OnGoing;
    Key = other.Key;
    headerView_ = other.headerView_ != null ? other.headerView_.Clone() : null;
    contractedChild_ = other.contractedChild_ != null ? other.contractedChild_.Clone() : null;
    expandedChild_ = other.expandedChild_ != null ? other.expandedChild_.Clone() : null;
    groupState_ = other.groupState_ != null ? other.groupState_.Clone() : null;
    IsCustomContent = other.IsCustomContent;
    IsVerification = other.IsVerification;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public IcdfNotification Clone() {
    return new IcdfNotification(this);
  }

  /// <summary>Field number for the "PkgName" field.</summary>
  public const int PkgNameFieldNumber = 1;
  /// <summary>
  /// Null means absent and is skipped on write. An empty string is a present value and is still
  /// written.
  /// </summary>
  private string pkgName_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string PkgName {
    get { return pkgName_; }
    set {
      pkgName_ = value;
    }
  }

  /// <summary>Field number for the "Pinned" field.</summary>
  public const int PinnedFieldNumber = 2;
  /// <summary>
  /// There are three states: null is absent, while false and true are both present and serialised.
  /// </summary>
  private bool? pinned_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool? Pinned {
    get { return pinned_; }
    set {
      pinned_ = value;
    }
  }

  /// <summary>Field number for the "OnGoing" field.</summary>
  public const int OnGoingFieldNumber = 3;
  private bool? onGoing_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool? OnGoing {
    get { return onGoing_; }
    set {
      onGoing_ = value;
    }
  }

  /// <summary>Field number for the "Key" field.</summary>
  public const int KeyFieldNumber = 4;
  private string key_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string Key {
    get { return key_; }
    set {
      key_ = value;
    }
  }

  /// <summary>Field number for the "HeaderView" field.</summary>
  public const int HeaderViewFieldNumber = 5;
  /// <summary>
  /// A nested message; null means absent, and any instance, even an empty one, is written.
  /// </summary>
  private global::HeaderView headerView_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::HeaderView HeaderView {
    get { return headerView_; }
    set {
      headerView_ = value;
    }
  }

  /// <summary>Field number for the "ContractedChild" field.</summary>
  public const int ContractedChildFieldNumber = 6;
  private global::ContractedChild contractedChild_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::ContractedChild ContractedChild {
    get { return contractedChild_; }
    set {
      contractedChild_ = value;
    }
  }

  /// <summary>Field number for the "ExpandedChild" field.</summary>
  public const int ExpandedChildFieldNumber = 7;
  private global::ExpandedChild expandedChild_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::ExpandedChild ExpandedChild {
    get { return expandedChild_; }
    set {
      expandedChild_ = value;
    }
  }

  /// <summary>Field number for the "GroupState" field.</summary>
  public const int GroupStateFieldNumber = 8;
  private global::GroupState groupState_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::GroupState GroupState {
    get { return groupState_; }
    set {
      groupState_ = value;
    }
  }

  /// <summary>Field number for the "IsCustomContent" field.</summary>
  public const int IsCustomContentFieldNumber = 9;
  private bool? isCustomContent_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool? IsCustomContent {
    get { return isCustomContent_; }
    set {
      isCustomContent_ = value;
    }
  }

  /// <summary>Field number for the "IsVerification" field.</summary>
  public const int IsVerificationFieldNumber = 10;
  private bool? isVerification_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool? IsVerification {
    get { return isVerification_; }
    set {
      isVerification_ = value;
    }
  }

  /// <summary>
  /// The tag is computed as 10 = (field 1 &lt;&lt; 3) | wire type 2. A wrapper is encoded as a
  /// length-delimited embedded message, not a bare scalar, so even the bool fields use wire type 2.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_pkgName_codec = pb::FieldCodec.ForClassWrapper<string>(10);
  /// <summary>
  /// 18 = (2 &lt;&lt; 3) | 2. The bool wrapper is written as a small embedded message.
  /// </summary>
  private static readonly pb::FieldCodec<bool?> _single_pinned_codec = pb::FieldCodec.ForStructWrapper<bool>(18);
  private static readonly pb::FieldCodec<bool?> _single_onGoing_codec = pb::FieldCodec.ForStructWrapper<bool>(26);
  private static readonly pb::FieldCodec<string> _single_key_codec = pb::FieldCodec.ForClassWrapper<string>(34);
  /// <summary>
  /// 74 = (9 &lt;&lt; 3) | 2, and the next codec's 82 = (10 &lt;&lt; 3) | 2.
  /// </summary>
  private static readonly pb::FieldCodec<bool?> _single_isCustomContent_codec = pb::FieldCodec.ForStructWrapper<bool>(74);
  private static readonly pb::FieldCodec<bool?> _single_isVerification_codec = pb::FieldCodec.ForStructWrapper<bool>(82);

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as IcdfNotification);
  }

  /// <summary>
  /// Compares field by field. Because the fields are nullable, a message with Pinned null is not
  /// equal to one with Pinned false, and PkgName null is not equal to "".
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(IcdfNotification other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (PkgName != other.PkgName) return false;
    if (Pinned != other.Pinned) return false;
    if (OnGoing != other.OnGoing) return false;
    if (Key != other.Key) return false;
    // object.Equals treats two nulls as equal and otherwise calls the nested message's own Equals.
    if (!object.Equals(HeaderView, other.HeaderView)) return false;
    if (!object.Equals(ContractedChild, other.ContractedChild)) return false;
    if (!object.Equals(ExpandedChild, other.ExpandedChild)) return false;
    if (!object.Equals(GroupState, other.GroupState)) return false;
    if (IsCustomContent != other.IsCustomContent) return false;
    if (IsVerification != other.IsVerification) return false;
    // Unknown fields take part too, so two messages differing only in unrecognised data are
    // unequal.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    // XOR-combines the hash of each present field, starting from 1. Absent fields add nothing, so
    // equal messages, which have the same present values, hash alike.
    int hash = 1;
    if (PkgName != null) hash ^= PkgName.GetHashCode();
    if (Pinned != null) hash ^= Pinned.GetHashCode();
    if (OnGoing != null) hash ^= OnGoing.GetHashCode();
    if (Key != null) hash ^= Key.GetHashCode();
    // The null check reads the backing field and the hash reads the property, which returns that
    // same object.
    if (headerView_ != null) hash ^= HeaderView.GetHashCode();
    if (contractedChild_ != null) hash ^= ContractedChild.GetHashCode();
    if (expandedChild_ != null) hash ^= ExpandedChild.GetHashCode();
    if (groupState_ != null) hash ^= GroupState.GetHashCode();
    if (IsCustomContent != null) hash ^= IsCustomContent.GetHashCode();
    if (IsVerification != null) hash ^= IsVerification.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override string ToString() {
    // Produces JSON text for diagnostics; it is not the binary wire form.
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void WriteTo(pb::CodedOutputStream output) {
    // Only non-null values are written, so a present "" still produces a tag and survives a round
    // trip.
    if (PkgName != null) {
      _single_pkgName_codec.WriteTagAndValue(output, PkgName);
    }
    if (Pinned != null) {
      _single_pinned_codec.WriteTagAndValue(output, Pinned);
    }
    if (OnGoing != null) {
      _single_onGoing_codec.WriteTagAndValue(output, OnGoing);
    }
    if (Key != null) {
      _single_key_codec.WriteTagAndValue(output, Key);
    }
    if (headerView_ != null) {
      // 42 = (5 << 3) | 2. WriteMessage writes the nested message's length and then its bytes.
      output.WriteRawTag(42);
      output.WriteMessage(HeaderView);
    }
    if (contractedChild_ != null) {
      output.WriteRawTag(50);
      output.WriteMessage(ContractedChild);
    }
    if (expandedChild_ != null) {
      output.WriteRawTag(58);
      output.WriteMessage(ExpandedChild);
    }
    if (groupState_ != null) {
      output.WriteRawTag(66);
      output.WriteMessage(GroupState);
    }
    if (IsCustomContent != null) {
      _single_isCustomContent_codec.WriteTagAndValue(output, IsCustomContent);
    }
    if (IsVerification != null) {
      _single_isVerification_codec.WriteTagAndValue(output, IsVerification);
    }
    // Unknown fields go last, after every known field.
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    // Mirrors WriteTo branch by branch. If a field is added to one method and not the other, the
    // size will disagree with the bytes written.
    int size = 0;
    if (PkgName != null) {
      size += _single_pkgName_codec.CalculateSizeWithTag(PkgName);
    }
    if (Pinned != null) {
      size += _single_pinned_codec.CalculateSizeWithTag(Pinned);
    }
    if (OnGoing != null) {
      size += _single_onGoing_codec.CalculateSizeWithTag(OnGoing);
    }
    if (Key != null) {
      size += _single_key_codec.CalculateSizeWithTag(Key);
    }
    if (headerView_ != null) {
      // The 1 is the tag byte, since 42 is below 128 and fits in one varint byte.
      // ComputeMessageSize already includes the length prefix.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(HeaderView);
    }
    if (contractedChild_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(ContractedChild);
    }
    if (expandedChild_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(ExpandedChild);
    }
    if (groupState_ != null) {
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(GroupState);
    }
    if (IsCustomContent != null) {
      size += _single_isCustomContent_codec.CalculateSizeWithTag(IsCustomContent);
    }
    if (IsVerification != null) {
      size += _single_isVerification_codec.CalculateSizeWithTag(IsVerification);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(IcdfNotification other) {
    // Merging from null changes nothing.
    if (other == null) {
      return;
    }
    if (other.PkgName != null) {
      // If this field is absent, the other's value is taken even when it is "". If this field is
      // present, it is replaced only by a non-empty value. For example, "a" merged with "" stays
      // "a", while null merged with "" becomes "".
      if (PkgName == null || other.PkgName != "") {
        PkgName = other.PkgName;
      }
    }
    if (other.Pinned != null) {
      // Same rule for bools: true merged with false stays true, and null merged with false becomes
      // false.
      if (Pinned == null || other.Pinned != false) {
        Pinned = other.Pinned;
      }
    }
    if (other.OnGoing != null) {
      if (OnGoing == null || other.OnGoing != false) {
        OnGoing = other.OnGoing;
      }
    }
    if (other.Key != null) {
      if (Key == null || other.Key != "") {
        Key = other.Key;
      }
    }
    // Nested messages are combined, not replaced. An empty instance is created if needed, and then
    // the other's fields are merged into it recursively.
    if (other.headerView_ != null) {
      if (headerView_ == null) {
        HeaderView = new global::HeaderView();
      }
      HeaderView.MergeFrom(other.HeaderView);
    }
    if (other.contractedChild_ != null) {
      if (contractedChild_ == null) {
        ContractedChild = new global::ContractedChild();
      }
      ContractedChild.MergeFrom(other.ContractedChild);
    }
    if (other.expandedChild_ != null) {
      if (expandedChild_ == null) {
        ExpandedChild = new global::ExpandedChild();
      }
      ExpandedChild.MergeFrom(other.ExpandedChild);
    }
    if (other.groupState_ != null) {
      if (groupState_ == null) {
        GroupState = new global::GroupState();
      }
      GroupState.MergeFrom(other.GroupState);
    }
    if (other.IsCustomContent != null) {
      if (IsCustomContent == null || other.IsCustomContent != false) {
        IsCustomContent = other.IsCustomContent;
      }
    }
    if (other.IsVerification != null) {
      if (IsVerification == null || other.IsVerification != false) {
        IsVerification = other.IsVerification;
      }
    }
    // The static merge may return a new set, so the result must be assigned back.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of the input, or at the limit set by an enclosing ReadMessage,
    // which ends the loop.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Any tag not listed is stored rather than dropped. This includes a known field number
          // sent with another wire type, such as 16 for field 2 as a varint.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          string value = _single_pkgName_codec.Read(input);
          // Applies the same keep-or-overwrite rule as MergeFrom, so a later "" for field 1 in the
          // stream does not clear an earlier non-empty value.
          if (PkgName == null || value != "") {
            PkgName = value;
          }
          break;
        }
        case 18: {
          bool? value = _single_pinned_codec.Read(input);
          if (Pinned == null || value != false) {
            Pinned = value;
          }
          break;
        }
        case 26: {
          bool? value = _single_onGoing_codec.Read(input);
          if (OnGoing == null || value != false) {
            OnGoing = value;
          }
          break;
        }
        case 34: {
          string value = _single_key_codec.Read(input);
          if (Key == null || value != "") {
            Key = value;
          }
          break;
        }
        case 42: {
          // A repeated occurrence of field 5 merges into the existing instance instead of starting
          // a new one.
          if (headerView_ == null) {
            HeaderView = new global::HeaderView();
          }
          input.ReadMessage(HeaderView);
          break;
        }
        case 50: {
          if (contractedChild_ == null) {
            ContractedChild = new global::ContractedChild();
          }
          input.ReadMessage(ContractedChild);
          break;
        }
        case 58: {
          if (expandedChild_ == null) {
            ExpandedChild = new global::ExpandedChild();
          }
          input.ReadMessage(ExpandedChild);
          break;
        }
        case 66: {
          if (groupState_ == null) {
            GroupState = new global::GroupState();
          }
          input.ReadMessage(GroupState);
          break;
        }
        case 74: {
          bool? value = _single_isCustomContent_codec.Read(input);
          if (IsCustomContent == null || value != false) {
            IsCustomContent = value;
          }
          break;
        }
        case 82: {
          bool? value = _single_isVerification_codec.Read(input);
          if (IsVerification == null || value != false) {
            IsVerification = value;
          }
          break;
        }
      }
    }
  }

}

/// <summary>
/// Nested message with two nullable text wrappers, a nullable bytes wrapper and an optional
/// ProgressState. IcdfNotification serialises it as its field 6 with tag 50.
/// </summary>
public sealed class ContractedChild : pb::IMessage<ContractedChild> {
  private static readonly pb::MessageParser<ContractedChild> _parser = new pb::MessageParser<ContractedChild>(() => new ContractedChild());
  private pb::UnknownFieldSet _unknownFields;

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pb::MessageParser<ContractedChild> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static pbr::MessageDescriptor Descriptor {
    // Position 1 in the same reflection descriptor's message list.
    get { return global::IcdfNotificationManagerReflection.Descriptor.MessageTypes[1]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public ContractedChild() {
  }
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public ContractedChild(ContractedChild other) : this() {
    ContractedTitle = other.ContractedTitle;
    ContractedContent = other.ContractedContent;
    // LargeIcon is shared by assignment, which Google.Protobuf allows because ByteString is
    // immutable. Progress, by contrast, is deep-cloned.
    LargeIcon = other.LargeIcon;
    progress_ = other.progress_ != null ? other.progress_.Clone() : null;
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public ContractedChild Clone() {
    return new ContractedChild(this);
  }

  /// <summary>Field number for the "ContractedTitle" field.</summary>
  public const int ContractedTitleFieldNumber = 1;
  private string contractedTitle_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string ContractedTitle {
    get { return contractedTitle_; }
    set {
      contractedTitle_ = value;
    }
  }

  /// <summary>Field number for the "ContractedContent" field.</summary>
  public const int ContractedContentFieldNumber = 2;
  private string contractedContent_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public string ContractedContent {
    get { return contractedContent_; }
    set {
      contractedContent_ = value;
    }
  }

  /// <summary>Field number for the "LargeIcon" field.</summary>
  public const int LargeIconFieldNumber = 3;
  /// <summary>
  /// Null means absent, while ByteString.Empty is present but empty and is still written.
  /// </summary>
  private pb::ByteString largeIcon_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public pb::ByteString LargeIcon {
    get { return largeIcon_; }
    set {
      largeIcon_ = value;
    }
  }

  /// <summary>Field number for the "Progress" field.</summary>
  public const int ProgressFieldNumber = 4;
  private global::ProgressState progress_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public global::ProgressState Progress {
    get { return progress_; }
    set {
      progress_ = value;
    }
  }

  private static readonly pb::FieldCodec<string> _single_contractedTitle_codec = pb::FieldCodec.ForClassWrapper<string>(10);
  private static readonly pb::FieldCodec<string> _single_contractedContent_codec = pb::FieldCodec.ForClassWrapper<string>(18);
  /// <summary>
  /// 26 = (3 &lt;&lt; 3) | 2, the embedded bytes wrapper.
  /// </summary>
  private static readonly pb::FieldCodec<pb::ByteString> _single_largeIcon_codec = pb::FieldCodec.ForClassWrapper<pb::ByteString>(26);

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override bool Equals(object other) {
    return Equals(other as ContractedChild);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public bool Equals(ContractedChild other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (ContractedTitle != other.ContractedTitle) return false;
    if (ContractedContent != other.ContractedContent) return false;
    // ByteString's inequality operator compares contents, not references.
    if (LargeIcon != other.LargeIcon) return false;
    if (!object.Equals(Progress, other.Progress)) return false;
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override int GetHashCode() {
    int hash = 1;
    if (ContractedTitle != null) hash ^= ContractedTitle.GetHashCode();
    if (ContractedContent != null) hash ^= ContractedContent.GetHashCode();
    if (LargeIcon != null) hash ^= LargeIcon.GetHashCode();
    // Progress contributes only when present, matching the null handling of the other fields.
    if (progress_ != null) hash ^= Progress.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void WriteTo(pb::CodedOutputStream output) {
    if (ContractedTitle != null) {
      _single_contractedTitle_codec.WriteTagAndValue(output, ContractedTitle);
    }
    if (ContractedContent != null) {
      _single_contractedContent_codec.WriteTagAndValue(output, ContractedContent);
    }
    if (LargeIcon != null) {
      _single_largeIcon_codec.WriteTagAndValue(output, LargeIcon);
    }
    if (progress_ != null) {
      // 34 = (4 << 3) | 2, and CalculateSize counts this as the single tag byte.
      output.WriteRawTag(34);
      output.WriteMessage(Progress);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public int CalculateSize() {
    int size = 0;
    if (ContractedTitle != null) {
      size += _single_contractedTitle_codec.CalculateSizeWithTag(ContractedTitle);
    }
    if (ContractedContent != null) {
      size += _single_contractedContent_codec.CalculateSizeWithTag(ContractedContent);
    }
    if (LargeIcon != null) {
      size += _single_largeIcon_codec.CalculateSizeWithTag(LargeIcon);
    }
    if (progress_ != null) {
      // One tag byte plus the length-prefixed size of Progress, matching the two writes in
      // WriteTo.
      size += 1 + pb::CodedOutputStream.ComputeMessageSize(Progress);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(ContractedChild other) {
    if (other == null) {
      return;
    }
    if (other.ContractedTitle != null) {
      if (ContractedTitle == null || other.ContractedTitle != "") {
        ContractedTitle = other.ContractedTitle;
      }
    }
    if (other.ContractedContent != null) {
      if (ContractedContent == null || other.ContractedContent != "") {
        ContractedContent = other.ContractedContent;
      }
    }
    if (other.LargeIcon != null) {
      // An empty ByteString replaces the current value only when no value is set yet, mirroring
      // the string rule.
      if (LargeIcon == null || other.LargeIcon != pb::ByteString.Empty) {
        LargeIcon = other.LargeIcon;
      }
    }
    if (other.progress_ != null) {
      if (progress_ == null) {
        Progress = new global::ProgressState();
      }
      Progress.MergeFrom(other.Progress);
    }
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          string value = _single_contractedTitle_codec.Read(input);
          if (ContractedTitle == null || value != "") {
            ContractedTitle = value;
          }
          break;
        }
        case 18: {
          string value = _single_contractedContent_codec.Read(input);
          if (ContractedContent == null || value != "") {
            ContractedContent = value;
          }
          break;
        }
        case 26: {
          pb::ByteString value = _single_largeIcon_codec.Read(input);
          // Same keep-or-overwrite rule while parsing: a later empty LargeIcon does not erase
          // earlier bytes.
          if (LargeIcon == null || value != pb::ByteString.Empty) {
            LargeIcon = value;
          }
          break;
        }
        case 34: {
          // Repeated field 4 entries merge into one ProgressState instance.
          if (progress_ == null) {
            Progress = new global::ProgressState();
          }
          input.ReadMessage(Progress);
          break;
        }
      }
    }
  }

}

#endregion


#endregion Designer generated code
