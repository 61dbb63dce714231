/*
 * Item kinds with wire names. EnumMember gives the DataContract name and StringValue the same
 * string for code that reads that attribute.
 */
using System.Runtime.Serialization;
using Utils;

namespace Services.StuffObtainigService
{
    [DataContract]
    public enum ItemType
    {
        [EnumMember(Value = "interaction"), StringValue("interaction")]
        Interaction,
        
        [EnumMember(Value = "subject"), StringValue("subject")]
        Subject,
        
        [EnumMember(Value = "bodyPart"), StringValue("bodyPart")]
        Bodypart,
        
        [EnumMember(Value = "object"), StringValue("object")]
        Object,

        [EnumMember(Value = "location"), StringValue("location")]
        Location,

        /// <summary>
        /// Unknown carries neither attribute, so it has no wire name or string value of its own.
        /// </summary>
        Unknown
    }
}
