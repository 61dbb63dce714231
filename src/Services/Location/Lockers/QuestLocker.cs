/*
 * Locks a location until the quest named by the JSON "quest" id is passed. Notice and message both
 * receive the quest's translated title, and Icon looks up its sprite; all three read the quest's
 * locker data on each access. After injection it listens for passed quests and raises Avoided when
 * the passed quest has this id.
 */
using Assets.Scripts.Services;
using Newtonsoft.Json;
using Services.Localization;
using Services.Quests;
using UnityEngine;
using Zenject;

namespace Services.Location.Lockers
{
    public class QuestLocker : ALocationLocker
    {
        [Inject]
        private QuestsManager _questsManager;

        [Inject]
        private ILocalizationService _localizationService;

        [JsonProperty("quest")]
        public string QuestId { get; private set; }

        public override object[] NoticeObjects
        {
            get
            {
                return new object[]
                {
                    _localizationService.Translate(_questsManager.GetQuestLockerData(QuestId).Title)
                };
            }
        }

        public override object[] MessageObjects
        {
            get
            {
                return new object[]
                {
                    _localizationService.Translate(_questsManager.GetQuestLockerData(QuestId).Title)
                };
            }
        }

        public Sprite Icon
        {
            get { return ImageManager.GetSprite(ImageManager.SpriteType.QuestIcons, _questsManager.GetQuestLockerData(QuestId).Icon); }
        }

        public override bool IsAvaliable
        {
            get { return _questsManager.IsQuestPassed(QuestId); }
        }

        [Inject]
        private void OnPostInject()
        {
            _questsManager.QuestPassed += QuestsManagerOnQuestPassed;
        }

        private void QuestsManagerOnQuestPassed(Quest quest)
        {
            // Other quests are ignored; the match is on the id in the quest's definition.
            if (quest.QuestData.Def.QId == QuestId)
            {
                InvokeAvoidedEvent();
            }
        }

        public override void Clear()
        {
            // Must be called to stop listening to the quest manager.
            _questsManager.QuestPassed -= QuestsManagerOnQuestPassed;
        }
    }
}
