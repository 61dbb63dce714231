/*
 * Gives views the score model's own observable score, so they see every change the calculator
 * makes.
 */
using Utils;

namespace DanceBattle.Score.Ui
{
    public class ScoreViewModel : IScoreViewModel
    {
        private readonly ScoreDataModel _scoreDataModel;

        public ScoreViewModel(ScoreDataModel scoreDataModel)
        {
            _scoreDataModel = scoreDataModel;
            Score = _scoreDataModel.Score;
        }

        public ObservedValue<int> Score { get; private set; }
    }
}
