using System.Diagnostics;
using System.Linq;
using Player;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Jobs that change the whole game's state, on a start of their own: a connection to the
    /// server made again, and a second start with the same account.</summary>
    public class KeptAccountTests : IClassFixture<FirstStart>
    {
        private readonly FirstStart _start;

        public KeptAccountTests(FirstStart start)
        {
            _start = start;
        }

        [Fact]
        public void ADroppedConnectionMadeAgainReloadsTheLobbiesWithThePlayerInTheirs()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            var me = main.Resolve<Services.CharacterStateService>().CharacterId;
            var lobbies = main.Resolve<Services.Lobbies.LobbyManager>();
            var locations = main.Resolve<Services.Location.LocationService>();
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the club did not load");
            var reinited = false;
            lobbies.Reinited += () => reinited = true;
            using (var drop = Process.Start(new ProcessStartInfo("ss", "-K state established dport = :8081") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                drop.WaitForExit();
            Assert.True(EngineLoop.RunUntil(() => reinited && lobbies.Lobbies.Any(lobby => lobby.players.Contains(me)), 15),
                "the lobbies were not loaded again with the player in theirs after the connection came back");
        }

        [Fact]
        public void ABattleLeftUnfinishedShowsTheRatingItCostAtTheNextStart()
        {
            Assert.True(_start.ReachedHud);
            // The account is kept for a player who has walked the tour.
            StartTests.WalkTheTour();

            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/DanceBattle"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick") != null, 5), "the battle window did not open");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => Display.TryFind("Player", out _), 20), "the battle scene did not load");

            // The game is closed during the battle and started again on the same device.
            EngineLoop.Reset();
            Program.Start(_start.DataFolder, "Zero");
            const string reward = "UiRoot/Popup Canvas/Reward";
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(reward + "/_congratulationTextLocalizerComponent") == "The dance battle was left unfinished.", 60), "the battle left did not show its cost");
            Assert.Equal("-10", FirstStart.Text(reward + "/_rewardSubView/_itemsContainer/_itemViewPrefab(Clone)/_textMeshProText"));
            TouchScreen.Tap(Display.Find(reward + "/OnCloseButtonClick"));
        }
    }
}
