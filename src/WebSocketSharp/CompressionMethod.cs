namespace WebSocketSharp
{
  /// <summary>
  /// Indicates the compression method used to compress the message on the WebSocket
  /// connection.
  /// </summary>
  public enum CompressionMethod : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0. Indicates non compression.
    /// </summary>
    None = 0x0,
    /// <summary>
    /// Equivalent to numeric value 1. Indicates using DEFLATE.
    /// </summary>
    Deflate = 0x1
  }
}
