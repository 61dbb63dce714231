/*
 * Error object carried by a server reply. ToString formats it, so code 3 with message "x" gives
 * "Code :3. Message: x".
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class Error
    {
        public int code;
        public string message;

        public override string ToString()
        {
            return string.Format("Code :{0}. Message: {1}", code, message);
        }
    }
}
