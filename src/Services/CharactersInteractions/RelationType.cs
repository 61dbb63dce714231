/*
 * Relation kinds single and pair, serialized through EnumMember as lowercase "single" and "pair".
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Services.CharactersInteractions
{
    public enum RelationType
    {
        [EnumMember(Value = "single")] Single,

        [EnumMember(Value = "pair")] Pair
    }
}
