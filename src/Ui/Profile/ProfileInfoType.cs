
/*
 * Three profile information categories, numbered implicitly 0 to 2 in order.
 */
namespace Ui.Profile
{
    public enum ProfileInfoType
    {
        General,
        Rating,
        Relationship
    }
}
