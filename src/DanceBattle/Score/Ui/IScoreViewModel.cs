/*
 * Exposes the score as an observed integer that the UI can watch.
 */
using Utils;

namespace DanceBattle.Score.Ui
{
    public interface IScoreViewModel
    {
        ObservedValue<int> Score { get; }
    }
}
