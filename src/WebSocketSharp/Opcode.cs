namespace WebSocketSharp
{
  /// <summary>
  /// Indicates the WebSocket frame type.
  /// </summary>
  public enum Opcode : byte
  {
    /// <summary>
    /// Equivalent to numeric value 0.
    /// </summary>
    Cont = 0x0,
    /// <summary>
    /// Equivalent to numeric value 1.
    /// </summary>
    Text = 0x1,
    /// <summary>
    /// Equivalent to numeric value 2.
    /// </summary>
    Binary = 0x2,
    /// <summary>
    /// Equivalent to numeric value 8.
    /// </summary>
    Close = 0x8,
    /// <summary>
    /// Equivalent to numeric value 9.
    /// </summary>
    Ping = 0x9,
    /// <summary>
    /// Equivalent to numeric value 10.
    /// </summary>
    Pong = 0xa
  }
}
