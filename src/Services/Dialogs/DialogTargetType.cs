/*
 * Dialog target actions mapped by EnumMember to dialog_start, dialog_close and interface_open,
 * with DataContract marking the enum for serialization.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Services.Dialogs
{
    [DataContract]
    public enum DialogTargetType
    {
        [EnumMember(Value = "dialog_start")]StartDialog,
        [EnumMember(Value = "dialog_close")]CloseDialog,
        [EnumMember(Value = "interface_open")]OpenUi,
    }
}
