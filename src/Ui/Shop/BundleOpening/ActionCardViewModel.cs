/*
 * Resolves an action id to its interaction definition and exposes that definition's name key and
 * icon name.
 */
using System.Linq;
using Services.CharactersInteractions;
using Services.Definitions;
using Zenject;

namespace Ui.Shop.BundleOpening
{
    public class ActionCardViewModel
    {
        [Inject] private DefinitionService _definitionService;
        private InteractionDefinition _interactionDefinition;
        private readonly string _actionId;

        public ActionCardViewModel(string actionId)
        {
            _actionId = actionId;
        }

        public string NameKey => _interactionDefinition.NameKey;

        public string SpriteName => _interactionDefinition.Icon;

        /// <summary>
        /// Zenject calls this after field injection, so NameKey and SpriteName are valid only after
        /// injection. First throws when no definition's SetId matches the id.
        /// </summary>
        [Inject]
        private void OnPostInject()
        {
            _interactionDefinition =
                _definitionService.InteractionDefinitions.First(it => it.SetId == _actionId);
        }
    }
}
