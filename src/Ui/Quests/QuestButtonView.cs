/*
 * A selector button for one quest that shows the quest's icon and a "new" marker while the quest
 * is unviewed and the button is not selected. The quest arrives through the injected SetQuest,
 * which the nested Factory supplies. The button then listens for viewed-count changes until it is
 * destroyed.
 */
using Services.Quests.Data;
using Ui.Utils.ASelector;
using UnityEngine;
using Zenject;

namespace Ui.Quests
{
    public class QuestButtonView : ASelectorButton<Services.Quests.Quest>
    {
        [SerializeField] private UnityEngine.UI.Image _image;
        [SerializeField] private GameObject _newLable;
        #region Inject
        [Inject] private Assets.Scripts.Services.ImageManager _imageManager;
        [Inject] private Services.Quests.QuestViewedService _questViewedService;
        #endregion
        [Inject]
        public void SetQuest(Services.Quests.Quest quest)
        {
            Value = quest;
            Sprite sprite = _imageManager.GetSprite(Assets.Scripts.Services.ImageManager.SpriteType.QuestIcons,
                quest.QuestData.Def.Icon);
            // When no sprite is found, the image keeps whatever sprite the prefab already had.
            if (sprite != null)
            {
                _image.sprite = sprite;
            }

            UpdateNewLable();
            _questViewedService.CountChanged += UpdateNewLable;
        }

        private void UpdateNewLable()
        {
            // The marker shows only when the quest has not been viewed and this button is not
            // selected.
            _newLable.SetActive(!_questViewedService.IsQuestViewed(Value.QuestData.Def.QId) && !Selected);
        }

        private void OnDestroy()
        {
            _questViewedService.CountChanged -= UpdateNewLable;
        }

        /// <summary>
        /// A Zenject factory: Create(quest) instantiates a button and passes the quest to the
        /// [Inject] method SetQuest.
        /// </summary>
        public class Factory : PlaceholderFactory<Services.Quests.Quest, QuestButtonView>
        {
        }
    }
}
