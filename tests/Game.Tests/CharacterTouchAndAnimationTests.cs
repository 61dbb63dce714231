/*
 * Tests a trigger that tells single taps from double taps, and a welcome dancer that keeps its
 * Spine animation track filled. Both tests drive the engine loop by hand, frame by frame. The
 * constructor resets the static EngineLoop and clears its fixed step before each test. The
 * assembly attribute turns off parallel runs, so two tests never step the shared loop at once.
 */
using Scripts.Ui;
using Ui.LoadingUI_Welcome;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class CharacterTouchAndAnimationTests
    {
        public CharacterTouchAndAnimationTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = null;
        }

        [Fact]
        public void TwoTapsWithinTheIntervalAreADoubleTapAndSlowTapsAreSingles()
        {
            var trigger = new GameObject("avatar").AddComponent<DoubleTapEventTrigger>();
            int singles = 0, doubles = 0;
            trigger.SingleTap.AddListener(() => singles++);
            trigger.DoubleTap.AddListener(() => doubles++);
            // One frame is run before any tap, so the new component has had its first frame by
            // then.
            EngineLoop.RunFrame();

            TouchScreen.Tap(trigger.gameObject);
            TouchScreen.Tap(trigger.gameObject);
            // The first tap fires SingleTap at once, and the second, inside TimeInterval, fires
            // only DoubleTap, giving (1, 1).
            Assert.Equal((1, 1), (singles, doubles));

            TouchScreen.Tap(trigger.gameObject);
            // The third tap follows a finished pair, so it is a single (2, 1); waiting 0.2 past
            // TimeInterval makes the fourth a single as well, giving (3, 1).
            EngineLoop.RunFor(trigger.TimeInterval + 0.2f);
            TouchScreen.Tap(trigger.gameObject);
            Assert.Equal((3, 1), (singles, doubles));
        }

        [Fact]
        public void WelcomeDancerQueuesNewAnimationsEachTimeItsQueueCompletes()
        {
            var dancer = new GameObject("dancer");
            // The object stays inactive while the skeleton asset and the private list are set, so
            // the components only start once both are in place.
            dancer.SetActive(false);
            var skeleton = dancer.AddComponent<Spine.Unity.SkeletonAnimation>();
            skeleton.skeletonDataAsset = Resources.Load<Spine.Unity.SkeletonDataAsset>("Skeletons/girl_sw/skeleton_woman_SW_SkeletonData");
            var animations = dancer.AddComponent<CharacterWelcomeAnimationComponent>();
            typeof(CharacterWelcomeAnimationComponent).GetField("_animationList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(animations, new System.Collections.Generic.List<string> { "idle", "wave" });
            var completed = 0;
            dancer.SetActive(true);
            // The counter is attached after activation, so it sees only completions from stepping
            // the loop.
            skeleton.state.Complete += _ => completed++;

            // Each animation lasts 1.5 s; without the game's handler the track would be empty after 3 s.
            EngineLoop.FixedStep = 0.1f;
            EngineLoop.RunFor(4.5f);
            // At least two completions plus a non-empty track 0 after 4.5 s mean that more
            // animations were queued beyond the first two.
            Assert.True(completed >= 2);
            Assert.NotNull(skeleton.state.GetCurrent(0));
        }

    }
}
