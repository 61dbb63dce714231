/*
 * Reply whose result is an AuthKeyPair holding a public id and a token.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class CreateKeyPairResponse : AServerResponse<AuthKeyPair> {  }
}
