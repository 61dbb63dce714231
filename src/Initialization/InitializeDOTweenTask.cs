/*
 * Initialization step that initializes DOTween with tween recycling turned off and completes right
 * away.
 */
using DG.Tweening;
using Utils.Task;

namespace Initialization
{
    class InitializeDOTweenTask : InitializeTask
    {
        protected override void OnStart()
        {
            DOTween.Init(recycleAllByDefault: false, logBehaviour: null, useSafeMode: null);
            InvokeCompleted();
        }
    }
}
