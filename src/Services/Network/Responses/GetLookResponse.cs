/*
 * Reply listing character looks. Each look holds a character id, a sex value, and arrays of body
 * parts and subjects, each with a pattern. CharacterLook can also be built from a
 * GetCharacterStateResponse.CharacterState, so the same shape can be produced from state data.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Map.Objects.Characters;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetLookResponse : AServerResponse<List<GetLookResponse.CharacterLook>>
    {
        [Serializable]
        public class CharacterLook
        {
            public int cid;
            public int sex;
            public BodyPartLook[] body;
            public SubjectLook[] subjects;

            /// <summary>
            /// Copies cid and sex, maps each wear item to a SubjectLook and each body item to a
            /// BodyPartLook, and keeps item id, pattern id and order. Both arrays must be non-null,
            /// since Select throws on null.
            /// </summary>
            public CharacterLook(GetCharacterStateResponse.CharacterState characterState)
            {
                cid = characterState.cid;
                sex = characterState.sex;
                subjects = characterState.wear_items.Select(it=>new SubjectLook(it.item_id, it.pattern_id)).ToArray();
                body = characterState.body_items.Select(it=>new BodyPartLook(it.item_id, it.pattern_id)).ToArray();
            }
           
        }

        [Serializable]
        public class BodyPartLook
        {
            public string subjectId;
            public string pattern;

            /// <summary>
            /// The parameter names match the field names, which lets Newtonsoft.Json bind JSON keys
            /// to them, because the class has no parameterless constructor.
            /// </summary>
            public BodyPartLook(string subjectId, string pattern)
            {
                this.subjectId = subjectId;
                this.pattern = pattern;
            }
        }

        [Serializable]
        public class SubjectLook
        {
            public string sid;
            public string pattern;

            public SubjectLook(string sid, string pattern)
            {
                this.sid = sid;
                this.pattern = pattern;
            }
        }

    }
}
