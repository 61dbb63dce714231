using System;

namespace WebSocketSharp.Net
{
  /// <summary>
  /// Contains the values of the HTTP authentication schemes.
  /// </summary>
  /// <remarks>
  /// The authentication schemes are defined in
  /// <see href="http://tools.ietf.org/html/rfc2617">RFC 2617</see>.
  /// </remarks>
  [Flags]
  public enum AuthenticationSchemes
  {
    /// <summary>
    /// Equivalent to numeric value 0. Indicates no authentication is allowed.
    /// </summary>
    None = 0x0,
    /// <summary>
    /// Equivalent to numeric value 1. Indicates digest authentication.
    /// </summary>
    Digest = 0x1,
    /// <summary>
    /// Equivalent to numeric value 8. Indicates basic authentication.
    /// </summary>
    Basic = 0x8,
    /// <summary>
    /// Equivalent to numeric value 32768. Indicates anonymous authentication.
    /// </summary>
    Anonymous = 0x8000
  }
}
