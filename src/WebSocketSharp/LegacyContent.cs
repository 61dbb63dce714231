/*
 * Declares two-valued byte enums whose values 0 and 1 line up with the WebSocket frame header bits
 * FIN, RSV and MASK, plus HTTP input parser states for chunked bodies, the request line and
 * headers, and CR/LF line endings.
 */
namespace WebSocketSharp
{
  // Fin
  internal enum Fin : byte
  {
      More,
      Final
  }

  // Rsv
  internal enum Rsv : byte
  {
      Off,
      On
  }

  // Mask
  internal enum Mask : byte
  {
      Unmask,
      Mask
  }
}

namespace WebSocketSharp.Net
{
  // InputChunkState
  internal enum InputChunkState
  {
    None,
    Body,
    BodyFinished,
    Trailer
  }

  // InputState
  internal enum InputState
  {
    RequestLine,
    Headers
  }

  // LineState
  internal enum LineState
  {
    None,
    CR,
    LF
  }
}
