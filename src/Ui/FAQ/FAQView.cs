/*
 * Shows the FAQ window. The view's code only binds the close button to Close once the view model
 * is ready, and removes that listener before closing, so a reopened window carries a single
 * listener.
 */
using Ui.ActionMenu;
using Ui.Base;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.FAQ
{
    /// <summary>
    /// The settings' FAQ: the document for the current locale, from Localization/TextAssets/FAQ.
    /// </summary>
    [ViewDefinition("Ui/Windows/FAQ", "faq")]
    public class FAQView : AView<FAQViewModel>, IClosable
    {
        [SerializeField] private TextMeshProLocalizedDocumentsDynamicSetter _document;
        [SerializeField] private Button _closeButton;

        protected override void OnViewModelReady()
        {
            _closeButton.onClick.AddListener(Close);
        }

        protected override void OnBeforeClose()
        {
            _closeButton.onClick.RemoveListener(Close);
        }
    }
}
