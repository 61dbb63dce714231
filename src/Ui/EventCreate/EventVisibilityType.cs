/*
 * Event visibility, with the strings "all" and "vip".
 */
using Utils;

namespace Ui.EventCreate
{
  public enum EventVisibilityType
  {
    [StringValue("all")]
    All,
    
    [StringValue("vip")]
    VIP
  }
}
