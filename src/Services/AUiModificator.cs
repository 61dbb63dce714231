/*
 * Base for reversible UI changes that are applied to, then undone on, a mod view.
 */
using Newtonsoft.Json;
using Ui.Base;

namespace Services
{
    public abstract class AUiModificator
    {
        public abstract void Apply(IModView modView);

        public abstract void Unapply(IModView modView);
    }
}
