using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services;
using Services.Network.Responses.Base;
using Assets.Scripts.Ui;
using Map.Objects.Characters;
using ModestTree;
using Services;
using Services.Events;
using Services.Location;
using Services.Quests;
using Services.Stats;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Ui.Department;
using Ui.Utils;
using Zenject;
using SocketEventsData = Services.Quests.SocketEventsData;

namespace Ui.Quests
{
  /// <summary>
  /// Компонент вью окна с заданием.
  /// </summary>
  public class QuestView : MonoBehaviour
  {
    #region Fields

    /// <summary>
    /// Компонент вью с наградами за основные задания.
    /// </summary>
    [SerializeField]
    private RewardSubView _mainTasksRewardItemsContainer;

    /// <summary>
    /// Компонент вью с наградами за дополнительные задания.
    /// </summary>
    [SerializeField]
    private RewardSubView _optionalTasksRewardItemsContainer;

    /// <summary>
    /// Компонент локализации текста заголовка.
    /// </summary>
    [SerializeField]
    private UiTextLocalizerComponent _titleTextLocalizerComponent;

    /// <summary>
    /// Компонент локализации текста описания.
    /// </summary>
    [SerializeField]
    private UiTextLocalizerComponent _descriptionText;

    /// <summary>
    /// Компонент изображения персонажа.
    /// </summary>
    [SerializeField]
    private Image _npcImage;

    /// <summary>
    /// Ссылка на таймбар.
    /// </summary>
    [SerializeField]
    private TimeBarView _timeBarView;

    /// <summary>
    /// Список слотов для вью заданий.
    /// </summary>
    [SerializeField]
    private List<GameObject> _stageSlots;

    /// <summary>
    /// Список бэков для пустых слотов.
    /// </summary>
    [SerializeField]
    private List<GameObject> _emptyTaskSlotBackgrounds;

    /// <summary>
    /// Компонент вью кнопки сбора награды.
    /// </summary>
    [SerializeField]
    private Button _collectRewardButton;

    /// <summary>
    /// Компонент изображения кнопки.
    /// </summary>
    [SerializeField]
    private Image _collectButtonImage;

    /// <summary>
    /// Спрайт пройденного статуса.
    /// </summary>
    [SerializeField]
    private Sprite _collectButtonPassedSprite;

    /// <summary>
    /// Спрайт проваленного статуса.
    /// </summary>
    [SerializeField]
    private Sprite _collectButtonFailedSprite;

    /// <summary>
    /// Компонент локализации текста кнопки.
    /// </summary>
    [SerializeField]
    private UiTextLocalizerComponent _collectButtonText;

    /// <summary>
    /// Фабрика для создания экземпляров класса <see cref="StageView"/>
    /// </summary>
    [Inject]
    private StageView.Factory _stageViewFactory;
    
    /// <summary>
    /// Менеджер изображений с картинками.
    /// </summary>
    [Inject]
    private ImageManager _imageManager;

    /// <summary>
    /// Сервис состояний персонажа.
    /// </summary>
    [Inject]
    private CharacterStateService _characterStateService;

    /// <summary>
    /// Ссервис просмотренных квестов.
    /// </summary>
    [Inject]
    private QuestViewedService _questViewedService;

    /// <summary>
    /// Менеджер эвентов.
    /// </summary>
    [Inject]
    private EventManager _eventManager;

    /// <summary>
    /// Ссылка на стат сервис.
    /// </summary>
    [Inject]
    private StatService _statService;

    /// <summary>
    /// Этот квест.
    /// </summary>
    private Quest _quest;

    /// <summary>
    /// Вьюхи первних отображаемых заданий.
    /// </summary>
    private readonly List<StageView> _stageViews = new List<StageView>();
    #endregion

    /// <summary>
    /// Заполняет вью данными квеста.
    /// </summary>
    /// <param name="quest">Модель квеста</param>
    public void SetQuest(Quest quest)
    {
      // Unsubscribes from any previous quest and destroys its stage views first, so reusing this
      // view for another quest leaves no stale handlers or duplicate stage views.
      Clear();

      _quest = quest;
      _quest.DataChanged += Redraw;
      // Marking the quest as viewed happens on every call, including repeated calls for the same
      // quest.
      _questViewedService.SetQuestViewed(_quest.QuestData.Def.QId);

      // The initial draw is done by hand because DataChanged only fires on later changes; the null
      // argument is ignored by Redraw.
      Redraw(null);
    }

    /// <summary>
    /// Отписывается от квеста и удаляет вью заданий.
    /// </summary>
    private void Clear()
    {
      if (_quest != null)
      {
        _quest.DataChanged -= Redraw;
      }

      // Only views created by this component are destroyed; the slot objects and empty backgrounds
      // stay in the prefab and are reused.
      _stageViews.ForEach(it =>
      {
        Destroy(it.gameObject);
      });

      _stageViews.Clear();
    }

    /// <summary>
    /// Обновление всех данных квеста.
    /// </summary>
    /// <param name="a">Не пригождается.</param>
    private void Redraw(Quest a)
    {
      _titleTextLocalizerComponent.SetKey(_quest.QuestData.Def.Title);

      string loclKay;

      // Any status other than Active, Success or Failed throws here, before any view state is
      // changed.
      switch (_quest.QuestData.Status)
      {
        case SocketEventsData.Status.Active:
          loclKay = _quest.QuestData.Def.Descriptoion;
          break;
        case SocketEventsData.Status.Success:
          loclKay = _quest.QuestData.Def.PassedDescriptoion;
          break;
        case SocketEventsData.Status.Failed:
          loclKay = _quest.QuestData.Def.FailedDescriptoion;
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      // The NPC picture depends on the character's gender: the male image for Male, the female
      // image for every other value.
      _npcImage.sprite = _imageManager.GetSprite(ImageManager.SpriteType.NpcImages,
                              _characterStateService.CharacterStatsModel.Gender == CharacterGender.Male
                              ? _quest.QuestData.Def.NpcImageMale
                              : _quest.QuestData.Def.NpcImageFemale);

      // A quest's own duration takes priority over the event timer; if StartTime is still
      // DateTime.MinValue the bar is shown but keeps its previous model.
      if (_quest.QuestData.Def.Duration != null)
      {
        _timeBarView.gameObject.SetActive(true);
        if (_quest.QuestData.StartTime != DateTime.MinValue)
        {
          _timeBarView.SetViewModel(new TimeBarViewModel(_quest.QuestData.StartTime, _quest.QuestData.Def.Duration.Value, false, false));
        }
      }
      else if (_quest.QuestData.EventId.HasValue && _quest.QuestData.Status == SocketEventsData.Status.Active && _eventManager.CurrentEvent != null)
      {
        _timeBarView.gameObject.SetActive(true);
        // The bar start is reconstructed as event end minus duration, e.g. end_ts 10000 and
        // duration 60 minutes gives a start of 10000 - 3600 = 6400 seconds.
        _timeBarView.SetViewModel(new TimeBarViewModel(DateTimeExtension.ToDateTime((double)_eventManager.CurrentEvent.end_ts - TimeSpan.FromMinutes(_eventManager.CurrentEvent.duration).TotalSeconds), TimeSpan.FromMinutes(_eventManager.CurrentEvent.duration), true, false));
      } 
      else
      {
        _timeBarView.gameObject.SetActive(false);
      }
    
      // All empty backgrounds are first shown, then hidden only for slots that receive a stage, so
      // slots beyond the stage count keep their background.
      _emptyTaskSlotBackgrounds.ForEach(it => it.SetActive(true));

      // There must be at least as many slots as stages; the empty-background list is indexed with
      // the same index and must be at least as long.
      if (_stageSlots.Count < _quest.Stages.Count)
      {
        throw new ArgumentOutOfRangeException("Not enought slots");
      }

      // A redraw fired by DataChanged replaces the stage views drawn before.
      _stageViews.ForEach(it => Destroy(it.gameObject));
      _stageViews.Clear();

      for (int i = 0; i < _quest.Stages.Count; i++)
      {
        var stageView = _stageViewFactory.Create(_quest.Stages[i]);
        stageView.transform.SetParent(_stageSlots[i].transform, false);

        _emptyTaskSlotBackgrounds[i].SetActive(false);
        _stageViews.Add(stageView);
      }
    
      _mainTasksRewardItemsContainer.Show(_quest.Rewards.Fixed);
      _optionalTasksRewardItemsContainer.Show(_quest.Rewards.Optional);
      // The optional reward block is hidden when there are no optional rewards, although its
      // content is still set above.
      _optionalTasksRewardItemsContainer.gameObject.SetActive(_quest.Rewards.Optional.IsEmpty == false);

      bool questInInactiveState = _quest.QuestData.Status != SocketEventsData.Status.Active;

      // The collect button only appears once the quest has finished, whether it succeeded or
      // failed.
      _collectRewardButton.gameObject.SetActive(questInInactiveState);
    
      switch (_quest.QuestData.Status)
      {
        case SocketEventsData.Status.Success:
          _descriptionText.SetKey("quests_caption_complete");
          _collectButtonText.SetKey("quests_button_complete");
          _collectButtonImage.sprite = _collectButtonPassedSprite;
          break;
        case SocketEventsData.Status.Failed:
          _descriptionText.SetKey("quests_caption_failed");
          _collectButtonText.SetKey("quests_button_failed");
          _collectButtonImage.sprite = _collectButtonFailedSprite;
          break;
        case SocketEventsData.Status.Active:
          // For an active quest the description key chosen by the first switch is used; finished
          // quests use fixed caption keys instead.
          _descriptionText.SetKey(loclKay);
          break;
      }
    }

    /// <summary>
    /// Срабатывает по клику кнопки.
    /// </summary>
    public void CollectReward()
    {
      _statService.TrackButtonClicked("quests", Buttons.QuestCollect);

      // The status is read after CollectReward, so the reward animations depend on the quest
      // status at that point.
      _quest.CollectReward();

      if (_quest.QuestData.Status == SocketEventsData.Status.Success)
      {
        _mainTasksRewardItemsContainer.CollectReward();

        // Optional rewards are collected only if there is at least one optional stage and every
        // optional stage succeeded.
        var optionalStageList = _quest.QuestData.StagesData.Where(stageData => stageData.Def.Optional).ToList();
        
        if (optionalStageList.Count != 0)
        {
          if (optionalStageList.All(stageData => stageData.Status == SocketEventsData.Status.Success))
          {
            _optionalTasksRewardItemsContainer.CollectReward();
          }  
        }
      }
    }

    /// <summary>
    /// Срабатывает по уничтожению окна.
    /// </summary>
    private void OnDestroy()
    {
      // Releases the DataChanged subscription so the quest does not keep calling into a destroyed
      // view.
      Clear();
    }
  }
}
