using Ui.Base;

namespace Ui.FAQ
{
    /// <summary>
    /// The FAQ window holds only its text, which follows the current locale by itself.
    /// </summary>
    public class FAQViewModel : AViewModel
    {
    }
}
