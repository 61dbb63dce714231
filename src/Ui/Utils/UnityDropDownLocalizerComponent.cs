/*
 * Binds the localized dropdown base to a legacy UnityEngine.UI Dropdown. The selected index is
 * read from that dropdown, and each translated list replaces all of its options.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.Utils
{
    [RequireComponent(typeof(Dropdown))]
    public class UnityDropDownLocalizerComponent : UiDropDownLocalizerComponent
    {
        public override int Value => GetComponent<Dropdown>().value;

        protected override void AddElements(List<string> elements)
        {
            GetComponent<Dropdown>().ClearOptions();
            GetComponent<Dropdown>().AddOptions(elements);
        }
    }
}
