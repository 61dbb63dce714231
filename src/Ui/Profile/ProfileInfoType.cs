using GameServices.ProfileService.API;
using GameServices.ProfileService.API.Data;
using Messenger;

namespace Ui.Profile
{
    /// <summary>
    /// Implicit ordinals start at zero, so General is the default value.
    /// </summary>
    public enum ProfileInfoType
    {
        General,
        Rating,
        Relationship
    }
}
