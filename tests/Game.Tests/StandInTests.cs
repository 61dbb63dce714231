using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Map.Objects.Characters;
using Scripts.Ui;
using Services.Network;
using Services.Network.Responses;
using Ui.LoadingUI_Welcome;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils.Network;
using Xunit;
using Zenject;

namespace Game.Tests
{
    public class StandInTests
    {
        public StandInTests()
        {
            EngineLoop.Reset();
            EngineLoop.FixedStep = null;
        }

        [Fact]
        public void UrlLoaderPostsTheFormAndReadsTheEnvelope()
        {
            var port = FreePort();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var served = Task.Run(() =>
            {
                var context = listener.GetContext();
                var body = new StreamReader(context.Request.InputStream).ReadToEnd();
                var answer = Encoding.UTF8.GetBytes("{\"error\":null,\"result\":{\"ok\":true}}");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                return context.Request.HttpMethod + " " + body;
            });

            var request = new UrlRequest($"http://127.0.0.1:{port}/api/character/name", UrlRequestMethod.POST);
            request.AddField("name", "Anna Lee");
            var loader = new UrlLoader<OkResponse>();
            var completed = false;
            loader.Completed += _ => completed = true;
            loader.Load(request);

            Assert.True(EngineLoop.RunUntil(() => completed, 10));
            Assert.False(loader.Response.HasError);
            Assert.True(loader.Response.result.Ok);
            Assert.Equal("POST name=Anna+Lee", served.Result);
        }

        [Fact]
        public void TwoTapsWithinTheIntervalAreADoubleTapAndSlowTapsAreSingles()
        {
            var trigger = new GameObject("avatar").AddComponent<DoubleTapEventTrigger>();
            int singles = 0, doubles = 0;
            trigger.SingleTap.AddListener(() => singles++);
            trigger.DoubleTap.AddListener(() => doubles++);
            EngineLoop.RunFrame();

            TouchScreen.Tap(trigger.gameObject);
            TouchScreen.Tap(trigger.gameObject);
            Assert.Equal((1, 1), (singles, doubles));

            TouchScreen.Tap(trigger.gameObject);
            EngineLoop.RunFor(trigger.TimeInterval + 0.2f);
            TouchScreen.Tap(trigger.gameObject);
            Assert.Equal((3, 1), (singles, doubles));
        }

        [Fact]
        public void GameSignalReachesItsListenerUntilItIsRemoved()
        {
            var signal = new CharacterInitialDataReadySignal();
            var received = 0;
            System.Action<CharacterInitialData> listener = _ => received++;
            signal += listener;
            signal.Fire(new CharacterInitialData(CharacterGender.Female, "casual_f"));
            signal -= listener;
            signal.Fire(new CharacterInitialData(CharacterGender.Male, "casual_m"));
            Assert.Equal(1, received);
        }

        [Fact]
        public void MissingBindingFailsWithItsName()
        {
            var container = new DiContainer();
            var error = Assert.Throws<ZenjectException>(() => container.Resolve<INetworkService>());
            Assert.Contains(nameof(INetworkService), error.Message);
        }

        [Fact]
        public void NonLazyGameServiceIsBuiltAndInitializedAtInstall()
        {
            var data = Path.Combine(Path.GetTempPath(), "game-session-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            Application.persistentDataPath = data;
            var container = new DiContainer();
            container.Bind<Services.Filesystem.FilesystemService>().AsSingle();
            container.BindInterfacesAndSelfTo<Installers.GameSessionInfo>().AsSingle().NonLazy();

            container.ResolveRoots();

            Assert.Contains("\"session_count\":1", File.ReadAllText(Path.Combine(data, "SessionsData")));
        }

        [Fact]
        public void WelcomeDancerQueuesNewAnimationsEachTimeItsQueueCompletes()
        {
            var dancer = new GameObject("dancer");
            dancer.SetActive(false);
            var skeleton = dancer.AddComponent<Spine.Unity.SkeletonAnimation>();
            skeleton.skeletonDataAsset = Resources.Load<Spine.Unity.SkeletonDataAsset>("Skeletons/girl_sw/skeleton_woman_SW_SkeletonData");
            var animations = dancer.AddComponent<CharacterWelcomeAnimationComponent>();
            typeof(CharacterWelcomeAnimationComponent).GetField("_animationList", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(animations, new System.Collections.Generic.List<string> { "idle", "wave" });
            var completed = 0;
            dancer.SetActive(true);
            skeleton.state.Complete += _ => completed++;

            // Each animation lasts 1.5 s; without the game's handler the track would be empty after 3 s.
            EngineLoop.FixedStep = 0.1f;
            EngineLoop.RunFor(4.5f);
            Assert.True(completed >= 2);
            Assert.NotNull(skeleton.state.GetCurrent(0));
        }

        [Fact]
        public void TimelineScrollerShowsTheCellsThatFitAndRecyclesThemOnScroll()
        {
            var scrollerObject = new GameObject("TimeLine", typeof(RectTransform));
            ((RectTransform)scrollerObject.transform).sizeDelta = new Vector2(300, 100);
            var scroller = scrollerObject.AddComponent<EnhancedUI.EnhancedScroller.EnhancedScroller>();
            scroller.scrollDirection = EnhancedUI.EnhancedScroller.EnhancedScroller.ScrollDirectionEnum.Horizontal;
            var timeline = scrollerObject.AddComponent<DanceBattle.TimeLine.Ui.TimeLine.TimeLineBackScrollerDelegate>();
            timeline.Scroller = scroller;
            timeline.DanceActionPointSecondView = new GameObject("Second", typeof(RectTransform)).AddComponent<EnhancedUI.EnhancedScroller.EnhancedScrollerCellView>();
            var items = new System.Collections.Generic.List<DanceBattle.TimeLine.Ui.DanceActionPointButton.ATimeLineItemViewModel>();
            for (var i = 0; i < 10; i++) items.Add(new DanceBattle.TimeLine.Ui.DanceActionPointButton.EmptySpaceViewModel { Width = 100 });
            var shown = new System.Collections.Generic.List<int>();
            var recycled = new System.Collections.Generic.List<int>();
            EngineLoop.RunFrame();

            timeline.Init(items);
            scroller.cellViewVisibilityChanged += cell => { if (cell.active) shown.Add(cell.dataIndex); };
            scroller.cellViewWillRecycle += cell => recycled.Add(cell.dataIndex);
            timeline.ReloadData(items);
            Assert.Equal(new[] { 0, 1, 2 }, shown);

            scroller.ScrollPosition = 500;
            Assert.Equal(new[] { 0, 1, 2 }, recycled);
            Assert.Contains(5, shown);
        }

        private static int FreePort()
        {
            var socket = new TcpListener(IPAddress.Loopback, 0);
            socket.Start();
            var port = ((IPEndPoint)socket.LocalEndpoint).Port;
            socket.Stop();
            return port;
        }
    }
}
