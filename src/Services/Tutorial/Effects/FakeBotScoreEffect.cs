/*
 * A tutorial effect that shows a fake bot score during a dance round. The fake score comes from
 * the player's live score minus a random amount, between "random_from" and "random_to". OnEffect
 * finds the round-finished view and the bot's score view, then swaps in fake view models after
 * saving the originals. OnDestroy puts the originals back and stops ScoreFaker from following the
 * player's score.
 */
using System;
using System.Linq;
using DanceBattle.Dancers;
using DanceBattle.Score.Ui;
using DanceBattle.Signals;
using DanceBattle.Views;
using Newtonsoft.Json;
using UnityEngine;
using Utils;
using Zenject;

namespace Services.Tutorial.Effects
{
	public class FakeBotScoreEffect : AEffect
	{
		[JsonProperty("random_from")]
		private int _randomFrom;
		
		[JsonProperty("random_to")]
		private int _randomTo;

		[Inject] private PlayerDancer _playerDancer;
		[Inject] private BotDancer _botDancer;
		[Inject] private FakeRoundDataViewModel.Factory _factory;
		
		private ScoreFaker _scoreFaker;
		private RoundFinishedView _roundFinishedView;
		private ScoreView _botScoreView;
		private FakeScoreViewModel _fakeScoreViewModel;
		private FakeRoundDataViewModel _fakeRoundDataViewModel;
		private IScoreViewModel _originalBotScoreViewModel;
		private IRoundFinishedViewModel _originalRoundFinishedViewModel;

		protected override void OnEffect()
		{
			_roundFinishedView = GameObjectExtension.FindObjectsOfTypeAll<RoundFinishedView>().First();
			// The bot's score view is found by comparing each view's Score with the bot's score
			// model, and First throws if none matches.
			_botScoreView = GameObjectExtension.FindObjectsOfTypeAll<ScoreView>().First(it => it.ViewModel.Score == _botDancer.ScoreDataModel.Score);

			_scoreFaker = new ScoreFaker(_playerDancer.ScoreDataModel.Score, _randomFrom, _randomTo);
			_fakeScoreViewModel = new FakeScoreViewModel(_scoreFaker.FakeScore);
			// Both fake view models share ScoreFaker's FakeScore, so the score display and the
			// round result show the same fake bot value.
			_fakeRoundDataViewModel = _factory.Create(_playerDancer.ScoreDataModel.Score, _scoreFaker.FakeScore);

			// The originals are kept so OnDestroy can put them back exactly.
			_originalBotScoreViewModel = _botScoreView.ViewModel;
			_botScoreView.ViewModel = _fakeScoreViewModel;

			_originalRoundFinishedViewModel = _roundFinishedView.RoundFinishedViewModel;
			_roundFinishedView.RoundFinishedViewModel = _fakeRoundDataViewModel;
		}

		protected override void OnDestroy()
		{
			_botScoreView.ViewModel = _originalBotScoreViewModel;
			_roundFinishedView.RoundFinishedViewModel = _originalRoundFinishedViewModel;
			_scoreFaker.Unsubscribe();
		}
	}

	/// <summary>
	/// Round-result view model that reports the player's real score and the fake bot score. It
	/// raises Show when ShowRoundResultSignal fires and Hide when RoundFinishedSignal fires. It
	/// starts listening in its constructor, and Unsubscribe stops it.
	/// </summary>
	public class FakeRoundDataViewModel : IRoundFinishedViewModel
	{
		private readonly RoundFinishedSignal _roundFinishedSignal;
		private readonly ShowRoundResultSignal _showRoundResultSignal;
		private readonly ObservedValue<int> _playersScore;
		private readonly ObservedValue<int> _fakeBotScore;
		public FakeRoundDataViewModel(RoundFinishedSignal roundFinishedSignal, ShowRoundResultSignal showRoundResultSignal, ObservedValue<int> playersScore, ObservedValue<int> fakeBotScore)
		{
			_roundFinishedSignal = roundFinishedSignal;
			_showRoundResultSignal = showRoundResultSignal;
			_playersScore = playersScore;
			_fakeBotScore = fakeBotScore;
			Subscribe();
		}

		public event Action Show = () => { };

		public event Action Hide = () => { };

		public int PlayerScore { get { return _playersScore.Value; } }

		public int BotScore { get { return _fakeBotScore.Value; } }
		
		private void Subscribe()
		{
			_roundFinishedSignal.Listen(OnRoundFinished);
			_showRoundResultSignal.Listen(OnShowRoundResult);
		}

		private void OnShowRoundResult()
		{
			Show();
		}

		private void OnRoundFinished()
		{
			Hide();
		}
		
		public void Unsubscribe()
		{
			_roundFinishedSignal.Unlisten(OnRoundFinished);
			_showRoundResultSignal.Unlisten(OnShowRoundResult);
		}
		
		/// <summary>
		/// Zenject factory. Create takes the player's score and the fake bot score, and the
		/// container supplies the two signals.
		/// </summary>
		public class Factory : Factory<ObservedValue<int>,ObservedValue<int>,FakeRoundDataViewModel>
		{
		}
	}
	
	/// <summary>
	/// Score view model that only wraps the observable value it is given.
	/// </summary>
	public class FakeScoreViewModel : IScoreViewModel
	{
		public ObservedValue<int> Score { get; private set; }

		public FakeScoreViewModel(ObservedValue<int> score)
		{
			Score = score;
		}
	}
	
	/// <summary>
	/// Keeps a fake score that follows the player's score. It starts equal to the player's current
	/// score, and after each change it becomes the new score minus a random amount, never below 0.
	/// </summary>
	public class ScoreFaker
	{
		public ObservedValue<int> FakeScore { get; private set; }
		
		private ObservedValue<int> _playerScore;
		private readonly int _from;
		private readonly int _to;
		private readonly System.Random _random;

		public ScoreFaker(ObservedValue<int> playerScore, int from, int to)
		{
			_random = new System.Random();
			_playerScore = playerScore;
			_from = from;
			_to = to;
			FakeScore = new ObservedValue<int>(_playerScore.Value);
			_playerScore.Changed += PlayerScoreOnChanged;
			
		}

		private void PlayerScoreOnChanged(int i)
		{
			// System.Random.Next(from, to) includes from and excludes to. With a score of 50, from
			// = 5 and to = 10, the result is 41 to 45. With a score of 3, anything below 0 is
			// raised to 0.
			int fakeScore = i - _random.Next(_from,_to);
			if (fakeScore < 0)
			{
				fakeScore = 0;
			}
			
			FakeScore.Value = fakeScore;
			
		}

		public void Unsubscribe()
		{
			_playerScore.Changed -= PlayerScoreOnChanged;
		}
	}
}
