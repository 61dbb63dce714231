/*
 * Base component that gives a UI object a string Id, set in the inspector.
 */
using UnityEngine;
using Utils.Attributes;

namespace Ui.Base
{
    [Tag("UI")]
    [Tag("ELEMENT")]
    [Tag("BASE")]
    public class UiEelement : MonoBehaviour
    {
        public string Id;
    }
}
