/*
 * Drives the running game through its on-screen UI to check behaviour that outlasts a single
 * session: a dropped server connection, a battle abandoned before a restart, recyclate from
 * duplicate box items spent on collections, and a quest feeding the leaderboard season. Every test
 * first checks that the shared FirstStart fixture reached the HUD, then taps objects by hierarchy
 * path with TouchScreen.Tap and polls with EngineLoop.RunUntil, which takes a condition and a
 * limit. Path segments named after handlers, such as OnCloseButtonClick, are the buttons
 * Serializer.WireHandlers names after a view's handler, and "(Clone)" segments come from Cloner's
 * naming. Two tests reset the engine loop and call Program.Start on the fixture's DataFolder to
 * see what the same account keeps.
 */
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
    /// server made again, a second start with the same account, and recyclate, which the shared start's
    /// tests need the player short of.</summary>
    public class KeptAccountTests : IClassFixture<FirstStart>
    {
        /// <summary>
        /// xUnit builds one FirstStart for the whole class and hands the same instance to each
        /// test, so the game state one test leaves behind is what the next test starts from.
        /// </summary>
        private readonly FirstStart _start;

        public KeptAccountTests(FirstStart start)
        {
            _start = start;
        }

        [Fact]
        public void ADroppedConnectionMadeAgainReloadsTheLobbiesWithThePlayerInTheirs()
        {
            Assert.True(_start.ReachedHud);
            // Services come from the scene's Zenject container, reached through the object named
            // SceneContext, so the checks can read game state directly instead of through the UI.
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            var me = main.Resolve<Services.CharacterStateService>().CharacterId;
            var lobbies = main.Resolve<Services.Lobbies.LobbyManager>();
            var locations = main.Resolve<Services.Location.LocationService>();
            // The club is loaded before the connection is cut, and the wait requires the location
            // type to read "club" with IsLoading false, so the final check has the lobby state of
            // a finished load to compare against.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the club did not load");
            // The Reinited handler is attached before the connection is cut, so a
            // re-initialisation that happens during or right after the drop is still counted.
            var reinited = false;
            lobbies.Reinited += () => reinited = true;
            // Runs the ss tool with -K to close established sockets whose destination port is
            // 8081; both output streams are redirected so they stay off the test's console, and
            // WaitForExit ensures the sockets are closed before polling starts.
            using (var drop = Process.Start(new ProcessStartInfo("ss", "-K state established dport = :8081") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
                drop.WaitForExit();
            // Passes only when the lobby manager has re-initialised and some lobby's players list
            // holds this character's id; either one alone keeps the wait going until its limit of
            // 15.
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
            // A non-null text at the find-match button's path shows the battle window was built
            // before it is tapped; the battle counts as started once an object named Player can be
            // found.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick") != null, 5), "the battle window did not open");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => Display.TryFind("Player", out _), 20), "the battle scene did not load");

            // The game is closed during the battle and started again on the same device.
            EngineLoop.Reset();
            // After EngineLoop.Reset clears the running engine, Program.Start opens the game again
            // on the fixture's data folder, so the account is the one the first start created.
            Program.Start(_start.DataFolder, "Zero");
            const string reward = "UiRoot/Popup Canvas/Reward";
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(reward + "/_congratulationTextLocalizerComponent") == "The dance battle was left unfinished.", 60), "the battle left did not show its cost");
            // The first cloned item view in the reward popup shows the rating the dropped battle
            // cost, which must read "-10".
            Assert.Equal("-10", FirstStart.Text(reward + "/_rewardSubView/_itemsContainer/_itemViewPrefab(Clone)/_textMeshProText"));
            TouchScreen.Tap(Display.Find(reward + "/OnCloseButtonClick"));

            // The name the first start gave was no rename: this session still offers one.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Profile"));
            // A non-null text at _changeNameButton is taken as the button being shown, so the
            // rename is still on offer in this second session.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Profile/_changeNameButton") != null, 5), "the second session offered no rename");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Profile/OnCloseButtonClick"));

            // The next battle, played to its end, brings Main back without the dropped one's cost.
            StartTests.PlayABattleLeftToItself();
            // Assert.False over a limit of 5: the abandoned battle's message must not appear again
            // after a battle that ran to its end.
            Assert.False(EngineLoop.RunUntil(() => FirstStart.Text(reward + "/_congratulationTextLocalizerComponent") == "The dance battle was left unfinished.", 5), "the dropped battle's cost showed again");
        }

        [Fact]
        public void DuplicatesFromBoxesTurnIntoRecyclateThatBuysAWholeCollectionAndAnItemOnASecondPress()
        {
            Assert.True(_start.ReachedHud);
            StartTests.WalkTheTour();
            const string recyclate = "UiRoot/Screen Canvas/HudDefault/_recyclateCurrencyTextMeshProText";
            const string shop = "UiRoot/Popup Canvas/Shop";
            const string opening = "UiRoot/Popup Canvas/BundleOpeningUI";
            // held is the HUD's recyclate before any box is bought; every later recyclate check is
            // an offset from it, so the test does not depend on how much an earlier test left.
            var held = int.Parse(FirstStart.Text(recyclate));

            // Three small boxes: the black jeans of the second and the third are duplicates, each turned into its price of 40.
            for (var box = 0; box < 3; box++)
            {
                TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Shop"));
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(shop + "/_shopScrollView/m_Content/_storeCardViewPrefab/OnBuyButtonClick") != null, 5), "the shop did not list its bundles");
                TouchScreen.Tap(Display.Find(shop + "/_shopScrollView/m_Content/_storeCardViewPrefab/OnBuyButtonClick"));
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/YesNoDialog/OnYesButtonClick") != null, 5), "no confirmation");
                TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/YesNoDialog/OnYesButtonClick"));
                Assert.True(EngineLoop.RunUntil(() => Display.TryFind(opening + "/_bundleOpeningAnimationPrefab(Clone)/CardsContainerRectTransform/_bundleOpenerCardContainerPrefab#2", out _), 10), "the box did not open");
                TouchScreen.Tap(Display.Find(opening + "/SkipAnimationButton"));
                TouchScreen.Tap(Display.Find(opening + "/_openAllButton"));
                // The first box gives the jeans as new, so only boxes 1 and 2 of the loop must
                // show their jeans as a duplicate worth x40.
                if (box > 0)
                    Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(opening + "/_cardsFlyInFinishContainer/_bundleOpenerCardContainerPrefab#2/_duplicateCounterTextMeshProText") == "x40", 5), "the duplicate jeans did not show as recyclate");
                TouchScreen.Tap(Display.Find(opening + "/OnCloseButtonPressed"));
                TouchScreen.Tap(Display.Find(shop + "/OnCloseButtonClick"));
            }
            // Two duplicates at 40 each: with held at 0 the HUD must read 80.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(recyclate) == (held + 80).ToString(), 5), "the duplicates' recyclate did not reach the HUD");

            // The starter set lacks its jeans, which the whole set's button buys for their 40.
            const string collection = "UiRoot/Popup Canvas/Collection";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Collections"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/CollectionsList/_scrollerDelegate/scroller/cellViewCellsPrefab/CollectionItemView0/NameText") == "Starter set", 5), "the list did not show the starter collection");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/CollectionsList/_scrollerDelegate/scroller/cellViewCellsPrefab/CollectionItemView0"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_obtainFullCollectionForRecyclateButton") != null, 5), "the starter collection was not short of an item");
            TouchScreen.Tap(Display.Find(collection + "/_obtainFullCollectionForRecyclateButton"));
            // Buying the starter set's missing jeans spends their 40, so recyclate falls from held
            // + 80 to held + 40 while the set's reward button appears.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_collectRewardButton") != null && FirstStart.Text(recyclate) == (held + 40).ToString(), 5), "the starter set was not bought whole");

            // The home set's oak table came in the first box: the set pays its bucks and the blue sofa.
            TouchScreen.Tap(Display.Find(collection + "/OnNextCollectionButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_collectionNameTextMeshProLocalizerComponent") == "Home set" && FirstStart.Text(collection + "/_collectRewardButton") != null, 5), "the home set filled from a box did not offer its reward");
            // The hard currency is read before the reward is taken; the home set must add 5 and
            // raise the blue sofa's Obtained count to 1.
            var hard = int.Parse(FirstStart.Text(FirstStart.HardCurrency));
            // The sofa item is looked up in the inventory service by type Object and the key pair
            // sofa/blue, so its Obtained value can be watched directly.
            var blueSofa = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Inventory.ItemInventoryService>()
                .GetItem(Services.StuffObtainigService.ItemType.Object, new System.Collections.Generic.KeyValuePair<string, string>("sofa", "blue"));
            TouchScreen.Tap(Display.Find(collection + "/_collectRewardButton"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.HardCurrency) == (hard + 5).ToString() && blueSofa.Obtained.Value == 1, 5), "the home set's reward was not paid");

            // The colours set's red shirt, from its item: the ways to get it ask for a second press before its 30 go.
            TouchScreen.Tap(Display.Find(collection + "/OnNextCollectionButtonClick"));
            // The colours set is recognised by its reward item showing 20, the amount the last
            // check expects in soft currency at the next start.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_rewardSubView/_itemsContainer/_itemViewPrefab(Clone)/_textMeshProText") == "20", 5), "the colours collection did not show");
            TouchScreen.Tap(Display.Find(collection + "/_obtainSelectedItemButton"));
            const string buy = "UiRoot/Popup Canvas/GetContent/_obtainersContainer/BuyForResources/OnButtonClicked";
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(buy) != null, 5), "the ways to get the shirt did not show");
            TouchScreen.Tap(Display.Find(buy));
            // The first press only shows a message asking for another, and the check right after
            // confirms recyclate is still held + 40, so nothing was spent yet.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/ContextMessages/Positive(Clone)") == "Press once more to pay in recyclate.", 5), "no second press was asked for");
            Assert.Equal((held + 40).ToString(), FirstStart.Text(recyclate));
            TouchScreen.Tap(Display.Find(buy));
            // The second press spends the shirt's 30: held + 40 becomes held + 10, and the filled
            // set offers its reward.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_collectRewardButton") != null && FirstStart.Text(recyclate) == (held + 10).ToString(), 5), "the red shirt was not bought");
            TouchScreen.Tap(Display.Find(collection + "/OnCloseButtonClick"));

            // The next start finds the colours set filled, its reward still to take.
            EngineLoop.Reset();
            Program.Start(_start.DataFolder, "Zero");
            // A non-null soft currency text marks the restarted HUD as ready; its value is read as
            // the baseline for the colours set's payment.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) != null, 60), "the game did not start again");
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Collections"));
            string colours = null;
            // The test does not fix the colours set's place in the list: the first three entries
            // are searched, and the assignment inside the condition keeps the matching path in
            // colours for the tap that follows.
            Assert.True(EngineLoop.RunUntil(() => (colours = Enumerable.Range(0, 3).Select(n => "UiRoot/Popup Canvas/CollectionsList/_scrollerDelegate/scroller/cellViewCellsPrefab/CollectionItemView" + n)
                .FirstOrDefault(item => FirstStart.Text(item + "/NameText") == "Colours set")) != null, 5), "the list did not show the colours set");
            TouchScreen.Tap(Display.Find(colours));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_collectRewardButton") != null, 5), "the filled set offered no reward at the next start");
            TouchScreen.Tap(Display.Find(collection + "/_collectRewardButton"));
            // The reward left untaken in the previous session is paid now: soft must rise by 20.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == (soft + 20).ToString(), 5), "the colours set's reward was not paid");
        }

        [Fact]
        public void TheFirstQuestDoneByItsStagesEntersTheLeaderboardWhoseSeasonPaysItsTiersOnce()
        {
            Assert.True(_start.ReachedHud);
            StartTests.WalkTheTour();
            const string board = "UiRoot/Popup Canvas/Leaderboard";
            const string quest = "UiRoot/Popup Canvas/Quests/_questView";
            // The character state service is kept so the boards' names and the coin balance can be
            // compared with the model rather than the UI.
            var me = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>();
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/LeaderBoard"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(board + "/_requirementsView/_questName") == "First steps", 5), "the requirements did not show");
            // Before the quest is done the board shows its requirements: no spinner and a button
            // that leads to the quest.
            Assert.Null(FirstStart.Text(board + "/_spinner"));
            Assert.NotNull(FirstStart.Text(board + "/_requirementsView/_questButton"));
            TouchScreen.Tap(Display.Find(board + "/_closeButton"));

            // The wardrobe opened does one stage; the other's go button takes the player to the office.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/ClothesEdit"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Wardrobe/OnCancelButtonPresed") != null, 5), "the wardrobe did not open");
            // Opening the wardrobe and cancelling it is what completes one stage, which StageSlot1
            // then shows as 1/1.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Wardrobe/OnCancelButtonPresed"));
            StartTests.OpenTheFirstQuest();
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(quest + "/StageSlot1/StageView/_counterText") == "1/1", 5), "the opened wardrobe did not do its stage");
            // StageSlot0's go button sends the player to the office; the NPC's greeting appearing
            // is taken as the visit finishing the quest.
            TouchScreen.Tap(Display.Find(quest + "/StageSlot0/StageView/_gotoButton"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/NpcDialog/_messageUiTextLocalizerComponent") == "Hi there.", 10), "the visit did not finish the quest");
            // The open quest was drawn again as its stage changed, with one view a stage.
            Assert.Single(Display.Find(quest + "/StageSlot0").GetComponentsInChildren<Ui.Quests.StageView>());
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/NpcDialog/_firstButtonsContainer/ButtonView/OnButtonClicked"));
            TouchScreen.Tap(Display.Find(quest + "/_collectRewardButton"));
            // The board is asked for once the server has the quest done.
            var quests = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Quests.QuestsManager>();
            // The reward is taken once no held quest has the id first_steps; only then is the
            // leaderboard reopened.
            Assert.True(EngineLoop.RunUntil(() => quests.Quests.All(held => held.QuestData.Def.QId != "first_steps"), 5), "the quest's reward was not taken");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Quests/OnCloseButtonPressed"));

            // Both boards now list the player, the group's by its points' tiers.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/LeaderBoard"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(board + "/_myPlayerView/_name") == me.CharacterStatsModel.Name, 5), "the global board did not list the player");
            // The colour of the tier whose section lists the player, which the season's result shows by its place.
            Color? tierColor = null, sectionColor = null;
            // Rows come in sections: a row with a LeaderboardRewardView is a tier header and sets
            // sectionColor, and the first row whose _name text equals the player's name takes that
            // colour, ??= keeping it against any later match.
            foreach (Transform row in Display.Find(board + "/_content").transform)
            {
                var tier = row.GetComponents<Ui.Leaderboard.LeaderboardRewardView>();
                if (tier.Length > 0) sectionColor = tier[0].BackgroundImage.color;
                else if (row.Find("_name")?.GetComponents<TMPro.TMP_Text>().FirstOrDefault()?.text == me.CharacterStatsModel.Name) tierColor ??= sectionColor;
            }
            Assert.NotNull(tierColor);
            TouchScreen.Tap(Display.Find(board + "/OnGroupTabClick"));
            // The group tab must show a tier of 100 points and a row for the player before the
            // board is closed.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(board + "/_content/_rewardViewPrefab(Clone)/_points") == "100" && FirstStart.Text(board + "/_myPlayerView/_name") != null, 5), "the group board did not show");
            TouchScreen.Tap(Display.Find(board + "/_closeButton"));

            // The season ends: its result pays the player's two tiers, once.
            new StartTests.OtherPlayer().Call("api/top/end_season");
            // With the season ended by the api/top/end_season call, reopening the board must show
            // the season's result panel with its reward button.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/LeaderBoard"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(board + "/_leaderboardTotal/_getRewardButton") != null, 5), "the season's result did not show");
            // The place image's colour must equal the colour of the tier section that listed the
            // player before the season ended.
            Assert.Equal(tierColor, Display.Find(board + "/_leaderboardTotal/_globaPlaceImage").GetComponents<UnityEngine.UI.Image>()[0].color);
            // paid is the sum of the numbers shown by the global and group reward views, e.g. 50
            // and 30 give 80.
            var paid = new[] { "_globalRewardSubView", "_groupRewardSubView" }
                .Sum(view => int.Parse(FirstStart.Text(board + "/_leaderboardTotal/" + view + "/_itemsContainer/_itemViewPrefab(Clone)/_textMeshProText")));
            // The balance is read from the model before the reward is taken, so the check below
            // compares against soft + paid.
            var soft = me.CharacterStatsModel.Coins;
            TouchScreen.Tap(Display.Find(board + "/_leaderboardTotal/_getRewardButton"));
            // Taking the reward closes the result panel and shows the next season's board with the
            // player's row.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(board + "/_leaderboardTotal") == null && FirstStart.Text(board + "/_myPlayerView/_name") != null, 5), "the next season's board did not follow the reward");
            Assert.True(EngineLoop.RunUntil(() => me.CharacterStatsModel.Coins == soft + paid, 5), "the tiers' coins were not paid");
            TouchScreen.Tap(Display.Find(board + "/_closeButton"));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/LeaderBoard"));
            // Assert.False over a limit of 3: reopening the board must not offer the season's
            // reward a second time.
            Assert.False(EngineLoop.RunUntil(() => FirstStart.Text(board + "/_leaderboardTotal") != null, 3), "the season's reward was offered again");
            TouchScreen.Tap(Display.Find(board + "/_closeButton"));
        }
    }
}
