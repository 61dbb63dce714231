/*
 * Event member filters, each carrying its string through a StringValue attribute, for example
 * BestFriends as "best_friends".
 */
using Utils;

namespace Ui.EventCreate
{
  public enum EventMembersType
  {
    [StringValue("all")]
    All,
    
    [StringValue("colleagues")]
    Colleagues,
    
    [StringValue("friends")]
    Friends,
    
    [StringValue("best_friends")]
    BestFriends,
    
    [StringValue("loved")]
    Loved,
    
    [StringValue("spouse")]
    Spouse
  }
}
