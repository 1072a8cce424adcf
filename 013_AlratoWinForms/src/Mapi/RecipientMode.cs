namespace Alrato.WinForms.Mapi {
  /// <summary>
  /// Mapi收件人模式
  /// </summary>
  public enum RecipientMode {
    /// <summary>
    /// 収信人
    /// </summary>
    Normal = 1 ,

    /// <summary>
    /// CC（carbon copy)
    /// </summary>
    Copy = 2 ,

    /// <summary>
    /// Bcc （Blind carbon copy）
    /// </summary>
    BlindCopy = 3,
  }
}
