/*
 * Adds no members; its payload, SessionData, is a top-level class that holds the sessionId string.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class StartNewSessionResponse: AServerResponse<SessionData>
    {
        
    }
    
    [Serializable]
    public class SessionData
    {
        public string sessionId;
    }
    
}
