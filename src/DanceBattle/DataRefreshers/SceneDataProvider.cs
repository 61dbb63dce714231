/*
 * Loads a JSON scene config from Resources and then runs the data side of a dance battle. Init
 * asks the first-round getter for data. Its handler builds the player and bot
 * CharacterInitialData, and InitRound turns the round's samples into track data for both container
 * providers. InitRound then loads music and event sounds behind a splash screen, and when loading
 * completes it fires the init-ready signal and schedules the round. When the round-finished signal
 * fires, the last-round getter is asked for results. The handler stores them with the bot score
 * saved by InitRound and fires the battle-finished signal. Each getter handler removes its own
 * subscription before it acts.
 */
using System.Collections.Generic;
using System.Linq;
using DanceBattle.DataGetters;
using DanceBattle.DataRefreshers.Networking.Data;
using DanceBattle.DataRefreshers.Networking.Data.CharacterData;
using DanceBattle.Dancers;
using DanceBattle.MusicPlayer;
using DanceBattle.RoundResults;
using DanceBattle.RoundScheduler;
using DanceBattle.Services;
using DanceBattle.Signals;
using DanceBattle.SFX;
using DanceBattle.TimeLine.DataModel;
using DanceBattle.Tmp;
using DataGetters.LastRoundDataGetter;
using Newtonsoft.Json;
using Services;
using static Services.Network.ItemReceivedResponse;
using Services.Sound;
using Ui.LoadingScreen;
using UnityEngine;
using Utils;
using Utils.Monitoring;

namespace DanceBattle.DataRefreshers
{
    public class SceneDataProvider
    {
        private readonly InitReadySignal _initReadySignal;
        private readonly RoundScheduler.RoundScheduler _roundScheduler;
        private readonly DanceBattleMusicPlayer _danceBattleMusicPlayer;
        private readonly IFirstRoundDataGetter _firstRoundDataGetter;
        private readonly INextRoundDataGetter _nextRoundDataGetter;
        private readonly ILastRoundDataGetter _lastRoundDataGetter;
        private readonly RandomNameService _randomNameService;
        private readonly DanceBattleSettings _danceBattleSettings;
        private readonly RoundResultsDataStorage _roundResultsDataStorage;
        private readonly PlayerDancer _playerDancer;
        private readonly DanceBattleFinishedSignal _danceBattleFinishedSignal;
        private readonly ISplashScreenService _splashScreenService;
        private readonly CrossSceneCharacterDataProvider _crossSceneCharacterDataProvider;
        private readonly ISoundLoader _soundLoader;
        /// <summary>
        /// Built once in the first-round handler; InitRound writes DanceAnimations and Timing into
        /// these, so InitRound can only run after they exist.
        /// </summary>
        private CharacterInitialData _playerCharacterInitialData;
        private CharacterInitialData _botCharacterInitialData;
        private readonly SceneConfig _sceneConfig;
        /// <summary>
        /// Bot score of the round set up most recently; it is read when the results arrive, to pair
        /// with the player's score.
        /// </summary>
        private int _botScore;

        public SceneDataProvider(PlayerDancer playerDancer,
            InitReadySignal initReadySignal,
            RoundScheduler.RoundScheduler roundScheduler,
            DanceBattleMusicPlayer danceBattleMusicPlayer,
            IFirstRoundDataGetter firstRoundDataGetter,
            INextRoundDataGetter nextRoundDataGetter,
            RoundFinishedSignal roundFinishedSignal,
            RandomNameService randomNameService,
            DanceBattleSettings danceBattleSettings, RoundResultsDataStorage roundResultsDataStorage,
            ILastRoundDataGetter lastRoundDataGetter,
            DanceBattleFinishedSignal danceBattleFinishedSignal,
            ISplashScreenService splashScreenService, CrossSceneCharacterDataProvider crossSceneCharacterDataProvider, ISoundLoader soundLoader)
        {
            _lastRoundDataGetter = lastRoundDataGetter;
            _roundResultsDataStorage = roundResultsDataStorage;
            _playerDancer = playerDancer;
            _firstRoundDataGetter = firstRoundDataGetter;
            _initReadySignal = initReadySignal;
            _roundScheduler = roundScheduler;
            _danceBattleMusicPlayer = danceBattleMusicPlayer;
            _nextRoundDataGetter = nextRoundDataGetter;
            _randomNameService = randomNameService;
            _danceBattleSettings = danceBattleSettings;
            _danceBattleFinishedSignal = danceBattleFinishedSignal;
            _splashScreenService = splashScreenService;
            _crossSceneCharacterDataProvider = crossSceneCharacterDataProvider;
            _soundLoader = soundLoader;

            // On a missing asset the constructor returns here, leaving _sceneConfig and both
            // container providers null and never subscribing to the round-finished signal.
            var textAsset = Resources.Load<TextAsset>("DanceBattle/Tmp/danceScene");
            if (textAsset == null)
            {
                Debug.LogError("Failed to load config file");
                return;
            }

            _sceneConfig = JsonConvert.DeserializeObject<SceneConfig>(textAsset.text);
            PlayerCharacterContainerDataProvider = new PlayerCharacterContainerDataProvider();
            BotCharacterContainerDataProvider = new BotContainerDataProvider();

            // Subscribed for the lifetime of this object, so every fired round-finished signal
            // starts a results request.
            roundFinishedSignal.Listen(OnRoundFinished);
        }

        public PlayerCharacterContainerDataProvider PlayerCharacterContainerDataProvider { get; private set; }
        public BotContainerDataProvider BotCharacterContainerDataProvider { get; private set; }

        private void OnRoundFinished()
        {
            // Paired with TurnVsync(false) in the loading-complete callback of InitRound.
            TurnVsync(true);

            // The handler removes itself when it runs, so each finished round holds one
            // subscription to the getter.
            _lastRoundDataGetter.Data += LastRoundDataGetterOnData;
            // The Data handler is attached before SetParams, so a result raised inside SetParams
            // is still received.
            _lastRoundDataGetter.SetParams(_playerDancer.Input, _playerDancer.Scores);
        }

        private void LastRoundDataGetterOnData(BattleResultsData battleResultsData)
        {
            _lastRoundDataGetter.Data -= LastRoundDataGetterOnData;
            // The bot score comes from the data of the current round.
            _roundResultsDataStorage.AddRoundResult(new RoundResultData(battleResultsData.PlayerScore, _botScore));
            // The result is stored before the signal fires, so listeners already find this round
            // in the storage.
            _danceBattleFinishedSignal.Fire(battleResultsData);
        }

        private void NextRoundDataGetterOnData(Networking.Data.RoundData.RoundData roundData)
        {
            _nextRoundDataGetter.Data -= NextRoundDataGetterOnData;
            InitRound(roundData);
        }

        public void Init()
        {
            // Same order as for the last-round getter: subscribe first, then start the request.
            _firstRoundDataGetter.Data += FirstRoundDataGetterOnDataReceived;
            _firstRoundDataGetter.SetParams();
        }

        private void FirstRoundDataGetterOnDataReceived(FirstRoundData firstRoundData)
        {
            _botScore = firstRoundData.RoundData.BotScore;
            _firstRoundDataGetter.Data -= FirstRoundDataGetterOnDataReceived;

            // Body parts map to Bodypart items and clothes to Subject items, body first. For
            // example, 2 body parts and 3 clothes give 5 ids in that order.
            IEnumerable<ItemId> GetItemIds(CharacterData x)
            {
                return x.Body.Select(it => new ItemId(global::Services.StuffObtainigService.ItemType.Bodypart, it.ItemId, it.Pattern)).
                    Concat(x.Clothes.Select(it => new ItemId(global::Services.StuffObtainigService.ItemType.Subject, it.ItemId, it.Pattern)));
            }
            
            _playerCharacterInitialData = new CharacterInitialData(
                GetItemIds(firstRoundData.DanceBattleParticipantsData.PlayerCharacterData).ToList(),
                firstRoundData.DanceBattleParticipantsData.PlayerCharacterData.CharacterGender,
                firstRoundData.DanceBattleParticipantsData.Complicity,_sceneConfig.ErrorAnimation,
                firstRoundData.DanceBattleParticipantsData.PlayerCharacterData.Name,
                firstRoundData.DanceBattleParticipantsData.PlayerCharacterData.Level,
                firstRoundData.RoundData.PlayerCharismaMultipier);

            // Mirrors the player's data, including the shared Complicity and error animation, but
            // the bot's name is drawn at random by its gender instead of using the name sent.
            _botCharacterInitialData = new CharacterInitialData(
                GetItemIds(firstRoundData.DanceBattleParticipantsData.BotCharacterData).ToList(),
                firstRoundData.DanceBattleParticipantsData.BotCharacterData.CharacterGender,
                firstRoundData.DanceBattleParticipantsData.Complicity,_sceneConfig.ErrorAnimation,
                _randomNameService.GetRandomName(firstRoundData.DanceBattleParticipantsData.BotCharacterData.CharacterGender),
                firstRoundData.DanceBattleParticipantsData.BotCharacterData.Level,
                firstRoundData.RoundData.BotCharismaMultipier);

            InitRound(firstRoundData.RoundData);
        }

        private void InitRound(Networking.Data.RoundData.RoundData roundData)
        {
            _botScore = roundData.BotScore;
            // Points are joined in sample order. Samples holding 3 and 2 points give one list of
            // 5.
            var danceActionPoint = new List<DanceActionPointData>();

            //Берем все точки длительность которых в совокупности равны длительности музыки
            foreach (var sampleData in roundData.SampleData)
            {
                danceActionPoint = danceActionPoint.Concat(sampleData.Timeline).ToList();
            }

            // One two-element list per sample, [SampleId, TailId]; the query is lazy and only runs
            // at the ToList in the TrackData call.
            var animations = roundData.SampleData.Select(sampleData =>
            {
                var tempList = new List<string>();
                tempList.Add(sampleData.SampleId);
                tempList.Add(sampleData.TailId);
                return tempList;
            });

            // Totals are later divided by 1000 for the scheduler. Samples of 4000 (type A), 8000
            // (another type) and 2000 (type E) give duration 14000, intro 4000 and ending 2000,
            // which are scheduled as 14, 4 and 2.
            var duration = roundData.SampleData.Sum(x => x.Duration);
            var introductionDuration = roundData.SampleData.Where(x => x.Type == SampleType.A).Sum((x => x.Duration));
            var endingDuration = roundData.SampleData.Where(x => x.Type == SampleType.E).Sum((x => x.Duration));

            var timing = roundData.SampleData.Select(x => x.Duration).ToList();
            // Copied from the config each round, before the completion callback reads them back
            // for Schedule.
            _danceBattleSettings.StartPeriod = _sceneConfig.BeforeStartPeriod;
            _danceBattleSettings.EndPeriod = _sceneConfig.AfterEndPeriod;
            _danceBattleSettings.BeforeRoundPause = _sceneConfig.BeforeRoundPause;

            var trackData = new TrackData(
                duration, timing,
                danceActionPoint, animations.ToList(), _sceneConfig.VisibleTimeLinePart, _sceneConfig.CrosshairPosition, _sceneConfig.Delta);

            var danceAnimations = new List<List<string>>();
            foreach (var sampleData in roundData.SampleData)
            {
                var tempList = new List<string>();
                tempList.AddRange(sampleData.Animations);
                danceAnimations.Add(tempList);
            }

            // Player and bot receive the same list instances, so a change made through one is seen
            // by the other.
            _playerCharacterInitialData.DanceAnimations = _botCharacterInitialData.DanceAnimations = danceAnimations;
            _playerCharacterInitialData.Timing = _botCharacterInitialData.Timing = timing;

            PlayerCharacterContainerDataProvider.SetData(trackData, _playerCharacterInitialData,
                _sceneConfig.FailSound);

            BotCharacterContainerDataProvider.SetData(trackData, _botCharacterInitialData,
                roundData.BotInputEvents);

            var futures = _danceBattleMusicPlayer.Init(trackData.DanceMusic);

            var audioClipLoader = new AudioClipLoader(_soundLoader, SoundType.DanceSounds);

            // The SFX config is loaded and parsed again on every round.
            var asset = Resources.Load<TextAsset>("DanceBattle/SfxConfig");
            var sfxConfig = JsonConvert.DeserializeObject<SFXConfig>(asset.text);

            // Flattens the event sound names of all listeners into one list; names repeated across
            // listeners stay repeated.
            var eventSoundNames = sfxConfig.Listeners.SelectMany(x => x.EventSounds.Values).ToList();

            var loadingMonitorList = new Dictionary<AProcessMonitor, int>
            {
                {new AudioListMonitor(futures), 5},
                {new AudioListMonitor(audioClipLoader.CreateMusicList(eventSoundNames)), 1}
            };

            var loadingMonitors = new MultiMonitor(loadingMonitorList);

            // The splash gets the monitors before Start, so it follows them from the beginning.
            _splashScreenService.ShowSplash(loadingMonitors, false);
            // Completed is attached before Start, so a completion raised during Start is not
            // missed.
            loadingMonitors.Completed += _ =>
            {
                TurnVsync(false);
                _initReadySignal.Fire();
                _roundScheduler.Schedule(_danceBattleSettings.BeforeRoundPause, introductionDuration / 1000f,
                    endingDuration / 1000f,
                    duration / 1000f, _danceBattleSettings.StartPeriod, _danceBattleSettings.EndPeriod);
            };
            loadingMonitors.Start();
        }

        private void TurnVsync(bool on)
        {
            // The flag is inverted on Android: TurnVsync(true) sets vSyncCount to 0 there and to 1
            // on other platforms.
            if (Application.platform == RuntimePlatform.Android)
                on = !on;
            QualitySettings.vSyncCount = !on ? 0 : 1;
        }
    }
}
