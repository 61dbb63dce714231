/*
 * Notification timing options none, during, before and after, each with a lowercase EnumMember
 * name.
 */
using System.Runtime.Serialization;

namespace Services.CharactersInteractions
{
    public enum NotificationTimeEnum
    {
        [EnumMember(Value = "none")] None,
        [EnumMember(Value = "during")] During,
        [EnumMember(Value = "before")] Before,
        [EnumMember(Value = "after")] After
    }
}
