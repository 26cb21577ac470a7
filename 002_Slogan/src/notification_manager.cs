#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
/// <summary>
/// Static holder for the schema's file descriptor, so it has no instances and no per-instance
/// state.
/// </summary>
public static class IcdfNotificationManagerReflection {

    #region Descriptor
    /// <summary>
    /// Read-only entry point to the schema's reflection data, such as message and field descriptors
    /// by name and the enum descriptor for NotificationStyle.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // No setter exists, so the static constructor is the only place that assigns the returned
      // value.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned exactly once in the static constructor and never changed afterwards, so every
    /// caller sees the same descriptor instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The runtime runs this once, under its type-initializer lock, before the first access to
    /// Descriptor. If decoding or building throws, later accesses fail with a
    /// TypeInitializationException for the rest of the process, so any error in the data below
    /// makes the whole schema unusable.
    /// </summary>
    static IcdfNotificationManagerReflection() {
      // The chunks are joined with string.Concat before decoding, so the decoder sees one
      // continuous Base64 string. The line breaks only keep the source readable, but every chunk
      // must stay unchanged and in order, or the result is a FormatException or corrupt descriptor
      // bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CghteS5wcm90bxoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGhtn",
            "b29nbGUvcHJvdG9idWYvZW1wdHkucHJvdG8iwgMKEEljZGZOb3RpZmljYXRp",
            "b24SLQoHcGtnTmFtZRgBIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRIqCgZwaW5uZWQYAiABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZh",
            "bHVlEisKB29uR29pbmcYAyABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZh",
            "bHVlEikKA2tleRgEIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1",
            "ZRIfCgpoZWFkZXJWaWV3GAUgASgLMgsuSGVhZGVyVmlldxIpCg9jb250cmFj",
            "dGVkQ2hpbGQYBiABKAsyEC5Db250cmFjdGVkQ2hpbGQSJQoNZXhwYW5kZWRD",
            "aGlsZBgHIAEoCzIOLkV4cGFuZGVkQ2hpbGQSHwoKZ3JvdXBTdGF0ZRgIIAEo",
            "CzILLkdyb3VwU3RhdGUSMwoPaXNDdXN0b21Db250ZW50GAkgASgLMhouZ29v",
            "Z2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIyCg5pc1ZlcmlmaWNhdGlvbhgKIAEo",
            "CzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUi0wEKD0NvbnRyYWN0ZWRD",
            "aGlsZBI1Cg9jb250cmFjdGVkVGl0bGUYASABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuU3RyaW5nVmFsdWUSNwoRY29udHJhY3RlZENvbnRlbnQYAiABKAsyHC5n",
            "b29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSLgoJbGFyZ2VJY29uGAMgASgL",
            "MhsuZ29vZ2xlLnByb3RvYnVmLkJ5dGVzVmFsdWUSIAoIcHJvZ3Jlc3MYBCAB",
            "KAsyDi5Qcm9ncmVzc1N0YXRlItICCg1FeHBhbmRlZENoaWxkEhwKB2FjdGlv",
            "bnMYASADKAsyCy5JY2RmQWN0aW9uEjIKDHJlcGx5Q29udGVudBgCIAMoCzIc",
            "Lmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRItChFub3RpZmljYXRpb25T",
            "dHlsZRgDIAEoDjISLk5vdGlmaWNhdGlvblN0eWxlEjMKFGJpZ1BpY3R1cmVT",
            "dHlsZVN0YXRlGAQgASgLMhUuQmlnUGljdHVyZVN0eWxlU3RhdGUSLQoRYmln",
            "VGV4dFN0eWxlU3RhdGUYBSABKAsyEi5CaWdUZXh0U3R5bGVTdGF0ZRIpCg9p",
            "bmJveFN0eWxlU3RhdGUYBiABKAsyEC5JbmJveFN0eWxlU3RhdGUSMQoTbWVz",
            "c2FnaW5nU3R5bGVTdGF0ZRgHIAEoCzIULk1lc3NhZ2luZ1N0eWxlU3RhdGUi",
            "rwIKCkhlYWRlclZpZXcSKwoFbGFiZWwYASABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuU3RyaW5nVmFsdWUSLAoIc2hvd1doZW4YAiABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuQm9vbFZhbHVlEikKBHdoZW4YAyABKAsyGy5nb29nbGUucHJvdG9i",
            "dWYuSW50NjRWYWx1ZRIuCglzbWFsbEljb24YBCABKAsyGy5nb29nbGUucHJv",
            "dG9idWYuQnl0ZXNWYWx1ZRI5ChNoZWFkZXJUZXh0U2Vjb25kYXJ5GAUgASgL",
            "MhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEjAKCmhlYWRlclRleHQY",
            "BiABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUi0AEKCkdyb3Vw",
            "U3RhdGUSLwoJZ3JvdXBOYW1lGAEgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0",
            "cmluZ1ZhbHVlEjAKDGdyb3VwU3VtbWFyeRgCIAEoCzIaLmdvb2dsZS5wcm90",
            "b2J1Zi5Cb29sVmFsdWUSMwoPY2hpbGRyZW5Jbkdyb3VwGAMgASgLMhouZ29v",
            "Z2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIqCglncm91cExpbmUYBCABKAsyFy5J",
            "Y2RmSHlicmlkTm90aWZpY2F0aW9uIuoBChRCaWdQaWN0dXJlU3R5bGVTdGF0",
            "ZRIzCg1leHBhbmRlZFRpdGxlGAEgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0",
            "cmluZ1ZhbHVlEjkKE2V4cGFuZGVkU3VtbWFyeVRleHQYAiABKAsyHC5nb29n",
            "bGUucHJvdG9idWYuU3RyaW5nVmFsdWUSMQoMYmlnTGFyZ2VJY29uGAMgASgL",
            "MhsuZ29vZ2xlLnByb3RvYnVmLkJ5dGVzVmFsdWUSLwoKYmlnUGljdHVyZRgE",
            "IAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5CeXRlc1ZhbHVlIrIBChFCaWdUZXh0",
            "U3R5bGVTdGF0ZRIzCg1leHBhbmRlZFRpdGxlGAEgASgLMhwuZ29vZ2xlLnBy",
            "b3RvYnVmLlN0cmluZ1ZhbHVlEjkKE2V4cGFuZGVkU3VtbWFyeVRleHQYAiAB",
            "KAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSLQoHYml0VGV4dBgD",
            "IAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZSKzAQoPSW5ib3hT",
            "dHlsZVN0YXRlEjMKDWV4cGFuZGVkVGl0bGUYASABKAsyHC5nb29nbGUucHJv",
            "dG9idWYuU3RyaW5nVmFsdWUSOQoTZXhwYW5kZWRTdW1tYXJ5VGV4dBgCIAEo",
            "CzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIwCgppbmJveExpbmVz",
            "GAMgAygLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlIrMBChNNZXNz",
            "YWdpbmdTdHlsZVN0YXRlEjcKEWNvbnZlcnNhdGlvblRpdGxlGAEgASgLMhwu",
            "Z29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVlEh4KCG1lc3NhZ2VzGAIgAygL",
            "MgwuSWNkZk1lc3NhZ2USJgoQaGlzdG9yaWNNZXNzYWdlcxgDIAMoCzIMLklj",
            "ZGZNZXNzYWdlEhsKBnBlcnNvbhgEIAEoCzILLkljZGZQZXJzb24icQoWSWNk",
            "Zkh5YnJpZE5vdGlmaWNhdGlvbhIrCgV0aXRsZRgBIAEoCzIcLmdvb2dsZS5w",
            "cm90b2J1Zi5TdHJpbmdWYWx1ZRIqCgR0ZXh0GAIgASgLMhwuZ29vZ2xlLnBy",
            "b3RvYnVmLlN0cmluZ1ZhbHVlIlsKC0ljZGZNZXNzYWdlEi8KEG1lc3NhZ2lu",
            "Z01lc3NhZ2UYASADKAsyFS5JY2RmTWVzc2FnaW5nTWVzc2FnZRIbCgZwZXJz",
            "b24YAiABKAsyCy5JY2RmUGVyc29uInEKFEljZGZNZXNzYWdpbmdNZXNzYWdl",
            "EioKBHRleHQYASABKAsyHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUS",
            "LQoIZHJhd2FibGUYAiABKAsyGy5nb29nbGUucHJvdG9idWYuQnl0ZXNWYWx1",
            "ZSJjCgpJY2RmUGVyc29uEioKBG5hbWUYASABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuU3RyaW5nVmFsdWUSKQoEaWNvbhgCIAEoCzIbLmdvb2dsZS5wcm90b2J1",
            "Zi5CeXRlc1ZhbHVlIpgBCg1Qcm9ncmVzc1N0YXRlEjEKDWluZGV0ZXJtaW5h",
            "dGUYASABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEioKBXZhbHVl",
            "GAIgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUSKAoDbWF4GAMg",
            "ASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDMyVmFsdWUi+gEKCkljZGZBY3Rp",
            "b24SNQoPbm90aWZpY2F0aW9uS2V5GAEgASgLMhwuZ29vZ2xlLnByb3RvYnVm",
            "LlN0cmluZ1ZhbHVlEi0KCGFjdGlvbklkGAIgASgLMhsuZ29vZ2xlLnByb3Rv",
            "YnVmLkludDMyVmFsdWUSKwoFbGFiZWwYAyABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuU3RyaW5nVmFsdWUSKQoEaWNvbhgEIAEoCzIbLmdvb2dsZS5wcm90b2J1",
            "Zi5CeXRlc1ZhbHVlEi4KCnNtYXJ0UmVwbHkYBSABKAsyGi5nb29nbGUucHJv",
            "dG9idWYuQm9vbFZhbHVlIngKDkljZGZSYW5raW5nTWFwEjMKCnJhbmtpbmdN",
            "YXAYASADKAsyHy5JY2RmUmFua2luZ01hcC5SYW5raW5nTWFwRW50cnkaMQoP",
            "UmFua2luZ01hcEVudHJ5EgsKA2tleRgBIAEoCRINCgV2YWx1ZRgCIAEoBToC",
            "OAEioQEKCFJlcGx5TXNnEjUKD25vdGlmaWNhdGlvbktleRgBIAEoCzIcLmdv",
            "b2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIvCglyZXBseVRleHQYAiABKAsy",
            "HC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFsdWUSLQoIYWN0aW9uSWQYAyAB",
            "KAsyGy5nb29nbGUucHJvdG9idWYuSW50MzJWYWx1ZSq6AQoRTm90aWZpY2F0",
            "aW9uU3R5bGUSCwoHREVGQVVMVBAAEhUKEUJJR19QSUNUVVJFX1NUWUxFEAES",
            "EgoOQklHX1RFWFRfU1RZTEUQAhIPCgtJTkJPWF9TVFlMRRADEg8KC01FRElB",
            "X1NUWUxFEAQSEwoPTUVTU0FHSU5HX1NUWUxFEAUSHwobREVDT1JBVEVEX0NV",
            "U1RPTV9WSUVXX1NUWUxFEAYSFQoRQ1VTVE9NX1ZJRVdfU1RZTEUQBzK4BgoX",
            "SWNkZk5vdGlmaWNhdGlvbk1hbmFnZXISQwoUaWNkZlVwZGF0ZVJhbmtpbmdN",
            "YXASFi5nb29nbGUucHJvdG9idWYuRW1wdHkaDy5JY2RmUmFua2luZ01hcCIA",
            "MAESRAoTaWNkZkFkZE5vdGlmaWNhdGlvbhIWLmdvb2dsZS5wcm90b2J1Zi5F",
            "bXB0eRoRLkljZGZOb3RpZmljYXRpb24iADABElIKFmljZGZEZWxldGVOb3Rp",
            "ZmljYXRpb24SFi5nb29nbGUucHJvdG9idWYuRW1wdHkaHC5nb29nbGUucHJv",
            "dG9idWYuU3RyaW5nVmFsdWUiADABEkQKCWljZGZFcnJvchIWLmdvb2dsZS5w",
            "cm90b2J1Zi5FbXB0eRobLmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZhbHVlIgAw",
            "ARJMChJpY2RmQ29uc3VtZXJEZWxldGUSHC5nb29nbGUucHJvdG9idWYuU3Ry",
            "aW5nVmFsdWUaFi5nb29nbGUucHJvdG9idWYuRW1wdHkiABJJChVpY2RmQ29u",
            "c3VtZXJEZWxldGVBbGwSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaFi5nb29n",
            "bGUucHJvdG9idWYuRW1wdHkiABJRChdpY2RmTm90aWZpY2F0aW9uQ2xpY2tl",
            "ZBIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRoWLmdvb2dsZS5wcm90",
            "b2J1Zi5FbXB0eSIAEjoKEWljZGZBY3Rpb25DbGlja2VkEgsuSWNkZkFjdGlv",
            "bhoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eSIAEjcKEGljZGZSZXBseU1lc3Nh",
            "Z2USCS5SZXBseU1zZxoWLmdvb2dsZS5wcm90b2J1Zi5FbXB0eSIAEk0KE2lj",
            "ZGZIZWFkc1VwVW5waW5uZWQSHC5nb29nbGUucHJvdG9idWYuU3RyaW5nVmFs",
            "dWUaFi5nb29nbGUucHJvdG9idWYuRW1wdHkiABJICg9pY2RmTm90aWZ5QWxp",
            "dmUSFi5nb29nbGUucHJvdG9idWYuRW1wdHkaGy5nb29nbGUucHJvdG9idWYu",
            "SW50MzJWYWx1ZSIAQhIKEGNvbS5vcGx1c29zLmljZGZiBnByb3RvMw=="));
      // FromGeneratedCode takes the descriptor bytes, the files this schema imports (wrappers,
      // then empty), and the CLR mapping. The mapping lists NotificationStyle as the only
      // top-level enum, declares no extensions (null), and gives one entry per message in
      // declaration order. Each names array binds fields by position: for ContractedChild, the
      // first field maps to ContractedTitle and the fourth to Progress. Reordering or dropping a
      // name misaligns properties with fields. IcdfRankingMap carries one nested-type slot set to
      // null, meaning that nested type has no C# class of its own.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.EmptyReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::NotificationStyle), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::IcdfNotification), global::IcdfNotification.Parser, new[]{ "PkgName", "Pinned", "OnGoing", "Key", "HeaderView", "ContractedChild", "ExpandedChild", "GroupState", "IsCustomContent", "IsVerification" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ContractedChild), global::ContractedChild.Parser, new[]{ "ContractedTitle", "ContractedContent", "LargeIcon", "Progress" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ExpandedChild), global::ExpandedChild.Parser, new[]{ "Actions", "ReplyContent", "NotificationStyle", "BigPictureStyleState", "BigTextStyleState", "InboxStyleState", "MessagingStyleState" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::HeaderView), global::HeaderView.Parser, new[]{ "Label", "ShowWhen", "When", "SmallIcon", "HeaderTextSecondary", "HeaderText" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::GroupState), global::GroupState.Parser, new[]{ "GroupName", "GroupSummary", "ChildrenInGroup", "GroupLine" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::BigPictureStyleState), global::BigPictureStyleState.Parser, new[]{ "ExpandedTitle", "ExpandedSummaryText", "BigLargeIcon", "BigPicture" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::BigTextStyleState), global::BigTextStyleState.Parser, new[]{ "ExpandedTitle", "ExpandedSummaryText", "BitText" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::InboxStyleState), global::InboxStyleState.Parser, new[]{ "ExpandedTitle", "ExpandedSummaryText", "InboxLines" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::MessagingStyleState), global::MessagingStyleState.Parser, new[]{ "ConversationTitle", "Messages", "HistoricMessages", "Person" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::IcdfHybridNotification), global::IcdfHybridNotification.Parser, new[]{ "Title", "Text" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::IcdfMessage), global::IcdfMessage.Parser, new[]{ "MessagingMessage", "Person" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::IcdfMessagingMessage), global::IcdfMessagingMessage.Parser, new[]{ "Text", "Drawable" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::IcdfPerson), global::IcdfPerson.Parser, new[]{ "Name", "Icon" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::ProgressState), global::ProgressState.Parser, new[]{ "Indeterminate", "Value", "Max" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::IcdfAction), global::IcdfAction.Parser, new[]{ "NotificationKey", "ActionId", "Label", "Icon", "SmartReply" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::IcdfRankingMap), global::IcdfRankingMap.Parser, new[]{ "RankingMap" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::ReplyMsg), global::ReplyMsg.Parser, new[]{ "NotificationKey", "ReplyText", "ActionId" }, null, null, null, null)
          }));
    }
    #endregion

}

#region Enums
/// <summary>
/// Enum values travel on the wire as their numbers, not their names. The C# names here are
/// PascalCase forms of the schema names kept in OriginalName, which reflection and JSON formatting
/// use. A number with no member here still parses, because a C# enum can hold any int.
/// </summary>
public enum NotificationStyle {
  /// <summary>
  /// Zero is the proto3 default, so a field of this type that was never set, or was sent as 0,
  /// reads back as Default.
  /// </summary>
  [pbr::OriginalName("DEFAULT")] Default = 0,
  /// <summary>
  /// Numbering starts at 1 after Default and runs contiguously up to CustomViewStyle = 7, giving
  /// eight members in total. Changing any number would make existing serialized data decode to a
  /// different style.
  /// </summary>
  [pbr::OriginalName("BIG_PICTURE_STYLE")] BigPictureStyle = 1,
  [pbr::OriginalName("BIG_TEXT_STYLE")] BigTextStyle = 2,
  [pbr::OriginalName("INBOX_STYLE")] InboxStyle = 3,
  [pbr::OriginalName("MEDIA_STYLE")] MediaStyle = 4,
  /// <summary>
  /// MessagingStyle is 5 on the wire. Code that checks this value must compare the enum member, not
  /// its position in the list.
  /// </summary>
  [pbr::OriginalName("MESSAGING_STYLE")] MessagingStyle = 5,
  [pbr::OriginalName("DECORATED_CUSTOM_VIEW_STYLE")] DecoratedCustomViewStyle = 6,
  /// <summary>
  /// A new style needs a new, unused number appended after 7, both here and in the descriptor
  /// bytes. The enum and the schema have to agree, or reflection reports a member that does not
  /// match this type.
  /// </summary>
  [pbr::OriginalName("CUSTOM_VIEW_STYLE")] CustomViewStyle = 7,
}

#endregion

#endregion Designer generated code
