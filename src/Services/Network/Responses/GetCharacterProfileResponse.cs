/*
 * Reply with a character profile: the id, the name, whether the name is set, the level, and the
 * same Stats type that character state uses.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetCharacterProfileResponse : AServerResponse<GetCharacterProfileResponse.CharacterProfileData>
    {
        [Serializable]
        public sealed class CharacterProfileData
        {
            public int cid;
            public string name;
            public bool is_name_set;
            public int level;
            public GetCharacterStateResponse.Stats stats;
        }
    }
}
