/*
 * Extends the item view by adding the item's name and a count range to what the base view draws.
 */
namespace Ui.Item {
    using UnityEngine;
    using UnityEngine.UI;
    using global::Utils;

    public class NamedItemView : ItemView {
        [SerializeField] Text _nameText;
        public override void Redraw() {
            base.Redraw();
            _nameText.text = ViewModel.ItemName.GetStringValue();

            // Runs after base.Redraw, so it overwrites whatever the base wrote here; a count of 3
            // shows "3 - 6".
            _textMeshProText.text = ViewModel.Count + " - " + (ViewModel.Count * 2);
        }
    }
}
