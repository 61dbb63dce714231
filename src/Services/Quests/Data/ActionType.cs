/*
 * ushort-backed action codes. Values are explicit and unordered, so moving members changes
 * nothing, but editing a number changes that code.
 */
namespace Services.Quests.Data
{
    public enum ActionType : ushort
    {
        TYPE_OPEN_EXACT_INTERFACE = 22,
        TYPE_OPEN_EXACT_OFFICE_DEP = 55,
        TYPE_INTERACT_NPC = 51,
        EVENT_CREATE_ANY_TYPE_ATTEMPT = 111,
        EVENT_CREATE_EXECT_TYPE_ATTEMPT = 112,
        GOTO_EXCECT_LOCATION = 25,
        GO_HOME = 52,
        READ_MESSAGE = 48
    }
}
