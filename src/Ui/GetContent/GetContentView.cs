using System.Linq;
using Common;
using Services.StuffObtainigService;
using Ui.ActionMenu;
using Ui.Base;
using Ui.Common;
using Ui.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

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
        [SerializeField] private Button _closeButton;

        [Inject] private ButtonView.Factory _buttonViewFactory;
        [Inject] private ResourceProvider _resourceProvider;

        protected override void OnViewModelReady()
        {
            ViewModel.SetViewOptions((GetContentViewOptions) ViewOptions);
            _nameText.SetKey(ViewModel.Item.I18NKey);
            _subtitleText.SetKey(ViewModel.SubtitleKey);
            foreach (var obtainer in ViewModel.Obtainers)
            {
                // The obtainer's look, with its price as the text's argument and the obtainer's own
                // confirmation key, which asks for a second press.
                var look = _resourceProvider.ObtainersVisualizationData.First(x => x.ObtainerType == obtainer.ObtainerType).ButtonVisualizationData;
                var button = _buttonViewFactory.Create(new ButtonVisualizationData(look.BackgroundImage, look.MainTextKey,
                    obtainer.AdditionalButtonText?.Cast<object>().ToArray(), look.IconImage, look.HeaderTextKey, obtainer.PressOneMoreTimeTextKey));
                button.name = obtainer.ObtainerType.ToString();
                button.transform.SetParent(_obtainersContainer, false);

                var current = obtainer;
                button.ButtonClicked += () => ViewModel.Obtain(current);
            }

            _closeButton.onClick.AddListener(Close);
            ViewModel.CloseRequired += Close;
        }

        protected override void OnBeforeClose()
        {
            ViewModel.CloseRequired -= Close;
        }
    }
}
