/*
 * Binds the localized dropdown base to a TextMeshPro dropdown. The selected index is read from
 * that dropdown, and each translated list replaces all of its options.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Ui.Utils
{
    [RequireComponent(typeof(TMP_Dropdown))]
    public class TextMeshProDropDownLocalizerComponent : UiDropDownLocalizerComponent
    {
        public override int Value => GetComponent<TMP_Dropdown>().value;

        protected override void AddElements(List<string> elements)
        {
            GetComponent<TMP_Dropdown>().ClearOptions();
            GetComponent<TMP_Dropdown>().AddOptions(elements);
        }
    }
}
