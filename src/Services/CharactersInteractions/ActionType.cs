/*
 * Kinds of character interaction. Actions, Emotions and Dances carry lowercase EnumMember names,
 * while Flirt and Greetings carry none.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Services.CharactersInteractions
{
    public enum ActionType
    {
        [EnumMember(Value = "actions")] Actions,
        [EnumMember(Value = "emotions")] Emotions,
        [EnumMember(Value = "dances")] Dances,
        Flirt,
        Greetings
    }
}
