using System.Collections.Generic;
using System.Linq;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Ui.GetContent
{
    /// <summary>
    /// The window for an item the player lacks: its name, why the window opened, and one button
    /// per way to get it.
    /// </summary>
    [ViewDefinition("Ui/Windows/GetContent", "getcontent")]
    public class GetContentView : AView<GetContentViewModel>, IClosable
    {
        [SerializeField] private UiTextLocalizerComponent _nameText;
        [SerializeField] private UiTextLocalizerComponent _subtitleText;
        [SerializeField] private Transform _obtainersContainer;
        [SerializeField] private Button _obtainerButtonPrefab;
        [SerializeField] private Button _closeButton;

        private readonly List<Button> _obtainerButtons = new List<Button>();

        protected override void OnViewModelReady()
        {
            ViewModel.SetViewOptions((GetContentViewOptions) ViewOptions);
            _nameText.SetKey(ViewModel.Item.I18NKey);
            _subtitleText.SetKey(ViewModel.SubtitleKey);
            foreach (var obtainer in ViewModel.Obtainers)
            {
                var button = Instantiate(_obtainerButtonPrefab, _obtainersContainer, false);
                button.name = obtainer.ObtainerType.ToString();
                var text = button.GetComponentInChildren<Text>(true);
                if (text != null)
                {
                    text.text = obtainer.ObtainerType + " " + string.Join(" ", obtainer.AdditionalButtonText ?? Enumerable.Empty<string>());
                }

                var current = obtainer;
                button.onClick.AddListener(() => ViewModel.Obtain(current));
                _obtainerButtons.Add(button);
            }

            _closeButton.onClick.AddListener(Close);
            ViewModel.CloseRequired += Close;
        }

        protected override void OnBeforeClose()
        {
            ViewModel.CloseRequired -= Close;
            _obtainerButtons.ForEach(it => it.onClick.RemoveAllListeners());
        }
    }
}
