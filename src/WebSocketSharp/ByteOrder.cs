namespace WebSocketSharp
{
  /// <summary>
  /// Indicates the byte order.
  /// </summary>
  public enum ByteOrder : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0. Indicates Little-endian.
    /// </summary>
    Little = 0x0,
    /// <summary>
    /// Equivalent to numeric value 1. Indicates Big-endian.
    /// </summary>
    Big = 0x1
  }
}
