/*
 * Dialog button colors with the lowercase EnumMember names red, blue, gray and green.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Services.Dialogs
{
    public enum ButtonColor
    {
        [EnumMember(Value = "red")] Red,
        [EnumMember(Value = "blue")] Blue,
        [EnumMember(Value = "gray")] Gray,
        [EnumMember(Value = "green")] Green
    }
}
