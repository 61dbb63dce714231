/*
 * Status enum whose DataContract attributes give it the lowercase names active, success and
 * failed.
 */
using System.Runtime.Serialization;

namespace Services.Quests.SocketEventsData
{
  [DataContract]
  public enum Status
  {
    [DataMember(Name = "active")] Active,
    [DataMember(Name = "success")] Success,
    [DataMember(Name = "failed")] Failed
  }
}
