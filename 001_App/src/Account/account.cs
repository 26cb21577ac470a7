namespace Account {
  /// <summary>
  /// 对端账号类型
  /// </summary>
  public enum PeerAccountType {
    /// <summary>
    /// 同账号
    /// </summary>
    [global::Google.Protobuf.Reflection.OriginalName("SAME_ACCOUNT")] SameAccount = 0,
    /// <summary>
    /// 组账号
    /// </summary>
    [global::Google.Protobuf.Reflection.OriginalName("SAME_GROUP_ACCOUNT")] SameGroupAccount = 1,
    /// <summary>
    /// 异账号
    /// </summary>
    [global::Google.Protobuf.Reflection.OriginalName("DIFFERENT_ACCOUNT")] DifferentAccount = 2,
    /// <summary>
    /// 非法类型
    /// </summary>
    [global::Google.Protobuf.Reflection.OriginalName("INVALID_ACCOUNT")] InvalidAccount = 255,
  }

  /// <summary>
  /// 协商状态
  /// </summary>
  public enum NegotiateStatus {
    /// <summary>
    /// Numeric values match Status in App.Service.Negotiate.Common, so a cast between the two keeps
    /// its meaning.
    /// </summary>
    [global::Google.Protobuf.Reflection.OriginalName("SUCCEED")] Succeed = 0,
    [global::Google.Protobuf.Reflection.OriginalName("FAILED")] Failed = 1,
    [global::Google.Protobuf.Reflection.OriginalName("CONTINUING")] Continuing = 2,
  }

}
