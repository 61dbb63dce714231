/*
 * Shared score state for a battle. It holds an observable score, the combo multiplier, the lower
 * border of the multiplier's tier and the complexity multiplier, plus a plain charisma multiplier.
 * Init sets all of them. ScoreCalculator then updates the score and the multipliers, and views
 * subscribe to the observable values.
 */
using System;
using Utils;

namespace DanceBattle.Score
{
    public class ScoreDataModel
    {
        public ScoreDataModel()
        {
            Score = new ObservedValue<int>();
            CurrentMulti = new ObservedValue<int>();
            CurrentMultiplayerLowerBorder = new ObservedValue<int>();
            ComplexityMulti = new ObservedValue<float>();
        }

        public ObservedValue<int> Score { get; private set; }

        public ObservedValue<int> CurrentMulti { get; private set; }

        public ObservedValue<int> CurrentMultiplayerLowerBorder { get; private set; }

        public ObservedValue<float> ComplexityMulti { get; private set; }

        public float CharismaMulti { get; private set; }

        public void Init(int initialScore, float complexityMult, int currentMult, int currentMultiplayerLowerBorder, float charismaMulti)
        {
            Score.Value = initialScore;
            CurrentMulti.Value = currentMult;
            CurrentMultiplayerLowerBorder.Value = currentMultiplayerLowerBorder;
            ComplexityMulti.Value = complexityMult;
            // A charisma value within 0.01 of zero becomes 1, so it does not zero every hit's
            // points. For example, 0 and 0.005 become 1, and 1.5 stays 1.5.
            CharismaMulti = Math.Abs(charismaMulti) < 0.01 ? 1 : charismaMulti;
        }

        public void SetMulti(int multi)
        {
            CurrentMulti.Value = multi;
        }

        public void SetCurrentMultiplayerLowerBorder(int currentMultiplayerLowerBorder)
        {
            CurrentMultiplayerLowerBorder.Value = currentMultiplayerLowerBorder;
        }

        /// <summary>
        /// Takes a whole number and stores it in the float observable.
        /// </summary>
        public void SetComplexity(int complexity)
        {
            ComplexityMulti.Value = complexity;
        }
    }
}
