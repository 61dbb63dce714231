/*
 * End-to-end tests that boot the game in the same process and drive it the way a player would,
 * through EngineLoop frames, TouchScreen input and Display lookups by hierarchy path. GameServer
 * locates the repository's stub folder and runs its ensure script so a local server answers before
 * any game starts. FirstStart is an xUnit class fixture: its constructor plays one first start
 * from the Zero scene through the welcome screen to the Main scene's HUD and records what it saw,
 * and MaleFirstStart does the same with a gender picked. Each test class gets one fixture
 * instance, so all StartTests facts share a single game session and server account in whatever
 * order xUnit runs them. Most facts therefore close the windows they open and return home, and
 * helpers such as WalkTheTour check state first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Player;
using Services.Network;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils.Network;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Starts the server stand-in when nothing answers, as .ci/run and the README do.</summary>
    public static class GameServer
    {
        /// <summary>
        /// Found by walking up from the test binaries' folder to the first ancestor that holds
        /// Game.sln, so it works from any build output depth. If no ancestor has the solution,
        /// GetDirectoryName ends at null and Path.Combine throws.
        /// </summary>
        public static string Folder
        {
            get
            {
                // AppContext.BaseDirectory is the folder the test assembly runs from, e.g. a
                // bin/Debug subfolder several levels below the solution.
                var root = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "Game.sln"))) root = Path.GetDirectoryName(root);
                // The stub server's scripts and its collected event log both live under this
                // folder.
                return Path.Combine(root, "stubs", "GameServer");
            }
        }

        /// <summary>What the event log's collector stand-in has received.</summary>
        public static string EventLog => Path.Combine(Folder, "event-log.txt");

        /// <summary>
        /// Blocks until the ensure script exits and turns a non-zero exit into an exception; thrown
        /// from the fixture constructor, it fails every fact of the class that uses the fixture.
        /// </summary>
        public static void Ensure()
        {
            // The script runs under bash directly, without the shell's file association, so bash
            // must be on the PATH of the test run.
            using var process = Process.Start(new ProcessStartInfo("bash", Path.Combine(Folder, "ensure.sh")) { UseShellExecute = false });
            // The fixture goes on only after the script has returned, so whatever the script waits
            // for is in place before Program.Start.
            process.WaitForExit();
            // Only the exit code is checked; the script's output is not read.
            if (process.ExitCode != 0) throw new InvalidOperationException("the game server stand-in did not start");
        }
    }

    /// <summary>One first start of the game, as the player runs it: the Zero scene, the welcome
    /// screen's start button, then the Main scene up to the HUD.</summary>
    public class FirstStart
    {
        /// <summary>
        /// Hierarchy paths of the HUD's two currency counters, shared with StartTests, which read
        /// them through Text. They only resolve while the Main scene's HUD is active; Text returns
        /// null before that. The whole fixture runs its start in the constructor, so by the time
        /// any fact gets it, every readonly field below is already set.
        /// </summary>
        public const string SoftCurrency = "UiRoot/Screen Canvas/HudDefault/_softCurrencyTextMeshProText";
        public const string HardCurrency = "UiRoot/Screen Canvas/HudDefault/_hardCurrencyTextMeshProText";
        /// <summary>
        /// Filled by the log handler added in the constructor and never cleared, so it gathers
        /// exceptions from the start and from every fact run after it on the same fixture.
        /// </summary>
        public readonly List<string> Exceptions = new List<string>();
        /// <summary>
        /// A fresh folder per fixture instance, named with a GUID's 32 hex digits, so the male
        /// start and the default start do not share saved game state.
        /// </summary>
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// True once the welcome screen's start button showed without its input blocker; when
        /// false, the gender tap, preset count and start tap are skipped.
        /// </summary>
        public readonly bool Welcomed;
        /// <summary>
        /// True once the soft-currency counter appeared on the HUD within the wait; most facts
        /// assert it first because the Main scene's container is only there after it.
        /// </summary>
        public readonly bool ReachedHud;
        /// <summary>
        /// Snapshots taken at the end of the constructor; facts that change money later do not
        /// alter them.
        /// </summary>
        public readonly string SoftAtHud;
        public readonly string HardAtHud;
        /// <summary>
        /// Byte length of the server's event log before this start, or 0 when the log does not
        /// exist yet; CollectedSinceStart seeks past it.
        /// </summary>
        public readonly long EventLogBefore;
        /// <summary>
        /// Number of preset entries on the welcome screen after the optional gender pick, read
        /// after one more frame; stays 0 when the welcome screen never showed.
        /// </summary>
        public readonly int PresetsShown;

        /// <summary>
        /// Passes a null gender, so the welcome screen's default gender is kept and no gender
        /// button is tapped.
        /// </summary>
        public FirstStart() : this(null)
        {
        }

        /// <summary>A first start whose player picks the gender button of that name on the welcome screen.</summary>
        protected FirstStart(string gender)
        {
            // The server must answer before the event log is measured and before the game starts
            // talking to it.
            GameServer.Ensure();
            // Measured before Program.Start so that events this start sends are all past the
            // offset; an earlier run's entries stay before it.
            EventLogBefore = File.Exists(GameServer.EventLog) ? new FileInfo(GameServer.EventLog).Length : 0;
            // The engine loop is static and shared by both fixtures in the process, so it is reset
            // and its fixed step cleared before the program starts, rather than carrying over what
            // an earlier fixture set.
            EngineLoop.Reset();
            EngineLoop.FixedStep = null;
            // Subscribed before Program.Start so that exceptions thrown while the Zero scene boots
            // are caught too; other log types, including errors, are ignored.
            Application.logMessageReceived += (message, stack, type) =>
            {
                // Message and stack are joined with a newline so a failing assertion that prints
                // the list shows where each exception came from.
                if (type == LogType.Exception) Exceptions.Add(message + "\n" + stack);
            };
            // Starts the game with this fixture's own data folder and the Zero scene as the first
            // scene.
            Program.Start(DataFolder, "Zero");
            // Used both as the readiness check (non-null text means the button object is active)
            // and as the object tapped to start.
            const string start = "Canvas/Welcome/OnStartGameButtonClicked";
            // The welcome screen blocks input until the presets arrive.
            Welcomed = EngineLoop.RunUntil(() => Text(start) != null && Text("Canvas/Welcome/_inputBlocker") == null, 60);
            // The gender button path is built from the given name, e.g. "Male" gives
            // ".../_placeholder/Male/Button".
            if (Welcomed && gender != null) TouchScreen.Tap(Display.Find("Canvas/Welcome/_genderSelector/_placeholder/" + gender + "/Button"));
            // The frame run here lets the chosen gender's presets replace the previous ones before
            // they are counted.
            if (Welcomed)
            {
                // The gender's presets replace the other's at the frame's end.
                EngineLoop.RunFrame();
                // Counts the placeholder's children, so it counts whatever presets are present
                // after that frame; the facts expect 2.
                PresetsShown = Display.Find("Canvas/Welcome/_presetSelector/_placeholder").transform.childCount;
            }
            // Tapping start hands over to the Main scene; a welcome screen that never showed
            // leaves ReachedHud to time out.
            if (Welcomed) TouchScreen.Tap(Display.Find(start));
            // The soft-currency counter's text is the sign that the HUD exists; this wait allows
            // the longest time of the start's steps.
            ReachedHud = EngineLoop.RunUntil(() => Text(SoftCurrency) != null, 90);
            // The first quest's welcome dialog is said goodbye to, as a player does; left open, the next window would close it
            // half way and keep the dialog engine waiting for its end.
            const string bye = "UiRoot/Popup Canvas/NpcDialog/_firstButtonsContainer/ButtonView#2/OnButtonClicked";
            // The goodbye button is looked for for a short time only; when it does not show, the
            // start goes on without tapping it. Its path picks the second ButtonView in the
            // dialog's container.
            if (EngineLoop.RunUntil(() => Text(bye) != null, 5)) TouchScreen.Tap(Display.Find(bye));
            // The HUD's counters have caught up with the player's money before any test reads them.
            if (ReachedHud)
            {
                // CharacterStateService is resolved from the Main scene's own container, found
                // through the SceneContext object, which only exists after the HUD was reached;
                // hence the guard.
                var stats = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterStatsModel;
                // The counter animates towards the model's coin count; the wait ends when the text
                // equals it, e.g. "500" for a 500-coin model. Its result is not checked, so a
                // counter that never catches up shows in SoftAtHud instead.
                EngineLoop.RunUntil(() => Text(SoftCurrency) == stats.Coins.ToString(), 10);
            }
            // Read after the catch-up wait; null when the HUD never appeared.
            SoftAtHud = Text(SoftCurrency);
            HardAtHud = Text(HardCurrency);
        }

        /// <summary>The text shown at the path, "" for an object with none, null when nothing is active there.</summary>
        public static string Text(string path)
        {
            // The catch turns an ArgumentException from the lookup or the component reads into
            // null, which callers use to mean that nothing is active at the path.
            try
            {
                var found = Display.Find(path);
                // A TextMeshPro text wins over a legacy UI text; only the first component of each
                // kind is read.
                var text = found.GetComponents<TMPro.TMP_Text>();
                var uiText = found.GetComponents<UnityEngine.UI.Text>();
                // An object with neither text component yields "", so a non-null result doubles as
                // a presence check for buttons and panels, e.g. a path ending in ".../OnClick".
                return text.Length > 0 ? text[0].text : uiText.Length > 0 ? uiText[0].text : "";
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }

    /// <summary>A first start where the player picks the male character.</summary>
    public sealed class MaleFirstStart : FirstStart
    {
        /// <summary>
        /// "Male" becomes a segment of the gender button's path in the base constructor.
        /// </summary>
        public MaleFirstStart() : base("Male")
        {
        }
    }

    /// <summary>
    /// A separate test class with its own fixture, so the male start is a second full game start
    /// with its own data folder, against the same server.
    /// </summary>
    public class MaleStartTests : IClassFixture<MaleFirstStart>
    {
        /// <summary>
        /// Injected by xUnit from the class fixture; the fact only reads its recorded values and
        /// the live scene.
        /// </summary>
        private readonly MaleFirstStart _start;

        public MaleStartTests(MaleFirstStart start)
        {
            _start = start;
        }

        /// <summary>
        /// Checks that the gender tapped on the welcome screen reached the created character and
        /// that the preset list still held two entries after the switch.
        /// </summary>
        [Fact]
        public void AMaleCharacterPickedOnTheWelcomeScreenIsCreated()
        {
            // Without the HUD the Main scene's container is not there and the resolve below would
            // fail.
            Assert.True(_start.ReachedHud, "the HUD did not show");
            var me = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>();
            // The gender is read from the character's view model, so it reflects what the game
            // holds after the start, not just which button was tapped.
            Assert.Equal(Map.Objects.Characters.CharacterGender.Male, me.MyCharacterViewModel.Gender);
            // PresetsShown was counted one frame after the gender tap, once the male presets
            // replaced the others.
            Assert.Equal(2, _start.PresetsShown);
        }
    }

    /// <summary>
    /// All facts here share one FirstStart, so they see one game session and one server account,
    /// and xUnit runs them one after the other in an order not fixed by their place in the file.
    /// Each fact asserts ReachedHud first; many read the HUD's counters at their own start rather
    /// than the fixture's snapshot, because earlier facts change the money.
    /// </summary>
    public class StartTests : IClassFixture<FirstStart>
    {
        /// <summary>
        /// The shared start; its Exceptions list keeps growing across facts.
        /// </summary>
        private readonly FirstStart _start;

        /// <summary>
        /// xUnit passes the class fixture created once for the class.
        /// </summary>
        public StartTests(FirstStart start)
        {
            _start = start;
        }

        /// <summary>
        /// Checks the start's recorded results, then opens the profile, then waits for the start's
        /// events to reach the collector and leave the local pack folder.
        /// </summary>
        [Fact]
        public void FirstStartCreatesTheCharacterAndReachesTheHud()
        {
            Assert.True(_start.Welcomed, "the welcome screen did not show");
            Assert.True(_start.ReachedHud, "the HUD did not show");
            // SoftAtHud and HardAtHud are the snapshots from the constructor, so these hold
            // whatever facts ran earlier: 500 soft and 20 hard are what the server gives a new
            // character.
            Assert.Equal("500", _start.SoftAtHud);
            Assert.Equal("20", _start.HardAtHud);
            Assert.Equal(2, _start.PresetsShown);
            // The list holds exceptions logged up to the moment this fact runs, including those
            // from facts run before it.
            Assert.Empty(_start.Exceptions);

            // The name the start gave the character shows in the profile the HUD opens.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Profile"));
            // The name text may be empty for a frame or more after the profile opens, hence
            // waiting for a non-empty value.
            const string name = "UiRoot/Popup Canvas/Profile/_nameText";
            Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(FirstStart.Text(name)), 10), "the profile did not show the name");
            // Closed again so later facts find the HUD without the profile over it.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Profile/OnCloseButtonClick"));

            // The start's events reach the event log's collector, and the sent packs leave the data folder.
            var packs = Path.Combine(_start.DataFolder, "MellemexEventLogger");
            // A JSON fragment of the start task's event, looked for both in the collector's log
            // and in the files still waiting in the pack folder.
            const string startEvent = "\"task_name\":\"InitUserTask\"";
            // Both halves must hold at the same check: the event is in the log written since the
            // start, and no file left under the pack folder (searched recursively) still contains
            // it, meaning the sent pack was removed.
            Assert.True(EngineLoop.RunUntil(() => CollectedSinceStart().Contains(startEvent)
                && !Directory.GetFiles(packs, "*", SearchOption.AllDirectories).Any(pack => File.ReadAllText(pack).Contains(startEvent)), 25),
                "the start's events did not reach the collector");
        }

        /// <summary>
        /// Returns what the collector appended since the fixture measured the log, or "" before the
        /// log exists. Example: a log of 1200 bytes at the start and 1500 now yields the last 300
        /// bytes as text.
        /// </summary>
        private string CollectedSinceStart()
        {
            // A missing log means nothing has been collected yet; the callers keep polling.
            if (!File.Exists(GameServer.EventLog)) return "";
            // FileShare.ReadWrite lets the server process keep the file open for writing while it
            // is read here.
            using var log = new FileStream(GameServer.EventLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            // Seeking by bytes skips entries written before this fixture's start, including those
            // of earlier runs against the same server.
            log.Seek(_start.EventLogBefore, SeekOrigin.Begin);
            // Decoded with StreamReader's default UTF-8 detection and read to the current end of
            // the file.
            return new StreamReader(log).ReadToEnd();
        }

        /// <summary>
        /// Calls the game's network service directly and checks prices, a refusal and a purchase,
        /// then that the HUD follows the purchase.
        /// </summary>
        [Fact]
        public void PricedCallsChargeOrRefuseThroughTheGamesNetworkService()
        {
            Assert.True(_start.ReachedHud);
            // The network service comes from the project-wide container, not the Main scene's.
            var network = ProjectContext.Instance.Container.Resolve<INetworkService>();
            // The expected soft count after buying 250 coins, taken from the HUD before the call;
            // e.g. 500 shown gives 750.
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency)) + 250;
            // The expected hard count after paying the 3 bucks that the price call below reports
            // for 250 coins; e.g. 20 shown gives 17.
            var hard = int.Parse(FirstStart.Text(FirstStart.HardCurrency)) - 3;

            // Wait runs frames until the loader has an answer, so every network call here is
            // finished before its result is read.
            var version = Wait(network.CheckVersion("1.0.0"));
            Assert.True(version.result.Ok);

            var price = Wait(network.GetSoftCurrencyPrice(250));
            Assert.False(price.HasError);
            // 250 soft coins are priced at 3 hard; this is the figure the hard expectation above
            // relies on.
            Assert.Equal(3, price.result.amount);

            // A purchase far beyond the player's bucks must be refused rather than charged.
            var refused = Wait(network.BuySoftCurrency(1000000));
            Assert.True(refused.HasError);
            // The refusal carries error code 402, as in HTTP's Payment Required.
            Assert.Equal(402, refused.error.code);

            var bought = Wait(network.BuySoftCurrency(250));
            Assert.False(bought.HasError);
            // The HUD updates after the answer, over some frames, so the new soft count is waited
            // for.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == soft.ToString(), 10), "the HUD did not show the new soft currency");
            // Read without a wait: by the time the soft counter shows its new value the hard
            // counter is expected to show its own.
            Assert.Equal(hard.ToString(), FirstStart.Text(FirstStart.HardCurrency));
        }

        /// <summary>
        /// Sends an empty then a written global chat message through the chat panel and checks that
        /// only the written one comes back, once, and shows on top in the player's style.
        /// </summary>
        [Fact]
        public void GlobalChatMessageGoesToTheServerAndComesBackIntoTheFlow()
        {
            Assert.True(_start.ReachedHud);
            var container = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            // The chat service is a Main scene binding; its Global channel holds the messages the
            // server sends back.
            var chat = container.Resolve<Services.ChatService.ChatService>();
            // The character id makes the text unique to this account, so messages from other runs
            // do not satisfy the checks.
            var text = "Hello from " + container.Resolve<Services.CharacterStateService>().CharacterId;
            const string panel = "UiRoot/Popup Canvas/Chat/_chatPanelView";
            // Selects the global channel so the panel's send button posts there.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Chat/_globalButton"));

            // An empty message is not sent; a written one goes to the server and comes back into the list.
            TouchScreen.Tap(Display.Find(panel + "/OnSendMessageButtonClick"));
            // Display.Type takes the input field's path and the text to enter in one string.
            Display.Type(panel + "/_chatMessageTextMeshProInputField " + text);
            // The second send posts the typed text; the first, with the field still empty, must
            // have sent nothing.
            TouchScreen.Tap(Display.Find(panel + "/OnSendMessageButtonClick"));

            // The message counts as come back only once it is in the channel's model, not when it
            // was sent.
            Assert.True(EngineLoop.RunUntil(() => chat.Global.Messages.Any(message => message.Text == text), 10), "the message did not come back");
            // Exactly one copy: the echo from the server is not added on top of a local copy.
            Assert.Single(chat.Global.Messages, message => message.Text == text);
            // Checks that the earlier empty send produced no message at all.
            Assert.DoesNotContain(chat.Global.Messages, message => string.IsNullOrEmpty(message.Text));
            // The newest message is on top, in the player's own style.
            var top = Display.Find(panel + "/_scrollView/m_Content").transform.GetChild(0);
            // Child 0 of the scroll view's content is the top row; the message text sits in its
            // _messageText child.
            Assert.Equal(text, top.Find("_messageText").GetComponent<UnityEngine.UI.Text>().text);
            // The prefab name tells which view the row was built from, here the one used for the
            // player's own messages.
            Assert.Equal("_myChatMessageViewPrefab(Clone)", top.name);
        }

        /// <summary>
        /// Checks that a placed object blocks its cells on the obstacle map, that paths go around
        /// it, that removing and re-adding it frees and blocks its cells again, and that the
        /// isometric projection round-trips.
        /// </summary>
        [Fact]
        public void HomeObjectsBlockTheirCellsAndPathsGoAroundThem()
        {
            Assert.True(_start.ReachedHud);
            var container = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            // The obstacle map is a separate model from the map; the checks below show it follows
            // the map's add and remove events.
            var obstacles = container.Resolve<Map.Obstacles.IObstacleMapModel>();
            var map = container.Resolve<Map.MapModel>();
            // The mask used for the avatar's walking; a cell may be free for one mask and not
            // another.
            var walk = Map.Obstacles.ObstacleMask.AwatarPath;

            // The server's home has a 2x1 sofa at (2, 2).
            var sofa = Assert.Single(map.GetAllObjects(), o => o.Definition.Id == "sofa");
            // A 2x1 sofa at (2, 2) covers (2, 2) and (3, 2); (4, 2) just past it stays free.
            Assert.False(obstacles.IsCellFree(2, 2, walk));
            Assert.False(obstacles.IsCellFree(3, 2, walk));
            Assert.True(obstacles.IsCellFree(4, 2, walk));

            // From (1, 2) to (5, 2) the straight line crosses both sofa cells, so a correct path
            // must leave row 2 and come back.
            var path = obstacles.FindPath(1, 2, 5, 2);
            Assert.Equal((5, 2), (path.Last().X, path.Last().Y));
            // No step may stand on either sofa cell, which forces the detour.
            Assert.DoesNotContain(path, p => p.Y == 2 && (p.X == 2 || p.X == 3));

            var removed = new List<int>();
            // Collects the ids the map reports as removed, to check the event fires once for the
            // sofa.
            map.ObjectRemoved += o => removed.Add(o.Id);
            map.RemoveObject(sofa);
            // Exactly one event, carrying the sofa's id.
            Assert.Equal(new[] { sofa.Id }, removed);
            Assert.True(obstacles.IsCellFree(2, 2, walk));
            // The same model instance is put back, restoring the server's home for later facts.
            map.AddObject(sofa);
            // Re-adding blocks the cell again, so the obstacle map tracks additions as well as
            // removals.
            Assert.False(obstacles.IsCellFree(2, 2, walk));

            var projector = container.Resolve<Isometric.IsometricProjector>();
            // Iso point (3, 4) is projected to Unity coordinates and then converted back; the
            // result must match to three decimal places.
            var world = projector.IsoToUnity(new Vector3(3, 4, 0));
            projector.ScreenToIso(world.x, world.y, out var isoX, out var isoY);
            Assert.Equal(3f, isoX, 3);
            Assert.Equal(4f, isoY, 3);
        }

        /// <summary>
        /// A purchase without the test payment armed is never confirmed; with it armed, one
        /// transaction is confirmed and the server credits the bucks.
        /// </summary>
        [Fact]
        public void OnlyATestSetPaymentIsSubmittedAndConfirmed()
        {
            Assert.True(_start.ReachedHud);
            // The store service is a Main scene binding; its controller is private.
            var store = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Store.StoreService>();
            // Read by reflection from the private _storeController field and cast to the store
            // controller type that records confirmed transactions; renaming the field makes
            // GetField return null and this line throw.
            var controller = (UnityEngine.Purchasing.StandInStoreController)typeof(Services.Store.StoreService)
                .GetField("_storeController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(store);
            // Hard currency before the paid purchase, for the credit check at the end.
            var hard = int.Parse(FirstStart.Text(FirstStart.HardCurrency));

            store.Purchase("bucks_small");
            // One unit of engine time is run so an unarmed purchase has every chance to complete
            // if it were going to.
            EngineLoop.RunFor(1);
            Assert.Empty(controller.ConfirmedTransactions);

            // Arms payment for the next purchase only, so the first purchase above stays unpaid.
            UnityEngine.Purchasing.UnityPurchasing.PayNextPurchaseForTest();
            store.Purchase("bucks_small");
            // Exactly one confirmed transaction: the paid one. The failure message appends the
            // exceptions gathered so far to help find why.
            Assert.True(EngineLoop.RunUntil(() => controller.ConfirmedTransactions.Count == 1, 10), "the paid purchase was not confirmed " + string.Join("\n", _start.Exceptions));
            // The server credits the pack and tells the game over the socket it joined.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.HardCurrency) == (hard + 10).ToString(), 10));
        }

        /// <summary>
        /// Holds the table to open its move menu, drags it and confirms, stores it, places it again
        /// from the interior, and finally checks that the server's refusal to store a table it no
        /// longer has leaves the table on the map.
        /// </summary>
        [Fact]
        public void FurnitureHeldIsMovedAndStoredAndPlacedAgainFromTheInterior()
        {
            Assert.True(_start.ReachedHud);
            var map = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Map.MapModel>();
            // SingleOrDefault returns null when no table is on the map and throws if there are
            // two, so the home must hold at most one table.
            Map.Objects.Static.StaticObjectModel Table() => map.GetAllObjects().SingleOrDefault(o => o.Definition.Id == "table");
            // The menu's button path depends on the table's id, which changes when the table is
            // placed anew, so it is built per table.
            string Menu(Map.Objects.Static.StaticObjectModel table) => "MapView/MapObject View " + table.Id + " (table)/MenuCanvas(Clone)/StaticObject_Move/_buttonsContainer/_actionButtonContainerPrefab(Clone)";
            var before = Table();
            // The view's name joins the object id and its definition id, as in "MapObject View 12
            // (table)".
            var view = "MapView/MapObject View " + before.Id + " (table)";

            // Held, the table shows its menu: a drag takes it along, and the menu's last button keeps it there at the server.
            TouchScreen.Hold(Display.Find(view), 1f);
            // Paths with "#n" pick the nth sibling of that name, the first having no suffix; the
            // fourth menu button is the one that keeps the move.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(Menu(before) + "#4/MenuButtonView/OnClick") != null, 5), "the table's menu did not show");
            // The cell before the move, compared after a reload from the server.
            var cell = (before.IsoX, before.IsoY);
            // The drag moves the table 200 pixels down the screen while its menu is open.
            TouchScreen.Drag(Display.Find(view), new Vector2(0, -200));
            TouchScreen.Tap(Display.Find(Menu(before) + "#4/MenuButtonView/OnClick"));
            // The menu closing shows that the move was confirmed.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(Menu(before)) == null, 5), "the menu stayed");
            // Reloading the home loads the objects from the server, so the comparison below checks
            // the server's copy, not the local view.
            ReloadHome();
            // Looked up again after the reload because the reload creates new object models.
            var moved = Table();
            Assert.NotEqual(cell, (moved.IsoX, moved.IsoY));

            // Its second button puts it in stock, from where the interior places it again.
            TouchScreen.Hold(Display.Find("MapView/MapObject View " + moved.Id + " (table)"), 1f);
            // The second menu button stores the object.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(Menu(moved) + "#2/MenuButtonView/OnClick") != null, 5), "the table's menu did not show again");
            TouchScreen.Tap(Display.Find(Menu(moved) + "#2/MenuButtonView/OnClick"));
            // Once stored, no table is left on the map.
            Assert.True(EngineLoop.RunUntil(() => Table() == null, 5), "the table was not stored");
            const string interior = "UiRoot/Popup Canvas/Interior";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/InteriorEdit"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(interior + "/_cardsScrollView/m_Content/InteriorItemView") != null, 5), "the interior did not list the objects");
            // Single requires exactly one card for the table in its default pattern; that card is
            // selected before the stock button.
            TouchScreen.Tap(Display.Find(interior + "/_cardsScrollView/m_Content").GetComponentsInChildren<Ui.Customization.ItemCard>().Single(card => card.Item.ItemId == "table" && card.Item.ColorPattern.Id == "default").gameObject);
            TouchScreen.Tap(Display.Find(interior + "/_fromStockButton"));
            // Taking it from stock puts a new table on the map with its move menu open.
            Assert.True(EngineLoop.RunUntil(() => Table() != null && FirstStart.Text(Menu(Table()) + "#4/MenuButtonView/OnClick") != null, 5), "the stored table was not offered for placing");
            TouchScreen.Tap(Display.Find(Menu(Table()) + "#4/MenuButtonView/OnClick"));
            // A table placed from stock gets a new id, different from the stored one's, and its
            // menu closes once placement is confirmed.
            Assert.True(EngineLoop.RunUntil(() => Table() != null && Table().Id != moved.Id && FirstStart.Text(Menu(Table())) == null, 5), "the table was not placed");
            ReloadHome();
            // The placed table survives a reload from the server.
            Assert.NotNull(Table());

            // A table that the server refuses to store (it has it no more) stays on the map and out of stock.
            var placed = Table();
            // The stock count is read through the ownership service so the refusal below can be
            // shown to leave stock unchanged.
            var owned = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.IStaticObjectOwnService>();
            var stock = owned.GetCountOfExemplar(placed.Definition);
            var network = ProjectContext.Instance.Container.Resolve<INetworkService>();
            // Stored directly on the server, so the client still shows the table while the server
            // has it in stock already.
            Assert.False(Wait(network.StoreObject(placed.Id)).HasError);
            TouchScreen.Hold(Display.Find("MapView/MapObject View " + placed.Id + " (table)"), 1f);
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(Menu(placed) + "#2/MenuButtonView/OnClick") != null, 5), "the table's menu did not show once more");
            TouchScreen.Tap(Display.Find(Menu(placed) + "#2/MenuButtonView/OnClick"));
            // Assert.False on the wait: the table must still be on the map after the whole
            // two-unit wait.
            Assert.False(EngineLoop.RunUntil(() => Table() == null, 2), "the table refused by the server left the map");
            // The refused store leaves the client's stock count where it was.
            Assert.Equal(stock, owned.GetCountOfExemplar(placed.Definition));
            // Put back through the network with the placed table's pattern, grid position and
            // rotation, so server and client agree again for later facts.
            Assert.False(Wait(network.SetObject("table", placed.Pattern, placed.ObjectGrid.ObstacleGridPosition, placed.Rotation)).HasError);
            ReloadHome();
            Assert.NotNull(Table());
        }

        /// <summary>The player goes to the club and back home, which the game loads from the server.</summary>
        private static void ReloadHome()
        {
            // Goes to the club and back, which makes the game load the home from the server; used
            // where a fact needs the server's copy of the map.
            var locations = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Location.LocationService>();
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
            // The location service's type and loading flag tell when the club is fully loaded.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the club did not load");
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // MapView having more than two children is the sign used that the home's objects were
            // rebuilt after loading.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading && GameObject.Find("MapView").transform.childCount > 2, 10), "the player did not get home");
        }

        /// <summary>
        /// Checks the project configuration, the quests made at start and the item card pool's
        /// spawn and despawn accounting.
        /// </summary>
        [Fact]
        public void GameBindingsAreInjectedAndItsFactoriesAndPoolsWork()
        {
            Assert.True(_start.ReachedHud);
            // The project-wide configuration points at the local server set, whose id is "local".
            Assert.Equal("local", ProjectContext.Instance.Container.Resolve<Services.ApplicationConfig>().Servers.Id);
            // The Main scene's container holds the scene bindings resolved below.
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;

            // The quests of the answer were made through the game's Quest.Factory.
            Assert.Equal(3, main.Resolve<Services.Quests.QuestsManager>().Quests.Count());

            // The card pool made its 50 cards at install (some may be out on screens); spawning takes one, despawning gives it back
            // (the cards' own overrides, not the pool, show and hide them).
            var pool = main.Resolve<Ui.Customization.ItemCard.LookUpFactory>();
            // Counted before spawning; some cards may be active on screens at this point, so only
            // the inactive count is followed exactly.
            var inactive = pool.NumInactive;
            // Active plus inactive covers every card the pool made, at least the 50 made at
            // install.
            Assert.True(pool.NumActive + inactive >= 50);
            // Spawning takes one card out of the inactive ones; e.g. 47 inactive become 46.
            var card = pool.Spawn();
            Assert.Equal(inactive - 1, pool.NumInactive);
            // Despawning returns it, restoring the count taken before.
            pool.Despawn(card);
            Assert.Equal(inactive, pool.NumInactive);
            // The next spawn hands back the card just despawned, the same instance.
            Assert.Same(card, pool.Spawn());
        }

        /// <summary>
        /// Walks the character in the club to two tapped cells, checks that the camera followed,
        /// and that a tap beyond the map changes nothing before returning home.
        /// </summary>
        [Fact]
        public void TappedFreeCellsWalkTheCharacterThereAndTheCameraFollowsAndTheOffMapSendsNothing()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            var locations = main.Resolve<Services.Location.LocationService>();
            var me = main.Resolve<Services.CharacterStateService>().MyCharacterViewModel;
            // The camera component's target position is compared before and after the first walk.
            var camera = main.Resolve<Isometric.IsometricCameraComponent>();
            var projector = main.Resolve<Isometric.IsometricProjector>();
            // Where a cell's middle shows on the screen now.
            Vector2 Screen(float x, float y) => Camera.main.WorldToScreenPoint(projector.IsoToUnity(new Vector3(x + 0.5f, y + 0.5f)));
            // A tap on a cell that shows on the screen.
            void TapCell(float x, float y)
            {
                // Screen projects the cell's middle, offset by half a cell, with the camera as it
                // is at the time of the tap.
                var point = Screen(x, y);
                // A cell off the screen would make the tap miss the map, so this fails early with
                // the point found.
                Assert.True(point.x >= 0 && point.x < UnityEngine.Screen.width && point.y >= 0 && point.y < UnityEngine.Screen.height, $"cell ({x}, {y}) is off the screen at {point}");
                // The tap goes to the input handler object at that screen point, the way a finger
                // on the map would.
                TouchScreen.Tap(Display.Find("InputHandler"), point);
            }
            // The walks happen in the club, whose map has room for both cells.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
            // Tapping before the club finishes loading would hit the home's map.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the club did not load");

            // Down the map, around the club's table; the camera follows the character near the screen's edge.
            var before = camera.TargetPosition;
            // (6, 6) lies down the map, far enough to bring the character near the screen's edge.
            TapCell(6, 6);
            // Arrived means both at the cell exactly and no longer walking.
            Assert.True(EngineLoop.RunUntil(() => me.GetPosition() == new Vector3(6, 6) && !me.IsWalking.Value, 15), "the character did not walk to the first cell");
            // The camera's target moved while the character walked.
            Assert.NotEqual(before, camera.TargetPosition);

            // A second cell, tapped where it shows with the camera moved.
            TapCell(5, 3);
            // The second cell's screen point is computed after the camera moved, so it must still
            // be hit correctly.
            Assert.True(EngineLoop.RunUntil(() => me.GetPosition() == new Vector3(5, 3) && !me.IsWalking.Value, 15), "the character did not walk to the second cell");

            // Beyond the map's top corner nothing is asked for.
            TapCell(-2, -2);
            // One unit of time is run so that any request the off-map tap might send would have
            // come back.
            EngineLoop.RunFor(1);
            Assert.Equal(new Vector3(5, 3), me.GetPosition());
            // Both the position and the target grid position stay at the second cell, so no walk
            // was even started.
            Assert.Equal(new Vector2Int(5, 3), me.TargetGridPosition.Value);
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // Back home, as most facts start there.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player did not get home");
        }

        /// <summary>
        /// A map tap shows the tap marker's line at once; after one unit of time its colour has
        /// faded to zero alpha and the tween's completion has disabled it.
        /// </summary>
        [Fact]
        public void TapMarkerTweenFadesOutAndItsCompletionHidesIt()
        {
            Assert.True(_start.ReachedHud);
            // The marker is found as the one ClickCircleView object in the scene, and its
            // LineRenderer is what is checked.
            var line = UnityEngine.Object.FindObjectOfType<ClickCircleView>().GetComponent<LineRenderer>();

            TouchScreen.Tap(Display.Find("InputHandler"));
            // One frame is enough for the marker to show.
            EngineLoop.RunFrame();
            Assert.True(line.enabled);

            EngineLoop.RunFor(1);
            // Alpha 0 to three decimals means the fade finished.
            Assert.Equal(0f, line.material.color.a, 3);
            // Disabled after the fade, which is the completion handler's work.
            Assert.False(line.enabled);
        }

        /// <summary>
        /// Sends a private message to the player's own id and checks the conversation that opens,
        /// its unviewed count and refresh event, and its row in the chat's list.
        /// </summary>
        [Fact]
        public void PrivateMessageOverTheSocketOpensAConversationWithItsSender()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            // The player is both sender and addressee here.
            var me = main.Resolve<Services.CharacterStateService>().CharacterId;
            var storage = main.Resolve<Services.ChatService.ChatService>().ConversationsStorage;
            var senders = new List<int>();
            // Subscribed before sending so the arrival is not missed.
            storage.MessageReceived += senderId => senders.Add(senderId);

            // The stand-in delivers a private message to its addressee; here that is the player.
            var sent = Wait(ProjectContext.Instance.Container.Resolve<INetworkService>().SendChatMessage(Ui.Chat.ChatType.Private, "note to self", me));
            // The send itself must succeed before its arrival is waited for.
            Assert.False(sent.HasError);

            // The storage reports the sender's id, which is the player's own.
            Assert.True(EngineLoop.RunUntil(() => senders.Contains(me), 10), "the private message did not arrive");
            // Exactly one conversation with the player as interlocutor.
            var conversation = Assert.Single(storage.Conversations, it => it.Interlocutor.Id == me);

            // A further message in an open conversation counts as unviewed and asks for a refresh.
            Assert.True(EngineLoop.RunUntil(() => conversation.Inited, 10), "the conversation's history did not load");
            // Taken once the conversation's history has loaded, so the loading does not change the
            // count afterwards.
            var unviewed = conversation.UnviewedChatMessagesCount.Value;
            var refreshes = 0;
            // Counts refresh requests raised after this point only.
            conversation.RefreshNeeded += () => refreshes++;
            // A message written into the open conversation adds one to its unviewed count and asks
            // for a refresh.
            conversation.WriteMessage("second note");
            Assert.True(EngineLoop.RunUntil(() => refreshes > 0, 10), "the conversation was not refreshed");
            // E.g. 1 unviewed before becomes 2.
            Assert.Equal(unviewed + 1, conversation.UnviewedChatMessagesCount.Value);

            // The chat's conversations list shows it in a row: its interlocutor, the last words they wrote (none in a note to self)
            // and how many are unviewed.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Chat/_conversationsButton"));
            // The row shows the interlocutor's name, here the player's own.
            var name = main.Resolve<Services.CharacterStateService>().CharacterStatsModel.Name;
            // The row text is the name, a colon, two spaces where the last words would go, and the
            // unviewed count in parentheses, e.g. "Nova:  (2)".
            Assert.True(EngineLoop.RunUntil(() => Display.Find("UiRoot/Popup Canvas/Chat/_conversationsContainer").GetComponentsInChildren<UnityEngine.UI.Text>()
                .Any(row => row.text == name + ":  (" + (unviewed + 1) + ")"), 5), "the conversation's row did not show its text");
            // Back to the global channel so other chat facts start from it.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Chat/_globalButton"));
        }

        /// <summary>
        /// Loads two text assets through a fresh resource service and a collection future, and
        /// checks that a bundle the manifest lists but the server lacks ends cancelled.
        /// </summary>
        [Fact]
        public void ResourceFuturesDeliverTheBundlesTextAndACollectionWaitsForAll()
        {
            // A fresh bundle service is built through the container so its own dependencies are
            // injected but its cache is empty.
            Assert.True(_start.ReachedHud);
            // A resource service of its own, so that no other test has loaded these bundles before.
            var container = ProjectContext.Instance.Container;
            // Instantiate creates a new instance rather than resolving the shared one.
            var bundles = container.Instantiate<Services.Bundle.BundleService>();
            // Named "fresh" with three manifest entries, all with the same hash.
            bundles.Init("fresh", new Services.Bundle.Crc32Manifest { entries = new[] { "clothes/jeans_basic", "objects/table", "clothes/withdrawn" }
                .Select(name => new Services.Bundle.Crc32Manifest.ManifestEntry { name = name, Hash128 = "1" }).ToArray() });
            // The resource service is built by hand around the new bundle service and two shared
            // dependencies.
            var resources = new Services.Resource.ResourcesService(bundles, container.Resolve<Utils.DefaultMonoBehaviour>(), container.Resolve<Common.ResourceProvider>());
            var cloth = resources.Load<TextAsset>("clothes/jeans_basic", "patterns.json");
            var sofa = resources.Load<TextAsset>("objects/table", "patterns.json");
            // A future over both loads; it completes once both have.
            var both = new Utils.FutureCollectionFuture<TextAsset>(new[] { cloth, sofa });
            var completions = 0;
            // Counts completion events to check it fires once.
            both.Completed += _ => completions++;

            // The collection completing is the signal that both bundles arrived.
            Assert.True(EngineLoop.RunUntil(() => both.IsCompleted, 10), "the bundles did not load");
            Assert.True(cloth.IsCompleted && sofa.IsCompleted);
            // Exactly one completion event for the collection.
            Assert.Equal(1, completions);
            // Each patterns file's text holds a key that marks its kind, checked as plain JSON
            // text.
            Assert.Contains("\"orientations\"", cloth.Result.text);
            Assert.Contains("\"rotations\"", sofa.Result.text);

            // A bundle the manifest lists but the server no longer has: the load is cancelled, and so is the asset.
            var gone = resources.Load<TextAsset>("clothes/withdrawn", "patterns.json");
            // A bundle missing on the server surfaces as a cancelled future.
            Assert.True(EngineLoop.RunUntil(() => gone.IsCancelled, 10), "the failed bundle load was not reported");
            // Cancelled and completed are separate states; the cancelled load is not completed.
            Assert.False(gone.IsCompleted);
        }

        /// <summary>
        /// Builds a tutorial effect from JSON that disables every HUD control except one tagged id,
        /// applies it and checks the tagged button stays enabled and an untagged one does not, then
        /// that destroying the effect gives control back.
        /// </summary>
        [Fact]
        public void ATutorialModificatorFindsTheTaggedControlItAllows()
        {
            Assert.True(_start.ReachedHud);
            // The HUD's view holds its buttons in private fields.
            var hud = Display.Find("UiRoot/Screen Canvas/HudDefault").GetComponent<Ui.Mainscreen.MainscreenView>();
            // Reads a private button field by name; a renamed field makes GetField return null and
            // the cast line throw.
            UnityEngine.UI.Button Button(string name) => (UnityEngine.UI.Button)hud.GetType()
                .GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(hud);
            var tasks = Button("_tasksButton");
            var console = Button("_consoleButton");
            // Tags the tasks button with the id the effect allows.
            tasks.gameObject.AddComponent<Ui.Base.UiElementButton>().Id = "hud_tasks";

            // The "type" members choose the effect and modificator classes when the polymorphic
            // converter reads them.
            const string json = "{\"type\":\"UiModificatorEffect\",\"ui_id\":\"hud_default\"," +
                "\"ui_modificator\":{\"type\":\"DisableControlsExceptModificator\",\"allowed_controls_ids\":[\"hud_tasks\"]}}";
            // Deserialized as the abstract effect type, so the converter must map each "type"
            // value to a concrete class.
            var effect = Newtonsoft.Json.JsonConvert.DeserializeObject<Services.Tutorial.AEffect>(json, new Utils.Serialization.PolymorphicObjectConverter<Services.Tutorial.AEffect>());
            // The effect's dependencies are injected from the Main scene's container before it is
            // applied.
            GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Inject(effect);

            // Applying disables all HUD controls except those whose id is listed.
            effect.Apply();
            Assert.True(tasks.enabled, "the tagged control was locked");
            Assert.False(console.enabled, "an untagged control stayed open");
            // Destroying the effect is what restores the controls.
            effect.Destroy();
            Assert.True(console.enabled, "the controls were not given back");
        }

        /// <summary>
        /// Completes the first quest's wardrobe stage by opening the wardrobe, skips its other
        /// stage for hard currency, answers the closing dialog and collects the reward.
        /// </summary>
        [Fact]
        public void AQuestStageSkippedForHardCurrencyLetsTheQuestPayItsReward()
        {
            Assert.True(_start.ReachedHud);
            // The quest panel's view, whose stage slots and buttons are addressed under it.
            const string quest = "UiRoot/Popup Canvas/Quests/_questView";
            // The first quest's wardrobe stage is done by opening it; its office stage is left to be skipped.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/ClothesEdit"));
            // The cancel button's object name is matched exactly as the scene spells it.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Wardrobe/OnCancelButtonPresed") != null, 5), "the wardrobe did not open");
            // Opening and closing the wardrobe is what completes its stage.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Wardrobe/OnCancelButtonPresed"));
            // Opens the quest panel on the first quest, wherever the panel places it.
            OpenTheFirstQuest();
            // Stage slot 1 is the wardrobe stage; "1/1" means it is done.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(quest + "/StageSlot1/StageView/_counterText") == "1/1", 5), "the opened wardrobe did not do its stage");
            // The current title, used to see that the collected quest gives way to another.
            var title = FirstStart.Text(quest + "/_titleTextLocalizerComponent");
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency));
            var hard = int.Parse(FirstStart.Text(FirstStart.HardCurrency));

            // Slot 0 is the stage left to skip.
            TouchScreen.Tap(Display.Find(quest + "/StageSlot0/StageView/_skipButton"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(quest + "/_collectRewardButton") != null, 5), "the skipped stage did not finish the quest");
            // The finished quest's closing dialog shows over the quests; it is said goodbye to.
            const string dialog = "UiRoot/Popup Canvas/NpcDialog";
            // The closing dialog's text is matched exactly.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog + "/_messageUiTextLocalizerComponent") == "Hi there.", 5), "the quest's closing dialog did not show");
            // Its first button says goodbye, which closes it.
            TouchScreen.Tap(Display.Find(dialog + "/_firstButtonsContainer/ButtonView/OnButtonClicked"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog) == null, 5), "the closing dialog stayed");
            // The skip costs 2 hard, checked against the value read before; e.g. 17 becomes 15.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.HardCurrency) == (hard - 2).ToString(), 5), "the skip was not charged");

            TouchScreen.Tap(Display.Find(quest + "/_collectRewardButton"));
            // A different title means the collected quest left the view.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(quest + "/_titleTextLocalizerComponent") != title, 5), "the collected quest stayed");
            // The reward is 30 soft; e.g. 750 becomes 780.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == (soft + 30).ToString(), 5), "the reward was not paid");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Quests/OnCloseButtonPressed"));
        }

        /// <summary>Opens the quests on the first quest, whatever place the quests' order gives it.</summary>
        internal static void OpenTheFirstQuest()
        {
            // Opens the quest panel and shows the first_steps quest. When its button is not
            // interactable, the quest is taken to be on view already and the wait below confirms
            // it.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Quests"));
            // Waits until at least one quest button exists before searching them.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Quests/_questSelector/_placeholder/QuestButtonView") != null, 5), "the quests did not open");
            // Single throws unless exactly one quest button carries the first_steps quest.
            var first = Display.Find("UiRoot/Popup Canvas/Quests/_questSelector/_placeholder").GetComponentsInChildren<Ui.Quests.QuestButtonView>()
                .Single(button => button.Value.QuestData.Def.QId == "first_steps");
            if (first.Button.interactable) TouchScreen.Tap(first.Button.gameObject);
            // The title shown is how the helper knows the right quest is on view.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Quests/_questView/_titleTextLocalizerComponent") == "First steps", 5), "the first quest was not shown");
        }

        /// <summary>
        /// Joins a club event from the events window, checks the price is charged and that going
        /// home asks to leave the event first.
        /// </summary>
        [Fact]
        public void JoiningAClubEventFromTheEventsWindowChargesItsPrice()
        {
            Assert.True(_start.ReachedHud);
            const string events = "UiRoot/Popup Canvas/Events";
            // The soft amount before joining; any lower value afterwards counts as charged.
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Events"));
            // The second location tab must be the club's.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(events + "/_locationTypeSelector/_placeholder/LocationTypeSelectorButton#2/_nameText") == "club", 5), "no location tabs");

            // The club's tab lists its events; joining one pays its price and closes the window.
            TouchScreen.Tap(Display.Find(events + "/_locationTypeSelector/_placeholder/LocationTypeSelectorButton#2/Button"));
            // Waits for at least one event row with a join button under the club tab.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(events + "/_eventsScrollView/m_Content/_eventViewPrefab(Clone)/_joinEventButton") != null, 5), "the club's events did not show");
            // Joins the first listed event.
            TouchScreen.Tap(Display.Find(events + "/_eventsScrollView/m_Content/_eventViewPrefab(Clone)/_joinEventButton"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(events) == null, 5), "the events window stayed open");
            // Any decrease counts, since the price is not fixed by this fact.
            Assert.True(EngineLoop.RunUntil(() => int.Parse(FirstStart.Text(FirstStart.SoftCurrency)) < soft, 5), "the join price was not charged");

            // Going home from the HUD asks to leave the event first.
            var locations = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Location.LocationService>();
            // Joining takes the player to the event's place, the club.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the event's location did not load");
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // Leaving the HUD for home while in an event must ask first.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/YesNoDialog") != null, 5), "no question before leaving the event");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/YesNoDialog/OnYesButtonClick"));
            // Yes takes the player home, out of the event.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player did not get home");
        }

        /// <summary>
        /// In the wardrobe, checks the ways to get a pattern not owned, the refusal for lacking
        /// recyclate, that saving such a pattern is refused, that an owned one saves and uploads
        /// the avatar, and that an accessory's ways list a gift.
        /// </summary>
        [Fact]
        public void TheWardrobeShowsHowToGetAPatternNotOwnedAndSavesAnOwnedOne()
        {
            // WalkTheTour runs first because the wardrobe's full list depends on the tour being
            // done.
            Assert.True(_start.ReachedHud);
            // Until the tour's last step is done, the wardrobe lists only what the player owns.
            WalkTheTour();
            // Window paths used throughout the fact.
            const string wardrobe = "UiRoot/Popup Canvas/Wardrobe";
            const string dialog = "UiRoot/Popup Canvas/YesNoDialog";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/ClothesEdit"));
            // The second pattern button only exists once the full pattern list is shown.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(wardrobe + "/_itemPatternSelector/_placeholder/ItemPatternButton#2/Button") != null, 5), "the wardrobe did not show the patterns");

            // The shirt's red pattern is not the player's: its ways to get it show, and recyclate is wanting.
            const string content = "UiRoot/Popup Canvas/GetContent";
            // The second pattern of the shirt is one the player does not own.
            TouchScreen.Tap(Display.Find(wardrobe + "/_itemPatternSelector/_placeholder/ItemPatternButton#2/Button"));
            TouchScreen.Tap(Display.Find(wardrobe + "/_obtainButton"));
            // The ways-to-get window opens on the item's name.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(content + "/_nameText") == "Basic shirt", 5), "the ways to get the shirt did not show");
            // Each way reads as its button says, the purchase with its price.
            Assert.Equal("Buy for 30 recyclate", FirstStart.Text(content + "/_obtainersContainer/BuyForResources/_textTextMeshProLocalizerComponent"));
            // The box option's label; the purchase option's label is checked just above with its
            // price.
            Assert.Equal("Open a box", FirstStart.Text(content + "/_obtainersContainer/FromBundle/_textTextMeshProLocalizerComponent"));
            // Buying with recyclate is tried and must be refused with a notice.
            TouchScreen.Tap(Display.Find(content + "/_obtainersContainer/BuyForResources/OnButtonClicked"));
            // The refusal shows as a neutral context message.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/ContextMessages/Neutral(Clone)") == "Not enough recyclate.", 5), "no notice for wanting recyclate");
            // After the refusal the window takes another choice: the shop's boxes, and once the shop is closed the window goes too.
            TouchScreen.Tap(Display.Find(content + "/_obtainersContainer/FromBundle/OnButtonClicked"));
            // After a refusal the window still takes a choice: the box option opens the shop.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Shop/OnCloseButtonClick") != null, 5), "the choice after a refused one did not open the shop");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Shop/OnCloseButtonClick"));
            // Closing the shop closes the ways-to-get window with it.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(content) == null, 5), "the ways to get the shirt stayed open");

            // Applying it asks to get it first.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(wardrobe + "/OnApplyButtonPressed") != null, 5), "the wardrobe did not come back");
            TouchScreen.Tap(Display.Find(wardrobe + "/OnApplyButtonPressed"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog) != null, 5), "no dialog for a pattern not owned");
            // The dialog's title is checked by its localization key, read from the first localizer
            // component on the title.
            Assert.Equal("dialog_title_save_appearance_unavailable", Display.Find(dialog + "/_titleText").GetComponents<Ui.Utils.UiTextLocalizerComponent>()[0].LocalizationKey);
            // No keeps the wardrobe open for the owned pattern below.
            TouchScreen.Tap(Display.Find(dialog + "/_noButton"));

            // The owned pattern is saved and the wardrobe closes.
            var updated = new List<int>();
            // Subscribed before saving so the avatar announcement is not missed.
            ProjectContext.Instance.Container.Resolve<MultiplayerService>().AvatarImageUpdated += avatar => updated.Add(avatar.Cid);
            // The first pattern button is the owned pattern.
            TouchScreen.Tap(Display.Find(wardrobe + "/_itemPatternSelector/_placeholder/ItemPatternButton/Button"));
            TouchScreen.Tap(Display.Find(wardrobe + "/OnApplyButtonPressed"));
            // The wardrobe closing shows the save went through.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(wardrobe) == null, 5), "the wardrobe did not save and close");
            // The saved look's picture is uploaded as the player's avatar, which the server hands to others and tells those who hold the old one.
            var me = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterId;
            // The announcement carries the player's character id.
            Assert.True(EngineLoop.RunUntil(() => updated.Contains(me), 5), "the new avatar was not announced");
            // A second player signed in to the server reads the player's avatar through the public
            // API.
            var other = new OtherPlayer();
            string avatar = null;
            // The avatar URL is assigned inside the condition so it holds the value found when the
            // wait ends.
            Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(avatar = (string)other.Call("api/character/get", ("cids[0]", me.ToString()))[0]["avatar"]), 5), "the avatar was not uploaded");
            // The downloaded avatar must start with the PNG file signature's first four bytes.
            using (var http = new System.Net.Http.HttpClient()) Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, http.GetByteArrayAsync(avatar).GetAwaiter().GetResult().Take(4));

            // Opened again, it lists the clothes again.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/ClothesEdit"));
            // Reopened, the wardrobe lists patterns again.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(wardrobe + "/_itemPatternSelector/_placeholder/ItemPatternButton#2/Button") != null, 5), "the wardrobe came back empty");

            // An accessory comes as a gift, and its ways to get it say so.
            TouchScreen.Tap(Display.Find(wardrobe + "/_categorySelector/_placeholder/CategorySelectorButtonView#2/Button"));
            // The second category lists the cap first.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(wardrobe + "/_cardsScrollView/m_Content/LookUpItemView/ItemName") == "Basic cap", 5), "the accessories did not list the cap");
            TouchScreen.Tap(Display.Find(wardrobe + "/_cardsScrollView/m_Content/LookUpItemView"));
            TouchScreen.Tap(Display.Find(wardrobe + "/_obtainButton"));
            // The gift option appears among the cap's ways to get it.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(content + "/_nameText") == "Basic cap" && FirstStart.Text(content + "/_obtainersContainer/FromGift") != null, 5), "the cap's ways to get it did not list the gift");
            TouchScreen.Tap(Display.Find(content + "/_closeButton"));
            // Closing the ways-to-get window leaves the wardrobe.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(content) == null, 5), "the ways to get the cap stayed open");
            TouchScreen.Tap(Display.Find(wardrobe + "/OnCancelButtonPresed"));
            // Closed with cancel so nothing is saved and the HUD is free for later facts.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(wardrobe) == null, 5), "the wardrobe did not close");
        }

        /// <summary>
        /// Tries to apply a salon style the player lacks and checks that the dialog offers the
        /// shop.
        /// </summary>
        [Fact]
        public void TheBeautySalonOffersTheShopForAStyleNotOwned()
        {
            Assert.True(_start.ReachedHud);
            const string salon = "UiRoot/Popup Canvas/BeautySalon";
            const string dialog = "UiRoot/Popup Canvas/YesNoDialog";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/AppearanceEdit"));
            // The third card is a style not owned.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(salon + "/_cardsScrollView/m_Content/LookUpItemView#3") != null, 5), "the salon did not list the styles");

            TouchScreen.Tap(Display.Find(salon + "/_cardsScrollView/m_Content/LookUpItemView#3"));
            TouchScreen.Tap(Display.Find(salon + "/OnApplyButtonPressed"));
            // The dialog's title text is matched exactly.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog + "/_titleText") == "Not yours yet", 5), "no dialog for a style not owned");
            TouchScreen.Tap(Display.Find(dialog + "/OnYesButtonClick"));
            // Yes opens the shop.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Shop") != null, 5), "the shop was not offered");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Shop/OnCloseButtonClick"));
            // The salon may or may not still be open after the shop closes; cancel is tapped only
            // when it is there.
            if (Display.TryFind(salon + "/OnCancelButtonPresed", out var cancel)) TouchScreen.Tap(cancel);
        }

        /// <summary>
        /// In the interior, checks the out-of-stock notice for the sofa already placed, the sofa's
        /// collection source, and that a floor and walls from stock are laid.
        /// </summary>
        [Fact]
        public void TheInteriorRefusesAnObjectOutOfStockAndLaysAnOwnedFloorAndWalls()
        {
            // WalkTheTour runs first because the interior's list depends on the tour being done.
            Assert.True(_start.ReachedHud);
            // Until the tour's last step is done, the interior lists only what the player owns.
            WalkTheTour();
            const string interior = "UiRoot/Popup Canvas/Interior";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/InteriorEdit"));
            // The first card's presence means the list has loaded.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(interior + "/_cardsScrollView/m_Content/InteriorItemView") != null, 5), "the interior did not list the objects");

            // The one sofa is already in the home.
            TouchScreen.Tap(Display.Find(interior + "/_cardsScrollView/m_Content/InteriorItemView"));
            // The first card is the one sofa, already in the home, so stock is empty.
            TouchScreen.Tap(Display.Find(interior + "/_fromStockButton"));
            // The refusal shows as a neutral context message.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/ContextMessages/Neutral(Clone)") == "None left in stock.", 5), "no out-of-stock notice");

            // The blue sofa is the home set's reward, and its ways to get it say so.
            const string content = "UiRoot/Popup Canvas/GetContent";
            // The second pattern is the blue sofa.
            TouchScreen.Tap(Display.Find(interior + "/_itemPatternSelector/_placeholder/ItemPatternButton#2/Button"));
            TouchScreen.Tap(Display.Find(interior + "/_obtainButton"));
            // The collection option appears among its ways to get it.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(content + "/_nameText") == "Sofa" && FirstStart.Text(content + "/_obtainersContainer/ForCollection") != null, 5), "the sofa's ways to get it did not list the collection");
            TouchScreen.Tap(Display.Find(content + "/_closeButton"));
            // Closing the ways-to-get window leaves the interior open.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(content) == null, 5), "the ways to get the sofa stayed open");

            // A floor replaces the one laid, and the panel closes.
            TouchScreen.Tap(Display.Find(interior + "/_categorySelector/_placeholder/CategorySelectorButtonView#2/Button"));
            // The second category's first card is a floor the player owns.
            TouchScreen.Tap(Display.Find(interior + "/_cardsScrollView/m_Content/InteriorItemView"));
            TouchScreen.Tap(Display.Find(interior + "/_fromStockButton"));
            // Laying it closes the interior.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(interior) == null, 5), "the floor was not laid");

            // So do the walls, the decor's second subcategory.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/InteriorEdit"));
            // Reopened for the walls.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(interior + "/_cardsScrollView/m_Content/InteriorItemView") != null, 5), "the interior did not open again");
            TouchScreen.Tap(Display.Find(interior + "/_categorySelector/_placeholder/CategorySelectorButtonView#2/Button"));
            // The second subcategory of the decor holds the walls.
            TouchScreen.Tap(Display.Find(interior + "/_subcategorySelector/_placeholder/SubCategorySelectorButtonView#2/Button"));
            TouchScreen.Tap(Display.Find(interior + "/_cardsScrollView/m_Content/InteriorItemView"));
            TouchScreen.Tap(Display.Find(interior + "/_fromStockButton"));
            // Putting them up closes the interior as well.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(interior) == null, 5), "the walls were not put up");
        }

        /// <summary>
        /// A second player creates a short club party; the player joins it, and when it runs out
        /// the event's reward and a level-up reward show, after which the player is sent home.
        /// </summary>
        [Fact]
        public void AnEventThatRunsOutPaysItsParticipantAReward()
        {
            Assert.True(_start.ReachedHud);
            const string events = "UiRoot/Popup Canvas/Events";
            // Signs in a second account on the server.
            var other = new OtherPlayer();
            // A public club party with five seats, open to all at level 1, priced 50 soft, and a
            // very short duration so it ends within the fact.
            other.Call("api/events/create", ("title", "Short party"), ("type", "party"), ("duration", "0.15"), ("loc_type", "club"), ("seats", "5"), ("visibility", "public"),
                ("members_type", "all"), ("level_limit", "1"), ("price[soft_currency]", "50"));
            // The events window lists the other player's event under the club tab.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Events"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(events + "/_locationTypeSelector/_placeholder/LocationTypeSelectorButton#2/Button") != null, 5), "no location tabs");
            // The second tab is the club's.
            TouchScreen.Tap(Display.Find(events + "/_locationTypeSelector/_placeholder/LocationTypeSelectorButton#2/Button"));
            // Filled inside the condition below with the row path that shows the party.
            string party = null;
            // Looks through up to eight rows, the first having no suffix, for the one titled
            // "Short party"; Display.Describe adds the hierarchy to the failure message.
            Assert.True(EngineLoop.RunUntil(() => (party = Enumerable.Range(1, 8).Select(n => events + "/_eventsScrollView/m_Content/_eventViewPrefab(Clone)" + (n == 1 ? "" : "#" + n))
                .FirstOrDefault(item => FirstStart.Text(item + "/_nameText") == "Short party")) != null, 5), "the other player's event was not listed" + Display.Describe());
            // Joins the found party.
            TouchScreen.Tap(Display.Find(party + "/_joinEventButton"));

            // Its end pays a hundred experience, a level's worth: both rewards show.
            const string reward = "UiRoot/Popup Canvas/Reward";
            // The event's own reward window comes first.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(reward + "/_congratulationTextLocalizerComponent") == "The event is over.", 15), "the event's reward did not show");
            // The second Reward window is the level reached; the null-conditional guards a window
            // not there yet.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(reward + "#2/_congratulationTextLocalizerComponent")?.StartsWith("You reached level") == true, 5), "the level reached did not show");
            // The level window lists the level's reward.
            Assert.NotNull(FirstStart.Text(reward + "#2/_rewardSubView/_itemsContainer/_itemViewPrefab(Clone)/_textMeshProText"));
            // The later window is closed first, then the first one.
            TouchScreen.Tap(Display.Find(reward + "#2/OnCloseButtonClick"));
            TouchScreen.Tap(Display.Find(reward + "/OnCloseButtonClick"));
            // The event's end sent the player home from its place.
            var locations = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Location.LocationService>();
            // The event's end moves the player home.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player was not sent home");
        }

        /// <summary>
        /// Drags the music slider and checks the saved volume, checks that a cancelled social
        /// sign-in leaves its toggle off, and that the FAQ opens in English.
        /// </summary>
        [Fact]
        public void TheSettingsSaveTheMusicVolumeKeepFacebookOffWithoutSignInAndShowTheFaq()
        {
            Assert.True(_start.ReachedHud);
            const string settings = "UiRoot/Popup Canvas/Settings";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Settings"));
            // The questions button's presence means the settings window is ready.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(settings + "/OnQuestionsButtonClick") != null, 5), "the settings did not open");

            // Half the slider's width down; the volume is kept when the finger lifts.
            var options = ProjectContext.Instance.Container.Resolve<Services.UserOptionsService.IUserOptionsService>();
            // The volume before the drag, for the comparison below.
            var volume = options.MusicVolume;
            // 50 pixels left moves the slider by half its range; e.g. 1.0 becomes 0.5, read
            // without running a frame.
            TouchScreen.Drag(Display.Find(settings + "/_musicVolumeSlider"), new Vector2(-50, 0));
            Assert.Equal(volume - 0.5f, options.MusicVolume, 3);
            // Dragged back so later facts keep the original volume.
            TouchScreen.Drag(Display.Find(settings + "/_musicVolumeSlider"), new Vector2(50, 0));

            // The sign-in stand-in cancels, so the Facebook toggle goes back off.
            TouchScreen.Tap(Display.Find(settings + "/_faceBookToggle"));
            // The toggle's own state is read from its Toggle component.
            Assert.True(EngineLoop.RunUntil(() => !Display.Find(settings + "/_faceBookToggle").GetComponent<UnityEngine.UI.Toggle>().isOn, 5), "Facebook stayed on");

            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Settings/OnQuestionsButtonClick"));
            // The English FAQ starts with its first question.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/FAQ/_document")?.StartsWith("How do I walk?") == true, 5), "the FAQ did not show the English document");
            // Closing the FAQ leaves the settings closed as well.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/FAQ/_closeButton"));
        }

        /// <summary>
        /// Picks the second language and checks the FAQ shows its text, then picks the first and
        /// checks English is back.
        /// </summary>
        [Fact]
        public void TheSecondLanguageSwitchesTheTextsShownAndEnglishComesBack()
        {
            Assert.True(_start.ReachedHud);
            const string settings = "UiRoot/Popup Canvas/Settings";
            // The language rows share a name; "#2" picks the second, no suffix the first.
            const string languages = settings + "/_languagesScrollView/m_Content/_languageViewPrefab(Clone)";
            const string faq = "UiRoot/Popup Canvas/FAQ/_document";

            // The FAQ, which takes the settings' place, is in the language picked last.
            foreach (var (language, faqStart) in new[] { ("#2", "Как ходить?"), ("", "How do I walk?") })
            {
                // The settings are opened anew in each round because the FAQ takes their place.
                TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Settings"));
                // Waits for the chosen language row to exist.
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(languages + language + "/OnClick") != null, 5), "the settings did not list the languages");
                // The tap picks the language before the FAQ opens.
                TouchScreen.Tap(Display.Find(languages + language + "/OnClick"));
                TouchScreen.Tap(Display.Find(settings + "/OnQuestionsButtonClick"));
                // The FAQ's text must start with the expected opening for that language.
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(faq)?.StartsWith(faqStart) == true, 5), "the FAQ was not in the language picked: " + faqStart);
                TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/FAQ/_closeButton"));
                // Both windows gone: the FAQ replaced the settings, so closing it closes both.
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(settings) == null && FirstStart.Text("UiRoot/Popup Canvas/FAQ") == null, 5), "the FAQ stayed");
            }
        }

        /// <summary>
        /// Buys the shop's first bundle for bucks, checks its two items show and the price is
        /// charged, then skips the animation and opens all cards.
        /// </summary>
        [Fact]
        public void ABundleBoughtForBucksIsOpenedAndShowsItsItems()
        {
            Assert.True(_start.ReachedHud);
            // The opening animation's card container, where each card's view is addressed.
            const string opening = "UiRoot/Popup Canvas/BundleOpeningUI/_bundleOpeningAnimationPrefab(Clone)/CardsContainerRectTransform";
            // Hard currency before buying, for the charge check.
            var hard = int.Parse(FirstStart.Text(FirstStart.HardCurrency));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Shop"));
            // The first store card's buy button must exist.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Shop/_shopScrollView/m_Content/_storeCardViewPrefab/OnBuyButtonClick") != null, 5), "the shop did not list its bundles");

            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Shop/_shopScrollView/m_Content/_storeCardViewPrefab/OnBuyButtonClick"));
            // A confirmation asks before buying.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/YesNoDialog/_titleText") == "Buy a bundle?", 5), "no confirmation");
            // Yes buys and opens the bundle.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/YesNoDialog/OnYesButtonClick"));

            // The small box holds the black jeans and the oak table.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(opening + "/_bundleOpenerCardContainerPrefab/_cardPlaceholder/LookUpItemView/ItemName") == "Basic jeans", 10), "the bundle was not opened");
            // The second card's preview picture is checked by its sprite's name.
            Assert.True(EngineLoop.RunUntil(() => Display.Find(opening + "/_bundleOpenerCardContainerPrefab#2/_cardPlaceholder/InteriorItemView/_futureSpriteHandler/_image").GetComponent<UnityEngine.UI.Image>().sprite.name == "preview_oak", 5),
                "the oak table's picture did not load");
            // The box costs 5 hard.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.HardCurrency) == (hard - 5).ToString(), 5), "the box was not charged");

            // A skip lands the cards in their row at once; opening all uncovers each of them.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/BundleOpeningUI/SkipAnimationButton"));
            // After the skip the cards sit in the finish container.
            var row = Display.Find("UiRoot/Popup Canvas/BundleOpeningUI/_cardsFlyInFinishContainer").transform;
            var cards = row.GetComponentsInChildren<Ui.Shop.BundleOpening.BundleOpenerCardContainer>();
            // Exactly two cards, both still covered.
            Assert.Equal(2, cards.Length);
            Assert.All(cards, card => Assert.True(card.Covered.Value));
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/BundleOpeningUI/_openAllButton"));
            // Open all uncovers every card.
            Assert.True(EngineLoop.RunUntil(() => cards.All(card => !card.Covered.Value), 5), "opening all left a card covered");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/BundleOpeningUI/OnCloseButtonPressed"));
            // The bundle view and the shop are both closed to leave the HUD.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Shop/OnCloseButtonClick"));
        }

        /// <summary>
        /// Plays a dance battle: one tap in the first point's window scores, one tap before the
        /// second point's window touches nothing and the point later fails, and the result screen
        /// and HUD reward match.
        /// </summary>
        [Fact]
        public void ADanceBattleScoresATimelyTapMissesALateOneAndReturnsToMain()
        {
            Assert.True(_start.ReachedHud);
            // Soft currency before the battle, for the reward check.
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/DanceBattle"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick") != null, 5), "the battle window did not open");
            // Finding a match loads the battle scene.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick"));
            GameObject player = null;
            // The "Player" object appears once the battle scene has loaded.
            Assert.True(EngineLoop.RunUntil(() => Display.TryFind("Player", out player), 20), "the battle scene did not load");
            // The dancer's bindings live in its own GameObjectContext container.
            var dancer = player.GetComponent<GameObjectContext>().Container;
            // The round clock and score are resolved from that container.
            var clock = dancer.Resolve<DanceBattle.TimeService.ITimeService>();
            var score = dancer.Resolve<DanceBattle.Score.ScoreDataModel>();

            // The round's clock runs with the frames from the round's start.
            Assert.True(EngineLoop.RunUntil(() => clock.CurrentTime > 0, 20), "the round did not start");
            // The timeline's points in their order; the first two are used.
            var points = dancer.Resolve<DanceBattle.TimeLine.DataModel.TimeLineModel>().Points;
            var first = points[0];
            // Waits until the clock is within 30 of the first point's time, inside the point's
            // window.
            Assert.True(EngineLoop.RunUntil(() => clock.CurrentTime >= first.DanceActionPointData.Time - 30, 5), "the clock stopped");
            // Each point's action button is named by the point's id.
            TouchScreen.Tap(Display.Find("Canvas/Actions/" + first.DanceActionPointData.Id));
            // Checked right after the tap, so the tap is handled on the spot.
            Assert.True(first.Success);
            // The score after the first point, compared after the missed one.
            var scored = score.Score.Value;
            Assert.True(scored > 0, "the timely tap did not score");

            // A tap long before the next point's window touches nothing; the point fails when its window ends.
            var second = points[1];
            // Tapped long before the second point's window opens.
            TouchScreen.Tap(Display.Find("Canvas/Actions/" + second.DanceActionPointData.Id));
            // Nothing is recorded for the early tap.
            Assert.False(second.InteractedAtLeastOnce);
            // The point is marked as interacted with only when its window ends without a hit.
            Assert.True(EngineLoop.RunUntil(() => second.InteractedAtLeastOnce, 5), "the missed point was not failed");
            Assert.False(second.Success);
            // The failed point does not change the score.
            Assert.Equal(scored, score.Score.Value);

            // The result screen shows once the round ends.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("Canvas/DanceBattleFinished/Panel/_finishButton") != null, 15), "the battle's result did not show");
            // The player's score on the result screen is the one reached after the two points.
            Assert.Equal(scored.ToString(), FirstStart.Text("Canvas/DanceBattleFinished/Panel/_playerScoreText"));
            // The bot's score is the one it danced.
            var bot = Display.Find("Bot").GetComponent<GameObjectContext>().Container.Resolve<DanceBattle.Score.ScoreDataModel>();
            // The bot's shown score is read from its own container's score model.
            Assert.Equal(bot.Score.Value.ToString(), FirstStart.Text("Canvas/DanceBattleFinished/Panel/_botScoreText"));
            // Finish returns to Main.
            TouchScreen.Tap(Display.Find("Canvas/DanceBattleFinished/Panel/_finishButton"));
            // The stand-in pays 30 coins for a win and 5 for a loss; the HUD counts them in as they fly.
            var paid = new[] { (soft + 30).ToString(), (soft + 5).ToString() };
            // 30 coins for a win or 5 for a loss, depending on the bot's score; either counts once
            // the HUD has caught up.
            Assert.True(EngineLoop.RunUntil(() => paid.Contains(FirstStart.Text(FirstStart.SoftCurrency)), 30),
                "the HUD did not come back with the battle's reward " + string.Join("\n", _start.Exceptions));
            // The battle scene is gone once Main is back.
            Assert.False(Display.TryFind("Player", out _));
        }

        /// <summary>
        /// Plays battles until a fourth dance, then checks the rating window: five stars lead to
        /// thanks, two stars to a comment sent to support with the rating, and a later five-star
        /// rating opens the store page.
        /// </summary>
        [Fact]
        public void AfterAFourthDanceTheGameAsksForARatingAndALowOneGoesToSupportWithItsComment()
        {
            Assert.True(_start.ReachedHud);
            // The dance count comes from the character's stats on each call.
            int Dances() => GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterStatsModel.DanceCount;
            // The tour's dialog hides the dialogs' layer, where the rating shows, until it is walked.
            WalkTheTour();
            // Battles left to themselves until the fourth; Main asks for a rating when it comes back after it.
            while (Dances() <= 3) PlayABattleLeftToItself();
            // The rating window sits on the dialog canvas, not the popup canvas.
            const string rate = "UiRoot/Dialog Canvas/RateGameWindow";
            // Main asks for the rating when it returns after the fourth dance.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(rate + "/_rateGamePanel/OnApplyRatingButtonClick") != null, 10), "no rating was asked for");

            // Five stars thank the player and offer the store; back on the stars, two ask for a comment, which goes to support with the rating.
            TouchScreen.Tap(Display.Find(rate + "/_rateGamePanel/Star5"));
            // Applying five stars shows the thanks panel, not the comment panel.
            TouchScreen.Tap(Display.Find(rate + "/_rateGamePanel/OnApplyRatingButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(rate + "/_gratitudePanel") != null && FirstStart.Text(rate + "/_commentaryPanel") == null, 5), "a high rating did not lead to the store's thanks");
            // Back from the thanks to the stars.
            TouchScreen.Tap(Display.Find(rate + "/_gratitudePanel/OnBackToRatePanelButtonClick"));
            // The number of support requests before the low rating, to count the one it sends.
            var sent = ZendeskSDK.ZDKRequestProvider.CreatedRequests.Count;
            TouchScreen.Tap(Display.Find(rate + "/_rateGamePanel/Star2"));
            // Two stars ask for a comment.
            TouchScreen.Tap(Display.Find(rate + "/_rateGamePanel/OnApplyRatingButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(rate + "/_commentaryPanel") != null, 5), "a low rating did not ask for a comment");
            // The comment is typed into its input field.
            Display.Type(rate + "/_commentaryPanel/CommentaryInputField Too few songs");
            TouchScreen.Tap(Display.Find(rate + "/_commentaryPanel/OnSendCommentaryButtonClick"));
            // Exactly one new support request.
            Assert.Equal(sent + 1, ZendeskSDK.ZDKRequestProvider.CreatedRequests.Count);
            // The request's description holds the comment and the rating as lines.
            var request = ZendeskSDK.ZDKRequestProvider.CreatedRequests.Last().Description;
            Assert.Contains("Description: Too few songs", request);
            Assert.Contains("Game Rate: 2", request);
            // Closed before the window is shown again by hand.
            TouchScreen.Tap(Display.Find(rate + "/OnCloseButtonClick"));

            // Shown again as the rule shows it after its wait, five stars and the thanks' store button open the game's store page and keep the rating.
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            // Shown directly through the UI manager, as the rule would show it after its wait.
            main.Resolve<Ui.UiManager>().Show<Ui.RateGameWindow.RateGameWindowView>();
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(rate + "/_rateGamePanel/Star5") != null, 5), "the rating did not show again");
            TouchScreen.Tap(Display.Find(rate + "/_rateGamePanel/Star5"));
            TouchScreen.Tap(Display.Find(rate + "/_rateGamePanel/OnApplyRatingButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(rate + "/_gratitudePanel") != null, 5), "a high rating did not lead to the store's thanks");
            // The store button of the thanks panel opens the store page.
            TouchScreen.Tap(Display.Find(rate + "/_gratitudePanel/OnRateInStoreButtonClick"));
            // The last URL opened is the store page built from the application's identifier.
            Assert.Equal("https://play.google.com/store/apps/details?id=" + Application.identifier, Application.OpenedUrls.Last());
            // The rating service keeps the five stars.
            Assert.Equal(5, main.Resolve<Services.GameRatingService>().Value);
            // The window closes after the store button.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(rate) == null, 5), "the rating stayed open");
            // The last battle's coins have flown into the HUD's counter before the next test reads it.
            var stats = main.Resolve<Services.CharacterStateService>().CharacterStatsModel;
            // Waits for the battles' coins to reach the HUD so the next fact reads a settled
            // counter.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == stats.Coins.ToString(), 10), "the battles' coins did not reach the HUD");
        }

        /// <summary>A battle from the HUD, left to itself to its end, and back to Main.</summary>
        public static void PlayABattleLeftToItself()
        {
            // Starts a battle from the HUD and lets it run to its end without input.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/DanceBattle"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick") != null, 5), "the battle window did not open");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/StartDanceBattle/OnFindMatchButtonClick"));
            // The battle plays itself out; this waits for the result screen.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("Canvas/DanceBattleFinished/Panel/_finishButton") != null, 40), "the battle did not finish");
            // Finish returns to Main.
            TouchScreen.Tap(Display.Find("Canvas/DanceBattleFinished/Panel/_finishButton"));
            // The HUD's battle button returning is the sign that Main is back.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Screen Canvas/HudDefault/DanceBattle") != null, 45), "Main did not come back");
        }

        /// <summary>
        /// Asks to buy for 25 coins more than the player has; the game offers the missing coins for
        /// a buck, and yes completes the exchange and the purchase's callback.
        /// </summary>
        [Fact]
        public void CoinsShortForAPurchaseAreBoughtForBucksBeforeItGoesOn()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            // Coins and bucks are read from the stats model, not the HUD.
            var stats = main.Resolve<Services.CharacterStateService>().CharacterStatsModel;
            var coins = stats.Coins;
            var bucks = stats.Bucks;
            // Set by the purchase's callback.
            var bought = false;
            // The amount asked for is coins + 25, so exactly 25 are missing.
            main.Resolve<Services.BuyForGameCurrencyService>().BuyForSoftCurrency(coins + 25, () => bought = true);

            // The 25 coins missing cost a buck at the stand-in's rate of a hundred coins a buck.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/YesNoDialog/_titleText") == "Not enough coins", 5), "the exchange was not offered");
            // The dialog names the 25 missing coins and one buck, at the server's rate of a
            // hundred coins a buck.
            Assert.Equal("Get 25 coins for 1 bucks?", FirstStart.Text("UiRoot/Popup Canvas/YesNoDialog/_mainText"));
            // The callback waits for the answer.
            Assert.False(bought);
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/YesNoDialog/OnYesButtonClick"));
            // Yes runs the exchange and then the callback.
            Assert.True(EngineLoop.RunUntil(() => bought, 5), "the purchase did not go on after the exchange");
            // The HUD shows coins + 25 and bucks - 1: the exchange landed, and the callback here
            // only sets a flag, so nothing is spent after it.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == (coins + 25).ToString() && FirstStart.Text(FirstStart.HardCurrency) == (bucks - 1).ToString(), 5),
                "the HUD did not show the exchange");
        }

        /// <summary>
        /// Walks the tour if it has not been walked and checks that the tutorial's end was recorded
        /// and its dialog is gone.
        /// </summary>
        [Fact]
        public void ANewPlayersTutorialRunsItsStepsToTheEndAndRecordsIt()
        {
            Assert.True(_start.ReachedHud);
            // The stand-in's tour asks for the city map, then for the club; the city map test may have walked it already.
            const string dialog = "UiRoot/Tutorial Canvas/TutorialDialog/_messageUiTextLocalizerComponent";
            // The tutorial's state file in the game's persistent data folder.
            var state = Path.Combine(Application.persistentDataPath, "tutor_state.json");
            WalkTheTour();
            // The file reads "Finished" once the tutorial ends.
            Assert.True(EngineLoop.RunUntil(() => File.ReadAllText(state) == "Finished", 5), "the tutorial's end was not recorded");
            // No tutorial dialog is left.
            Assert.Null(FirstStart.Text(dialog));
        }

        /// <summary>Walks the stand-in's tour, unless it was walked already: the city map, then the club, then home.</summary>
        internal static void WalkTheTour()
        {
            // Walks the tour only if the state file does not already read "Finished", since any
            // fact may have walked it before.
            const string dialog = "UiRoot/Tutorial Canvas/TutorialDialog/_messageUiTextLocalizerComponent";
            // The state file is read without an existence check.
            if (File.ReadAllText(Path.Combine(Application.persistentDataPath, "tutor_state.json")) == "Finished") return;
            var locations = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Location.LocationService>();
            // The tour's first step asks for the city map.
            Assert.Equal("Open the city map to see where you can go.", FirstStart.Text(dialog));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Map"));
            // Opening the map moves the tour to its club step.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog) == "Tap the club to go there.", 5), "the tour did not go on when the map opened");
            TouchScreen.Tap(Display.Find("UiRoot/MetaMap Canvas/Default/club"));
            // Tapping the club on the map loads it.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the club did not load");
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // Home again, which ends the tour.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player did not get home");
        }

        /// <summary>
        /// Creates an event from the events window, checks its durations and price, that the charge
        /// matches, that the player is taken to its place, that another player's join and leave are
        /// counted, and that a guest's messages do a daily quest stage.
        /// </summary>
        [Fact]
        public void AnEventCreatedFromTheEventsWindowIsChargedAndTakesThePlayerToItsLocation()
        {
            Assert.True(_start.ReachedHud);
            // The event creation window, whose fields are addressed under it.
            const string create = "UiRoot/Popup Canvas/EventCreate";
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency));
            // The location service follows the move to the event's place.
            var locations = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Location.LocationService>();
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Events"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Events/OnCreateEventButtonClick") != null, 5), "the events window did not open");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Events/OnCreateEventButtonClick"));
            // The form opens with the club as its location.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(create + "/_eventLocationText") == "Club", 5), "the event form did not open");

            // The name typed becomes the event's name, returned by LeaveCurrentEvent at the end.
            Display.Type(create + "/_nameInputField Big party");
            // The durations listed are the table's minutes, and the server charges the price the window works out from the table.
            Assert.Equal(new[] { "30", "60" }, Display.Find(create + "/_durationsCentralElementSelectionScrollView").GetComponentsInChildren<UnityEngine.UI.Text>()
                .Select(text => text.text).Where(text => text.Length > 0 && text.All(char.IsDigit)));
            // Members picked from the list change the price: colleagues cost less than everyone.
            int Price() => int.Parse(FirstStart.Text(create + "/_createEventButtonText").Substring("Create for ".Length));
            // The price for all members, before the members are changed; the button text after
            // "Create for " is parsed, e.g. "Create for 40" gives 40.
            var forAll = Price();
            // Opening the members dropdown changes the members picked to a cheaper choice.
            TouchScreen.Tap(Display.Find(create + "/_membersDropdown"));
            // The price falls below the price for all.
            Assert.True(EngineLoop.RunUntil(() => Price() < forAll, 5), "the members picked did not change the price");
            var price = Price();
            var stats = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterStatsModel;
            // Coins before creation, compared with the stats model after.
            var coins = stats.Coins;
            TouchScreen.Tap(Display.Find(create + "/OnCreateEventButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(create) == null, 5), "the form stayed open");
            // The server charges exactly the price the window showed.
            Assert.True(EngineLoop.RunUntil(() => stats.Coins == coins - price, 5), "the event's price was not charged");
            // The player is taken to the club.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the event's location did not load");
            // The new event counts its owner once, and another player who joins is counted too.
            var manager = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Events.EventManager>();
            // The creator counts once.
            Assert.Equal(1, manager.CurrentEvent.PlayersCount);
            var other = new OtherPlayer();
            // The other player joins by the event's id.
            other.Call("api/events/join", ("id", manager.CurrentEvent.id.ToString()));
            // The count rises to two.
            Assert.True(EngineLoop.RunUntil(() => manager.CurrentEvent.PlayersCount == 2, 5), "the joining player was not counted");
            // The joining player enters the event's place, and leaves it as it leaves the event.
            var avatar = "MapView/Avatar View (" + other.Cid + ")";
            // The joining player's avatar appears on the map by its character id.
            Assert.True(EngineLoop.RunUntil(() => Display.TryFind(avatar, out _), 5), "the joining player did not show in the event's place");
            // Two messages from a guest do the daily quest's reading stage.
            var reading = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Quests.QuestsManager>().Quests
                .Single(quest => quest.QuestData.Def.QId == "daily_chat").Stages.Single();
            // The player's character id as text, the recipient of the guest's messages.
            var me = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterId.ToString();
            // Two messages from the guest are what the reading stage needs.
            other.Call("ajax/send_message", ("rcid", me), ("text", "Hi"));
            other.Call("ajax/send_message", ("rcid", me), ("text", "Welcome"));
            // The stage's status turns to success.
            Assert.True(EngineLoop.RunUntil(() => reading.StageData.Status == Services.Quests.SocketEventsData.Status.Success, 5), "the guest's messages read did not do the stage");
            // The guest leaves the event.
            other.Call("api/events/leave");
            Assert.True(EngineLoop.RunUntil(() => manager.CurrentEvent.PlayersCount == 1, 5), "the leaving player was not counted");
            // Its avatar leaves the map.
            Assert.True(EngineLoop.RunUntil(() => !Display.TryFind(avatar, out _), 5), "the leaving player stayed in the event's place");
            // The participants window shows the event's name, which must be the one typed.
            Assert.Equal("Big party", LeaveCurrentEvent(locations));
        }

        /// <summary>Leaves the event the player is in from its participants' window, which the HUD's events button opens; gives the event's name.</summary>
        private static string LeaveCurrentEvent(Services.Location.LocationService locations)
        {
            // Opens the participants window from the HUD's events button while in an event, reads
            // the event's name, leaves with confirmation and waits for home.
            const string participants = "UiRoot/Popup Canvas/EventParticipants";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Events"));
            // The leave button's presence means the participants window is ready.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(participants + "/OnLeaveButtonClick") != null, 5), "the event's participants did not show");
            // Read before leaving, while the window is open.
            var name = FirstStart.Text(participants + "/_eventNameText");
            TouchScreen.Tap(Display.Find(participants + "/OnLeaveButtonClick"));
            // Leaving asks first.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/YesNoDialog") != null, 5), "no question before leaving the event");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/YesNoDialog/OnYesButtonClick"));
            // Home loaded and the participants window gone.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading && FirstStart.Text(participants) == null, 10), "the player did not get home");
            return name;
        }

        /// <summary>
        /// Waits for the reward limit to refill by one unit.
        /// </summary>
        [Fact]
        public void TheRewardLimitRefillsAUnitEachPeriod()
        {
            Assert.True(_start.ReachedHud);
            // The stand-in's limit refills one unit every ten seconds, up to a hundred.
            var limit = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Ui.Mainscreen.RewardLimitTimer.RewardLimitService>();
            // The limit before waiting; the server refills one unit every ten seconds.
            var before = limit.CurrentLimit.Value;
            // At the maximum no refill would happen, so the fact needs room below it.
            Assert.True(before < limit.MaxLimit);
            // Waits for exactly one more unit, with some margin over the ten-second period.
            Assert.True(EngineLoop.RunUntil(() => limit.CurrentLimit.Value == before + 1, 12), "the limit did not refill");
        }

        /// <summary>
        /// Checks the scheduled return reminder and that logging writes into the session's log
        /// files.
        /// </summary>
        [Fact]
        public void TheStartSchedulesAReturnReminderAndLogsUnderTheDataFolder()
        {
            // The reminder is scheduled at the start, so the fact only reads it.
            Assert.True(_start.ReachedHud);
            // A reminder to come back a day after the session, in the player's language.
            Assert.Contains(Assets.SimpleAndroidNotifications.NotificationManager.Scheduled.Values,
                reminder => reminder.Delay == TimeSpan.FromDays(1) && reminder.Message == "Come back, your friends miss you!");

            // The session's log is written as it goes.
            UnityEngine.Debug.Log("a line for the session's log");
            // The log files under the persistent data folder's logs directory.
            var logs = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "logs"));
            // Any of the files holding the line counts; the log is written as lines come in.
            Assert.Contains(logs, log => File.ReadAllText(log).Contains("a line for the session's log"));
        }

        /// <summary>
        /// Checks that a pack waiting when the game goes into the background is sent when it comes
        /// back, before any frame runs.
        /// </summary>
        [Fact]
        public void TheEventLogSendsItsWaitingPackWhenTheGameComesBackFromTheBackground()
        {
            // The return handling runs outside the engine's frames, which is what the final wait
            // depends on.
            Assert.True(_start.ReachedHud);
            // A first return sends what waited before, so the next pack holds a few events only.
            Program.Execute("pause");
            // This first pause and resume sends what waited from earlier, so the pack built next
            // holds only a few events.
            Program.Execute("resume");
            // One unit of time lets that sending finish.
            EngineLoop.RunFor(1);
            // A unique task name, so only this fact's event is looked for in the log.
            var task = "return_" + Guid.NewGuid().ToString("N");
            // Logs an event that waits in the next pack.
            ProjectContext.Instance.Container.Resolve<Services.GrafanaService>().LogInitQueueTaskStarted(task);
            // Paused before any frame can send it.
            Program.Execute("pause");
            // Real time passes with no frames run.
            System.Threading.Thread.Sleep(500);
            // Not collected yet, so the pack was not sent while paused.
            Assert.DoesNotContain(task, CollectedSinceStart());
            // Back from the background, it is sent before any frame runs, so before the logger's own timer.
            Program.Execute("resume");
            // SpinWait waits without running frames, so the event can only arrive if the resume
            // itself sends it.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => CollectedSinceStart().Contains(task), 5000), "the waiting pack was not sent on return");
        }

        /// <summary>
        /// Opens the starter collection from the list, steps to the next collection, and checks
        /// that closing it closes the list too.
        /// </summary>
        [Fact]
        public void TheCollectionsListOpensACollectionAndStepsToTheNext()
        {
            Assert.True(_start.ReachedHud);
            // The first cell of the list's scroller.
            const string list = "UiRoot/Popup Canvas/CollectionsList/_scrollerDelegate/scroller/cellViewCellsPrefab/CollectionItemView0";
            const string collection = "UiRoot/Popup Canvas/Collection";
            // The first reward item's text in the collection window.
            const string reward = collection + "/_rewardSubView/_itemsContainer/_itemViewPrefab(Clone)/_textMeshProText";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Collections"));
            // The starter set is first in the list.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(list + "/NameText") == "Starter set", 5), "the list did not show the starter collection");

            // The starter set pays 50 coins; the next, the home set, pays 5 bucks.
            TouchScreen.Tap(Display.Find(list));
            // The starter set's reward shows as 50.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(reward) == "50", 5), "the starter collection did not open");
            // Its preview shows the shirt's name.
            Assert.Equal("Basic shirt", FirstStart.Text(collection + "/_itemPreviewNameTextMeshProLocalizerComponent"));
            TouchScreen.Tap(Display.Find(collection + "/OnNextCollectionButtonClick"));
            // The next collection, the home set, shows a reward of 5.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(reward) == "5", 5), "the next collection did not show");
            TouchScreen.Tap(Display.Find(collection + "/OnCloseButtonClick"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection) == null, 5), "the collection stayed open");
            // The list opened the collection, so it closes with it.
            Assert.Null(FirstStart.Text("UiRoot/Popup Canvas/CollectionsList"));
        }

        /// <summary>
        /// Searches the collections list by name, filters by completion, clears the search, and
        /// checks the sort orders within each kind.
        /// </summary>
        [Fact]
        public void TheCollectionsListFindsACollectionByNameFiltersByPiecesCollectedAndSortsByThem()
        {
            Assert.True(_start.ReachedHud);
            const string list = "UiRoot/Popup Canvas/CollectionsList";
            // The first cell's name text.
            const string first = list + "/_scrollerDelegate/scroller/cellViewCellsPrefab/CollectionItemView0/NameText";
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            var localization = main.Resolve<Services.Localization.ILocalizationService>();
            // Collections keyed by their translated names, which must be unique or ToDictionary
            // throws.
            var byName = main.Resolve<Services.CollectionsService.CollectionsService>().Collections.ToDictionary(c => localization.Translate(c.NameI18N));
            // The collections whose name texts are active in the scroller, in the order shown; a
            // name missing from the dictionary throws.
            Services.CollectionsService.Collection[] Listed() => Display.Find(list + "/_scrollerDelegate/scroller").GetComponentsInChildren<TMPro.TMP_Text>()
                .Where(text => text.name == "NameText").Select(text => byName[text.text]).ToArray();
            // The clothes' section, which comes first and so is always in view.
            string Clothes(IEnumerable<Services.CollectionsService.Collection> collections) =>
                string.Join(", ", collections.Where(c => c.CollectionDefinition.CollectionType == "clothes").Select(c => c.NameI18N).OrderBy(n => n));
            // Within a kind's section, each set has no more (or, decreasing, no fewer) pieces than the next.
            bool SortedBy(int sign) => Listed() is var listed && listed.Zip(listed.Skip(1)).All(pair => pair.First.CollectionDefinition.CollectionType != pair.Second.CollectionDefinition.CollectionType
                || sign * pair.First.ItemsCollected.Value.CompareTo(pair.Second.ItemsCollected.Value) <= 0);

            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Collections"));
            // The list opens with the starter set first.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(first) == "Starter set", 5), "the list did not show the starter collection first");
            // Searching "Home" narrows the list.
            Display.Type(list + "/_searchInputField Home");
            // Only the home set remains.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(first) == "Home set" && Listed().Length == 1, 5), "the search did not find the home collection alone");

            // A set is completed by its pieces: no set starts with all of them, and a set filled in play moves across.
            // A filter keeps the search, until the search is cleared.
            TouchScreen.Tap(Display.Find(list + "/_filterMenu/Uncompleted"));
            // Assert.False on the wait: the filter must keep the search's one result for the full
            // two units.
            Assert.False(EngineLoop.RunUntil(() => FirstStart.Text(first) != "Home set" || Listed().Length != 1, 2), "the uncompleted filter dropped the search");
            // Typing with no text clears the search field.
            Display.Type(list + "/_searchInputField");
            // Compares only the clothes section, sorted by name key, against the collections short
            // of a piece.
            Assert.True(EngineLoop.RunUntil(() => Clothes(Listed()) == Clothes(byName.Values.Where(c => c.ItemsCollected.Value < c.ItemsCount)), 5), "the uncompleted filter did not keep the sets short of a piece");
            TouchScreen.Tap(Display.Find(list + "/_filterMenu/Completed"));
            // Completed sets are those with every piece.
            Assert.True(EngineLoop.RunUntil(() => Clothes(Listed()) == Clothes(byName.Values.Where(c => c.ItemsCollected.Value == c.ItemsCount)), 5), "the completed filter did not keep the sets with every piece");
            TouchScreen.Tap(Display.Find(list + "/_filterMenu/All"));
            // All shows every collection again.
            Assert.True(EngineLoop.RunUntil(() => Clothes(Listed()) == Clothes(byName.Values), 5), "the list did not come back whole");
            TouchScreen.Tap(Display.Find(list + "/_filterMenu/Increase"));
            // Ascending: within a kind each set has no more pieces than the next; e.g. 2 then 3
            // gives -1, allowed, and 3 then 2 gives 1, not allowed.
            Assert.True(EngineLoop.RunUntil(() => SortedBy(1), 5), "the increase did not put the fewest collected first");
            TouchScreen.Tap(Display.Find(list + "/_filterMenu/Decrease"));
            // Descending with the sign reversed.
            Assert.True(EngineLoop.RunUntil(() => SortedBy(-1), 5), "the decrease did not put the most collected first");

            // The list closes with a collection it opened.
            TouchScreen.Tap(Display.Find(list + "/_scrollerDelegate/scroller/cellViewCellsPrefab/CollectionItemView0"));
            // The first cell opens its collection.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Collection/OnCloseButtonClick") != null, 5), "the collection did not open");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Collection/OnCloseButtonClick"));
            // Closing the collection closes the list.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(list) == null, 5), "the list stayed open");
        }

        /// <summary>
        /// The starter set lacks a piece the player cannot afford with recyclate; a gift box from
        /// another player completes it, and its reward is paid once.
        /// </summary>
        [Fact]
        public void ACollectionShortOfRecyclateIsCompletedByAGiftAndPaysItsReward()
        {
            Assert.True(_start.ReachedHud);
            // The player's character id, the gift's target.
            var me = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterId;
            const string starter = "UiRoot/Popup Canvas/CollectionsList/_scrollerDelegate/scroller/cellViewCellsPrefab/CollectionItemView0";
            const string collection = "UiRoot/Popup Canvas/Collection";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Collections"));
            // The starter set is first in the list.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(starter + "/NameText") == "Starter set", 5), "the list did not show the starter collection");
            TouchScreen.Tap(Display.Find(starter));

            // The starter set's missing piece costs more recyclate than the player has.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_obtainFullCollectionForRecyclateButton") != null, 5), "the starter collection was not short of an item");
            // The obtain-with-recyclate button is there only while a piece is missing.
            TouchScreen.Tap(Display.Find(collection + "/_obtainFullCollectionForRecyclateButton"));
            // The player lacks the recyclate, so a notice shows.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/ContextMessages/Neutral(Clone)") == "Not enough recyclate.", 5), "no notice for wanting recyclate");
            // Closed before the gift arrives.
            TouchScreen.Tap(Display.Find(collection + "/OnCloseButtonClick"));

            // Another player's ring comes in a box that holds the starter set's clothes.
            new OtherPlayer().Call("api/gifts/send_paid_gift", ("gift_id", "ring"), ("target_id", me.ToString()));
            // Notification finds the first shown notification whose header starts with the text,
            // or null.
            Assert.True(EngineLoop.RunUntil(() => Notification("A ring for you") != null, 5), "the ring was not notified");
            // Accepting the gift's notification opens the gifts shop.
            TouchScreen.Tap(Display.Find(Notification("A ring for you") + "/_yesButton/OnAcceptButtonPressed"));
            const string box = "UiRoot/Popup Canvas/Shop/_giftsScrollView/m_Content/_giftCardViewPrefab";
            // The ring's box is the first gift card.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(box + "/_nameText") == "Ring box", 5), "the gifts shop did not hold the ring's box");
            TouchScreen.Tap(Display.Find(box + "/OnOpenButtonClicked"));
            // The opening's close button shows once the box opens.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/BundleOpeningUI/OnCloseButtonPressed") != null, 5), "the box did not open");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/BundleOpeningUI/SkipAnimationButton"));
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/BundleOpeningUI/OnCloseButtonPressed"));
            // Closing the shop leaves the HUD for the collections list.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Shop/OnCloseButtonClick"));

            // The full collection pays its reward once.
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency));
            // The list is reopened to see the completed set.
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Collections"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(starter + "/NameText") == "Starter set", 5), "the list did not show again");
            TouchScreen.Tap(Display.Find(starter));
            // The reward button appears once every piece is owned.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_collectRewardButton") != null, 5), "the full collection did not offer its reward");
            TouchScreen.Tap(Display.Find(collection + "/_collectRewardButton"));
            // The reward is 50 soft.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == (soft + 50).ToString(), 5), "the collection's reward was not paid");
            // The button leaves, so the reward cannot be taken twice.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(collection + "/_collectRewardButton") == null, 5), "the reward was offered again");
            TouchScreen.Tap(Display.Find(collection + "/OnCloseButtonClick"));
        }

        /// <summary>
        /// Finds Anna among the club's characters, talks to her, and checks that her dialog's first
        /// button opens the quests.
        /// </summary>
        [Fact]
        public void TalkingToAnNpcWithAQuestStageShowsItsDialogWhoseButtonOpensTheQuests()
        {
            Assert.True(_start.ReachedHud);
            const string dialog = "UiRoot/Popup Canvas/NpcDialog";
            var map = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Map.MapModel>();
            // Set inside the wait below and after it.
            string npc = null, talk = null;
            var locations = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Location.LocationService>();
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
            // NPC ids 0 and 1 are searched for the one whose base id is "anna"; the as cast gives
            // null for characters that are not NPCs.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading
                && (npc = Enumerable.Range(0, 2).Where(id => (map.GetCharacterById(id) as Map.Objects.Characters.NpcViewModel)?.BaseId == "anna").Select(id => "MapView/Avatar View (" + id + ")").FirstOrDefault()) != null
                && Display.TryFind(npc, out _), 10), "Anna did not show in the club");
            // The talk button of the NPC's menu.
            talk = npc + "/MenuCanvas(Clone)/NpcCharacterMenuView/_buttonsContainer/_actionButtonContainerPrefab(Clone)/MenuButtonView/OnClick";

            // Anna is the one to talk to for the "meet Anna" quest; her dialog's first button opens the quests.
            TouchScreen.Tap(Display.Find(npc));
            // Tapping Anna opens her menu.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(talk) != null, 5), "Anna's menu did not open");
            TouchScreen.Tap(Display.Find(talk));
            // Her dialog's text is matched exactly.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog + "/_messageUiTextLocalizerComponent") == "Hello! Ready for your first quest?", 5), "Anna's dialog did not show");
            TouchScreen.Tap(Display.Find(dialog + "/_firstButtonsContainer/ButtonView/OnButtonClicked"));
            // The quests window opening shows the button's action.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Quests/OnCloseButtonPressed") != null, 5), "the dialog's button did not open the quests");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Quests/OnCloseButtonPressed"));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // Home again for later facts.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player did not get home");
        }

        /// <summary>
        /// Taps the player's own avatar: its menu opens the profile and closes, then a wave from
        /// its second page is performed; an NPC in the club opens the NPC menu.
        /// </summary>
        [Fact]
        public void ATappedCharacterOpensTheMenuOfItsKindWhichOpensTheProfileAndPerformsAGreeting()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            var me = main.Resolve<Services.CharacterStateService>().CharacterId;
            // The player's avatar is named with its character id.
            var avatar = "MapView/Avatar View (" + me + ")";
            const string buttons = "/MenuCanvas(Clone)/MyCharacterMenuView/_buttonsContainer/_actionButtonContainerPrefab(Clone)";
            TouchScreen.Tap(Display.Find(avatar));
            // The own-character menu's second button opens the profile.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(avatar + buttons + "#2/MenuButtonView/OnClick") != null, 5), "the character's menu did not open");

            TouchScreen.Tap(Display.Find(avatar + buttons + "#2/MenuButtonView/OnClick"));
            Assert.True(EngineLoop.RunUntil(() => !string.IsNullOrEmpty(FirstStart.Text("UiRoot/Popup Canvas/Profile/_nameText")), 5), "the profile did not open");
            // The menu closed when the profile opened.
            Assert.Null(FirstStart.Text(avatar + "/MenuCanvas(Clone)"));
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Profile/OnCloseButtonClick"));

            // The second page's greetings hold the wave the player owns: it is performed for the location to see.
            var waves = new List<int>();
            // Collects the initiators of single interactions to see the wave performed.
            ProjectContext.Instance.Container.Resolve<Services.Network.MultiplayerService>().SingleInteractionCreated += interaction => waves.Add(interaction.InitiatorId);
            TouchScreen.Tap(Display.Find(avatar));
            // The seventh button goes to the menu's second page.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(avatar + buttons + "#7/MenuButtonView/OnClick") != null, 5), "the character's menu did not open again");
            TouchScreen.Tap(Display.Find(avatar + buttons + "#7/MenuButtonView/OnClick"));
            // The first button of the second page opens the greetings.
            TouchScreen.Tap(Display.Find(avatar + buttons + "/MenuButtonView/OnClick"));
            // The greeting's picture is checked by sprite name once it has loaded.
            Assert.True(EngineLoop.RunUntil(() => Display.Find(avatar + buttons + "/MenuButtonView/_futureSpriteHandler/_image").GetComponent<UnityEngine.UI.Image>().sprite?.name == "wave", 5), "the greetings did not show the wave");
            TouchScreen.Tap(Display.Find(avatar + buttons + "/MenuButtonView/OnClick"));
            // The wave is announced with the player as initiator.
            Assert.True(EngineLoop.RunUntil(() => waves.Contains(me), 5), "the wave was not performed");

            // An NPC of the club opens the NPC's menu.
            var locations = main.Resolve<Services.Location.LocationService>();
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
            // NPC id 0 in the club is used for the NPC's menu.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading && Display.TryFind("MapView/Avatar View (0)", out _), 10), "the club's NPC did not show");
            TouchScreen.Tap(Display.Find("MapView/Avatar View (0)"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("MapView/Avatar View (0)/MenuCanvas(Clone)/NpcCharacterMenuView") != null, 5), "the NPC's menu did not open");
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // Home again for later facts.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player did not get home");
        }

        /// <summary>
        /// Another player visits the player's home: tapping it opens the others' menu, its profile
        /// offers no rename, a paid gift is charged and arrives, and a second free flower is
        /// refused while it cools down.
        /// </summary>
        [Fact]
        public void AnotherPlayerInTheHomeOpensTheOthersMenuAndReceivesGifts()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            var me = main.Resolve<Services.CharacterStateService>().CharacterId;
            // A second signed-in account, placed in the player's home by VisitHomeOf.
            var other = new OtherPlayer();
            var avatar = other.VisitHomeOf(me);

            // Tapping the visitor opens the others' menu.
            TouchScreen.Tap(Display.Find(avatar));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(avatar + "/MenuCanvas(Clone)/OthersCharacterMenuView") != null, 5), "the other player's menu did not open");
            var menu = avatar + "/MenuCanvas(Clone)/OthersCharacterMenuView/_buttonsContainer/_actionButtonContainerPrefab(Clone)";
            // The visitor's profile, on the menu's second page, offers no rename.
            TouchScreen.Tap(Display.Find(menu + "#7/MenuButtonView/OnClick"));
            // Looks through up to eight menu buttons for the one labelled "Profile"; First throws
            // when there is none.
            var profileButton = Enumerable.Range(1, 8).Select(n => menu + (n == 1 ? "" : "#" + n) + "/MenuButtonView").First(button => FirstStart.Text(button + "/_text") == "Profile");
            TouchScreen.Tap(Display.Find(profileButton + "/OnClick"));
            // The profile shows the visitor's id, not the player's.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Profile/_userIdTextLocalizerComponent") == "ID: " + other.Cid, 5), "the visitor's profile did not open");
            // No rename button on another player's profile.
            Assert.Null(FirstStart.Text("UiRoot/Popup Canvas/Profile/_changeNameButton"));
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Profile/OnCloseButtonClick"));
            TouchScreen.Tap(Display.Find(avatar));
            // The menu opens again before the gift pages.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(menu + "#7/MenuButtonView/OnClick") != null, 5), "the other player's menu did not open again");
            // The second page's gifts: the first is the paid teddy, a big box for the visitor for 100 coins.
            var coins = main.Resolve<Services.CharacterStateService>().CharacterStatsModel.Coins;
            // The seventh button opens the menu's second page; its first button opens the gifts.
            TouchScreen.Tap(Display.Find(menu + "#7/MenuButtonView/OnClick"));
            TouchScreen.Tap(Display.Find(menu + "/MenuButtonView/OnClick"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(menu + "#4/MenuButtonView/OnClick") != null, 5), "the gifts did not show");
            // The first gift is the paid teddy.
            TouchScreen.Tap(Display.Find(menu + "/MenuButtonView/OnClick"));
            // The teddy costs 100 coins.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == (coins - 100).ToString(), 5), "the paid gift was not charged");
            // The visitor opens the big box it was sent; Post asserts the call had no error.
            Assert.NotNull(other.Call("api/bundles/open", ("bundleId", "big_box")));

            // A free flower gives a small box; a second one is refused while it cools down.
            for (var flower = 1; flower <= 2; flower++)
            {
                // The loop repeats the menu steps for each flower.
                TouchScreen.Tap(Display.Find(avatar));
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(menu + "#7/MenuButtonView/OnClick") != null, 5), "the other player's menu did not open again");
                TouchScreen.Tap(Display.Find(menu + "#7/MenuButtonView/OnClick"));
                TouchScreen.Tap(Display.Find(menu + "/MenuButtonView/OnClick"));
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(menu + "#4/MenuButtonView/OnClick") != null, 5), "the gifts did not show again");
                // The second gift is the free flower.
                TouchScreen.Tap(Display.Find(menu + "#2/MenuButtonView/OnClick"));
                // The visitor's attempt to open the small box is retried until it succeeds; a
                // failed call throws an xUnit exception from Post, which counts as not yet.
                if (flower == 1) Assert.True(EngineLoop.RunUntil(() => { try { other.Call("api/bundles/open", ("bundleId", "small_box")); return true; } catch (Xunit.Sdk.XunitException) { return false; } }, 5), "the flower's box did not come");
                // The server's word that the flower cools down reaches the game before its menu opens again.
                if (flower == 1) Assert.True(EngineLoop.RunUntil(() => main.Resolve<Services.FreeGiftsCooldownService>().GetCooldown("flower") > TimeSpan.Zero, 5), "the flower's cooldown did not come");
            }
            // The second flower, sent while it cools down, is refused with a notice.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/ContextMessages/Neutral(Clone)") == "This gift is not ready yet.", 5), "a second flower was not refused");
            // Visiting home "-1" takes the visitor out of the player's home.
            other.Call("api/location/multiplayer/visit", ("locType", "home"), ("locId", "-1"));
            // Its avatar leaves the map.
            Assert.True(EngineLoop.RunUntil(() => !Display.TryFind(avatar, out _), 5), "the visitor did not leave");
        }

        /// <summary>
        /// A hug asked by the player and accepted by the visitor starts and is paid; after another
        /// trip the player asks again; then the visitor asks and the player accepts from the
        /// notification.
        /// </summary>
        [Fact]
        public void AHugIsAskedForAcceptedAndStartedWhicheverSideAsks()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            // The player's character id, used as the initiator or acceptor in each pair.
            var me = main.Resolve<Services.CharacterStateService>().CharacterId;
            // Other tests' notices fill the three places until their lifetime ends.
            Assert.True(EngineLoop.RunUntil(() => Notification("") == null, 15), "an earlier notification stayed");
            // Notification("") matches any header, so the wait above ends once all earlier notices
            // have gone.
            var other = new OtherPlayer();
            // The visitor appears in the player's home.
            var avatar = other.VisitHomeOf(me);
            // The visitor goes and comes back; the copy of it that left takes no part in what follows.
            other.Call("api/location/multiplayer/visit", ("locType", "home"), ("locId", "-1"));
            // The visitor leaves and comes back, so the leaving copy takes no part in what
            // follows.
            Assert.True(EngineLoop.RunUntil(() => !Display.TryFind(avatar, out _), 5), "the visitor did not leave");
            other.VisitHomeOf(me);
            // The player goes to the club and home again, placed at the door beside the visitor, so the cell it walks to must be one on the map.
            var locations = main.Resolve<Services.Location.LocationService>();
            // Takes the player to the club and home, where it arrives beside the visitor.
            void GoToTheClubAndHome()
            {
                TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
                Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the club did not load");
                TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
                // Home is reached only with the visitor's avatar shown.
                Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading && Display.TryFind(avatar, out _), 10), "the player did not get home to the visitor");
            }
            // One trip before the first hug.
            GoToTheClubAndHome();
            var started = new List<(int, int)>();
            // Each started interaction recorded as an initiator and acceptor pair.
            main.Resolve<Services.CharactersInteractions.InteractionsHandlingService>().InteractionStarted += interaction => started.Add((interaction.InitiatorId, interaction.AcceptorId));
            var asked = new List<int>();
            // The request ids the player sends, used as the request_id in the visitor's replies.
            ProjectContext.Instance.Container.Resolve<Services.Network.MultiplayerService>().InteractionRequestCreated += request => asked.Add(request.Aid);

            // The player asks from the flirt page of the visitor's menu and waits; the visitor says yes, and the hug's 10 coins are paid.
            var stats = main.Resolve<Services.CharacterStateService>().CharacterStatsModel;
            // Coins before the first hug, for its price.
            var coins = stats.Coins;
            var menu = avatar + "/MenuCanvas(Clone)/OthersCharacterMenuView/_buttonsContainer/_actionButtonContainerPrefab(Clone)";
            // Opens the visitor's menu, goes to the flirt page with the fourth button, and asks
            // for a hug with its first button.
            void AskForAHug()
            {
                TouchScreen.Tap(Display.Find(avatar));
                Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(menu + "#4/MenuButtonView/OnClick") != null, 5), "the other player's menu did not open");
                TouchScreen.Tap(Display.Find(menu + "#4/MenuButtonView/OnClick"));
                TouchScreen.Tap(Display.Find(menu + "/MenuButtonView/OnClick"));
            }
            AskForAHug();
            // The player's own request shows a waiting notice.
            Assert.True(EngineLoop.RunUntil(() => Notification("Waiting for an answer") != null, 5), "the player's request did not wait for an answer");
            // Exactly one request so far; the visitor says yes to it.
            other.Call("api/interactions/reply", ("request_id", asked.Single().ToString()), ("reply", "1"));
            // The player is the initiator of the started hug.
            Assert.True(EngineLoop.RunUntil(() => Notification("Said yes") != null && started.Contains((me, other.Cid)), 10), "the accepted hug did not start");
            // The hug costs 10 coins.
            Assert.True(EngineLoop.RunUntil(() => stats.Coins == coins - 10, 5), "the hug was not paid");
            // The waiting notice gave way to the answer.
            Assert.Null(Notification("Waiting for an answer"));

            // The same trip again, and the player asks once more: it walks to the same cell beside the visitor.
            EngineLoop.RunFor(2);
            // The same trip before the second ask.
            GoToTheClubAndHome();
            AskForAHug();
            // Two requests have been made.
            Assert.True(EngineLoop.RunUntil(() => asked.Count == 2, 5), "the second request was not made");
            // The visitor says yes to the latest.
            other.Call("api/interactions/reply", ("request_id", asked.Last().ToString()), ("reply", "1"));
            // The same pair started twice.
            Assert.True(EngineLoop.RunUntil(() => started.Count(pair => pair == (me, other.Cid)) == 2, 10), "the hug after the return did not start");
            // A long left swipe takes the "Said yes" notice away so it does not take a place.
            TouchScreen.Drag(Display.Find(Notification("Said yes")), new Vector2(-150, 0));

            // The visitor asks once the first hug's animation, a second long here, has let them move again; the player accepts from the notification.
            EngineLoop.RunFor(2);
            // The visitor asks the player for a hug.
            other.Call("api/interactions/pair_request", ("cid", me.ToString()), ("id", "hug"));
            Assert.True(EngineLoop.RunUntil(() => Notification("Wants to hug you") != null, 5), "the visitor's request did not show");
            // The player accepts from the notification.
            TouchScreen.Tap(Display.Find(Notification("Wants to hug you") + "/_yesButton/OnAcceptButtonPressed"));
            // The visitor is the initiator this time.
            Assert.True(EngineLoop.RunUntil(() => started.Contains((other.Cid, me)), 10), "the hug the player accepted did not start");
            EngineLoop.RunFor(1);
            // After a further unit the reversed pair has started only once.
            Assert.Single(started, (other.Cid, me));
            TouchScreen.Drag(Display.Find(Notification("Said yes")), new Vector2(-150, 0));
            // The visitor leaves the home.
            other.Call("api/location/multiplayer/visit", ("locType", "home"), ("locId", "-1"));
            Assert.True(EngineLoop.RunUntil(() => !Display.TryFind(avatar, out _), 5), "the visitor did not leave");
        }

        /// <summary>
        /// Four hug requests from a visitor show three at a time; a rejected one and a long swipe
        /// each free a place, and the rest go when their lifetime ends.
        /// </summary>
        [Fact]
        public void NotificationsShowThreeAtATimeAndARejectedOrSwipedOneMakesRoomForTheNext()
        {
            Assert.True(_start.ReachedHud);
            // The player is the requests' target.
            var me = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterId;
            // Other tests' notices fill the three places until their lifetime ends.
            Assert.True(EngineLoop.RunUntil(() => Notification("") == null, 15), "an earlier notification stayed");
            var other = new OtherPlayer();
            // The visitor is placed in the home before asking.
            other.VisitHomeOf(me);
            var answers = new List<Services.Network.InteractionData>();
            // Records each deleted request, which a rejection produces.
            ProjectContext.Instance.Container.Resolve<Services.Network.MultiplayerService>().InteractionRequestDeleted += answers.Add;
            // Four requests, one more than the three places.
            for (var request = 0; request < 4; request++) other.Call("api/interactions/pair_request", ("cid", me.ToString()), ("id", "hug"));
            // Notification("", 3) is the third shown notification of any header; the fourth place
            // stays empty.
            Assert.True(EngineLoop.RunUntil(() => Notification("", 3) != null, 5), "the requests did not show");
            Assert.Null(Notification("", 4));

            // A rejected request is answered and leaves, and the fourth takes its place.
            TouchScreen.Tap(Display.Find(Notification("") + "/_noButton/OnRejectButtonPressed"));
            // Rejecting deletes the request, with one answer recorded.
            Assert.True(EngineLoop.RunUntil(() => answers.Count == 1, 5), "the rejection was not sent");
            // The queued fourth request fills the third place.
            Assert.True(EngineLoop.RunUntil(() => Notification("", 3) != null, 5), "the queued request did not show");
            // A short swipe leaves it; one far enough to the left takes it away.
            TouchScreen.Drag(Display.Find(Notification("")), new Vector2(-50, 0));
            // A 50-pixel swipe leaves it.
            Assert.NotNull(Notification("", 3));
            TouchScreen.Drag(Display.Find(Notification("")), new Vector2(-150, 0));
            // A 150-pixel swipe removes it; with two left there is no third.
            Assert.True(EngineLoop.RunUntil(() => Notification("", 3) == null, 5), "a long swipe did not take the notification away");
            // The remaining notices leave when their lifetime ends.
            Assert.True(EngineLoop.RunUntil(() => Notification("") == null, 15), "the notifications did not go when their time ran out");
            // The visitor leaves the home.
            other.Call("api/location/multiplayer/visit", ("locType", "home"), ("locId", "-1"));
        }

        /// <summary>
        /// Two teddy gifts from another player show two notices; accepting opens the gifts shop
        /// with two big boxes, which open one after the other.
        /// </summary>
        [Fact]
        public void GiftsFromAnotherPlayerAreNotifiedAndTheirBoxesOpenOneAfterTheOther()
        {
            Assert.True(_start.ReachedHud);
            // The player is the gifts' target.
            var me = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.CharacterStateService>().CharacterId;
            // The bundle opening view, with its counter and open-next button.
            const string opening = "UiRoot/Popup Canvas/BundleOpeningUI";
            // Other tests' notices, a quest stage's half done among them, leave room for both gifts first.
            Assert.True(EngineLoop.RunUntil(() => Notification("") == null, 15), "an earlier notification stayed");
            var other = new OtherPlayer();
            // Two paid teddies sent in a row.
            for (var teddy = 0; teddy < 2; teddy++) other.Call("api/gifts/send_paid_gift", ("gift_id", "teddy"), ("target_id", me.ToString()));
            // A second teddy notice means both arrived.
            Assert.True(EngineLoop.RunUntil(() => Notification("A teddy bear for you", 2) != null, 5), "the gifts were not notified");

            // Accepting opens the gifts shop, which holds both big boxes; one opens, and the next one after it.
            TouchScreen.Tap(Display.Find(Notification("A teddy bear for you") + "/_yesButton/OnAcceptButtonPressed"));
            const string box = "UiRoot/Popup Canvas/Shop/_giftsScrollView/m_Content/_giftCardViewPrefab";
            // The gift card shows two big boxes.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(box + "/_nameText") == "Big box" && FirstStart.Text(box + "/_quantityText") == "2", 5), "the gifts shop did not hold the boxes");
            TouchScreen.Tap(Display.Find(box + "/OnOpenButtonClicked"));
            // The counter shows the boxes still to open; after the first it reads 1.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(opening + "/_bundleCounterText") == "1" && FirstStart.Text(opening + "/_openNextButton") != null, 5), "the first box did not open");
            TouchScreen.Tap(Display.Find(opening + "/_openNextButton"));
            // After the second it reads 0.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(opening + "/_bundleCounterText") == "0", 5), "the next box did not open");
            // No open-next button once none are left.
            Assert.Null(FirstStart.Text(opening + "/_openNextButton"));
            TouchScreen.Tap(Display.Find(opening + "/OnCloseButtonPressed"));
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Shop/OnCloseButtonClick"));
            // The second teddy notice is swiped away for later facts.
            TouchScreen.Drag(Display.Find(Notification("A teddy bear for you")), new Vector2(-150, 0));
        }

        /// <summary>The path of the nth shown notification whose header starts with the text, null when there is none.</summary>
        private static string Notification(string header, int nth = 1) =>
            Enumerable.Range(1, 5).Select(index => "UiRoot/Popup Canvas/Notifications/Notification" + (index == 1 ? "" : "#" + index))
                .Where(path => FirstStart.Text(path + "/_headerTextLocalizerComponent")?.StartsWith(header) == true).Skip(nth - 1).FirstOrDefault();

        /// <summary>A second player, signed in over HTTP as the client signs in, to meet the player in its places.</summary>
        internal sealed class OtherPlayer
        {
            /// <summary>
            /// One HttpClient is shared by every OtherPlayer, pointed at the local game server;
            /// this class signs in and acts as a second account against it.
            /// </summary>
            private static readonly System.Net.Http.HttpClient Http = new System.Net.Http.HttpClient { BaseAddress = new Uri("http://127.0.0.1:8081/") };
            /// <summary>
            /// Sent with each call, together with the session id.
            /// </summary>
            private readonly string _publicId;
            private readonly string _sessionId;

            /// <summary>
            /// Signs in the way the client does: a token, then a session signed with it, then a new
            /// character.
            /// </summary>
            public OtherPlayer()
            {
                // The token answer holds the public id and the key for the signature.
                var token = Post("auth/get_token/");
                _publicId = (string)token["publicId"];
                // HMAC-SHA1 keyed by the token's UTF-8 bytes.
                using var hmac = new System.Security.Cryptography.HMACSHA1(System.Text.Encoding.UTF8.GetBytes((string)token["token"]));
                // Signs "POST get_session " plus the public id; ToHexString gives uppercase hex,
                // which is lowered.
                var sign = Convert.ToHexString(hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes("POST get_session " + _publicId))).ToLowerInvariant();
                // The session id that every later call sends.
                _sessionId = (string)Post("auth/get_session/", ("publicId", _publicId), ("sign", sign))["sessionId"];
                // Creates the character after the session is set, since Call needs both ids; sex
                // "1" with no preset.
                Cid = (int)Call("api/character/create", ("sex", "1"), ("preset", ""))["cid"];
            }

            /// <summary>
            /// The second account's character id, used for avatar paths and as interaction
            /// initiator.
            /// </summary>
            public int Cid { get; }

            /// <summary>Visits the player's home and waits to show there; the path of its avatar.</summary>
            public string VisitHomeOf(int cid)
            {
                // Moves the visitor into the home of the given character and waits for its avatar
                // there; returns the avatar's path.
                Call("api/location/multiplayer/visit", ("locType", "home"), ("locId", cid.ToString()));
                var avatar = "MapView/Avatar View (" + Cid + ")";
                // The avatar's presence on the map means the player's client has seen the visit.
                Assert.True(EngineLoop.RunUntil(() => Display.TryFind(avatar, out _), 5), "the visitor did not show");
                return avatar;
            }

            /// <summary>
            /// Appends the public id, session id and version to the caller's fields and posts them.
            /// </summary>
            public Newtonsoft.Json.Linq.JToken Call(string endpoint, params (string, string)[] fields) =>
                Post(endpoint, fields.Concat(new[] { ("publicId", _publicId), ("sessionId", _sessionId), ("ver", "1.0.0") }).ToArray());

            /// <summary>
            /// Posts the fields as a form, blocking until the answer, parses it as JSON and returns
            /// its "result".
            /// </summary>
            private static Newtonsoft.Json.Linq.JToken Post(string endpoint, params (string name, string value)[] fields)
            {
                // Form-url-encoded, with the fields in the order given.
                var form = new System.Net.Http.FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
                var answer = Newtonsoft.Json.Linq.JObject.Parse(Http.PostAsync(endpoint, form).GetAwaiter().GetResult().Content.ReadAsStringAsync().GetAwaiter().GetResult());
                // A non-null "error" fails the calling fact with the endpoint and the error.
                Assert.True(answer["error"].Type == Newtonsoft.Json.Linq.JTokenType.Null, endpoint + ": " + answer["error"]);
                return answer["result"];
            }
        }

        /// <summary>
        /// Starts an office department's task, boosts it for bucks with a second press, collects
        /// it, and repeats until the department grows and shows its reward.
        /// </summary>
        [Fact]
        public void AnOfficeTaskIsStartedBoostedForBucksAndCollected()
        {
            Assert.True(_start.ReachedHud);
            const string department = "UiRoot/Popup Canvas/Department";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Office"));
            // The first department card must be listed.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Office/_departmentsScrollView/m_Content/DepartmentCardView/OnClick") != null, 5), "the office did not list its departments");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Office/_departmentsScrollView/m_Content/DepartmentCardView/OnClick"));
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Office/_manageButton"));
            // The department window offers to start its task.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(department + "/_buttonText") == "Start", 5), "the department did not offer to start its task");
            var soft = int.Parse(FirstStart.Text(FirstStart.SoftCurrency));
            // Both currencies before the task, for the boost's charge and the reward.
            var hard = int.Parse(FirstStart.Text(FirstStart.HardCurrency));
            // The button the inspector wired is the only one for its handler.
            Assert.False(Display.TryFind(department + "/OnMainButtonClicked", out _));

            TouchScreen.Tap(Display.Find(department + "/_button"));
            // Once started, the button offers a boost.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(department + "/_buttonText") == "Boost", 5), "the task did not start");
            // A boost costs bucks, and asks for a second press first.
            TouchScreen.Tap(Display.Find(department + "/_button"));
            // The first press only asks; bucks are unchanged.
            Assert.Equal(hard.ToString(), FirstStart.Text(FirstStart.HardCurrency));
            // The second press boosts.
            TouchScreen.Tap(Display.Find(department + "/_button"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(department + "/_buttonText") == "Collect", 5), "the boost did not finish the task");
            // The boost costs 1 hard.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.HardCurrency) == (hard - 1).ToString(), 5), "the boost was not charged");

            TouchScreen.Tap(Display.Find(department + "/_button"));
            // The task pays 10 soft.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(FirstStart.SoftCurrency) == (soft + 10).ToString(), 5), "the task's reward was not paid");

            // The collected task starts again; its second collection grows the department, whose reward shows.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(department + "/_buttonText") == "Start", 5), "the collected task was not offered again");
            TouchScreen.Tap(Display.Find(department + "/_button"));
            // The second round starts.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(department + "/_buttonText") == "Boost", 5), "the task did not start again");
            TouchScreen.Tap(Display.Find(department + "/_button"));
            // Two presses again: ask, then boost.
            TouchScreen.Tap(Display.Find(department + "/_button"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(department + "/_buttonText") == "Collect", 5), "the second boost did not finish the task");
            // Collecting the second round grows the department.
            TouchScreen.Tap(Display.Find(department + "/_button"));
            // It shows beside any level the player reached with it; all of them are closed.
            const string reward = "UiRoot/Popup Canvas/Reward";
            // The growth reward may be in any of the first three Reward windows, beside any level
            // windows.
            Assert.True(EngineLoop.RunUntil(() => Enumerable.Range(1, 3).Any(n => FirstStart.Text(reward + (n == 1 ? "" : "#" + n) + "/_congratulationTextLocalizerComponent") == "The department grew."), 5),
                "the department's reward did not show");
            // Closes at most three Reward windows, one frame each, so the next one comes to the
            // unsuffixed path.
            for (var open = 0; open < 3 && FirstStart.Text(reward) != null; open++)
            {
                TouchScreen.Tap(Display.Find(reward + "/OnCloseButtonClick"));
                EngineLoop.RunFrame();
            }
            // The department window is closed last.
            TouchScreen.Tap(Display.Find(department + "/OnCloseButtonClick"));
        }

        /// <summary>
        /// Going to the club loads the location's lobbies, and one of the club's lobbies holds the
        /// player.
        /// </summary>
        [Fact]
        public void ALoadedLocationReloadsItsLobbiesWithThePlayerInTheirs()
        {
            Assert.True(_start.ReachedHud);
            var main = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container;
            var me = main.Resolve<Services.CharacterStateService>().CharacterId;
            var locations = main.Resolve<Services.Location.LocationService>();
            List<Services.Network.Responses.GetLobbiesResponse.Lobby> loaded = null;
            // Keeps the last list loaded.
            main.Resolve<Services.Lobbies.LobbyManager>().LobbiesLoaded += lobbies => loaded = lobbies;
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Club"));
            // Any club lobby whose players include the player's id.
            Assert.True(EngineLoop.RunUntil(() => loaded != null && loaded.Any(lobby => lobby.locType == "club" && lobby.players.Contains(me)), 10),
                "the club's lobbies were not loaded with the player in theirs");
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // Home again for later facts.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player did not get home");
        }

        /// <summary>
        /// On the city map a locked location shows a notice and an open one loads, closing the map.
        /// </summary>
        [Fact]
        public void TheCityMapRefusesALockedLocationAndTakesThePlayerToAnOpenOne()
        {
            Assert.True(_start.ReachedHud);
            const string map = "UiRoot/MetaMap Canvas/Default";
            var locations = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.Location.LocationService>();
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Map"));
            // The locked location's button shows when the map is open.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(map + "/vip") != null, 5), "the city map did not show");

            TouchScreen.Tap(Display.Find(map + "/vip"));
            // The locked location only shows its notice.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/ContextMessages/Neutral(Clone)") == "Coming soon!", 5), "no notice for a locked location");

            TouchScreen.Tap(Display.Find(map + "/club"));
            // The club loads from the map.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "club" && !locations.IsLoading, 10), "the club did not load");
            // The map closes when the club loads.
            Assert.Null(FirstStart.Text(map));
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Home"));
            // Home again for later facts.
            Assert.True(EngineLoop.RunUntil(() => locations.CurrentLocationSpecifier.Type == "home" && !locations.IsLoading, 10), "the player did not get home");
        }

        /// <summary>
        /// Renaming from the profile refuses an empty name and keeps a given one, after which the
        /// profile offers no second rename.
        /// </summary>
        [Fact]
        public void RenamingFromTheProfileRefusesAnEmptyNameAndKeepsAGivenOne()
        {
            Assert.True(_start.ReachedHud);
            const string rename = "UiRoot/Popup Canvas/PlayerName";
            const string confirm = rename + "/On\u0421onfirmButtonClick";
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Profile"));
            // The rename button shows on the player's own profile.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Profile/_changeNameButton") != null, 5), "the profile did not show");
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Profile/_changeNameButton"));
            // The rename window's confirm button must exist.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(confirm) != null, 5), "the rename window did not show");

            // Typing with no text leaves the field empty.
            Display.Type(rename + "/_nameInputField");
            TouchScreen.Tap(Display.Find(confirm));
            // The empty name is refused with a notice.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/ContextMessages/Neutral(Clone)") == "This name can't be used.", 5), "an empty name was not refused");

            // A name is typed this time.
            Display.Type(rename + "/_nameInputField Nova");
            TouchScreen.Tap(Display.Find(confirm));
            // The window closes when the name is taken.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(rename) == null, 5), "the name was not taken");
            TouchScreen.Tap(Display.Find("UiRoot/Screen Canvas/HudDefault/Profile"));
            // The reopened profile shows the new name.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text("UiRoot/Popup Canvas/Profile/_nameText") == "Nova", 5), "the profile did not show the new name");
            // The rename button is gone after one rename.
            Assert.Null(FirstStart.Text("UiRoot/Popup Canvas/Profile/_changeNameButton"));
            // Profile closed for later facts.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Profile/OnCloseButtonClick"));
        }

        /// <summary>
        /// Calls the buy service directly: a price too high shows a not-enough dialog whose only
        /// button opens the shop, and an affordable price with a key set asks first and buys on
        /// yes.
        /// </summary>
        [Fact]
        public void BuyFlowDialogsShowTheirKeysAndAnswerThroughTheCallback()
        {
            Assert.True(_start.ReachedHud);
            // The service takes the price and a callback run when the purchase goes on.
            var buy = GameObject.Find("SceneContext").GetComponent<SceneContext>().Container.Resolve<Services.BuyForGameCurrencyService>();
            const string dialog = "UiRoot/Popup Canvas/YesNoDialog";
            // Counts the callbacks.
            var bought = 0;

            // Too dear: the not-enough alert, whose one button opens the shop's bucks; closing the shop short of them buys nothing.
            buy.BuyForHardCurrency(100000, () => bought++);
            // The dialog opens for want of money.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog) != null, 5), "no dialog for want of money");
            // The title's localization key is read from the first localizer component.
            Assert.Equal("dialog_title_not_enough_hard", Display.Find(dialog + "/_titleText").GetComponents<Ui.Utils.UiTextLocalizerComponent>()[0].LocalizationKey);
            // Neither a no nor a close button exists on this alert.
            Assert.Null(FirstStart.Text(dialog + "/_noButton"));
            Assert.Null(FirstStart.Text(dialog + "/_closeButton"));
            TouchScreen.Tap(Display.Find(dialog + "/OnYesButtonClick"));
            // Yes closes the dialog and opens the shop.
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog) == null && FirstStart.Text("UiRoot/Popup Canvas/Shop/OnCloseButtonClick") != null, 5), "the shop did not open");
            // Closing the shop buys nothing, as the count below confirms.
            TouchScreen.Tap(Display.Find("UiRoot/Popup Canvas/Shop/OnCloseButtonClick"));

            // Affordable with an ask: the answer yes buys.
            buy.BuyForSoftCurrency(10, () => bought++, new Ui.YesNoDialog.YesNoDialogViewOptions.KeySet("ask_title", "ask_text", "ask_yes", "ask_no"));
            Assert.True(EngineLoop.RunUntil(() => FirstStart.Text(dialog) != null, 5), "no ask dialog");
            // The dialog uses the given text key.
            Assert.Equal("ask_text", Display.Find(dialog + "/_mainText").GetComponents<Ui.Utils.UiTextLocalizerComponent>()[0].LocalizationKey);
            TouchScreen.Tap(Display.Find(dialog + "/OnYesButtonClick"));
            // Yes runs the callback once, the only time in the fact.
            Assert.True(EngineLoop.RunUntil(() => bought == 1, 5), "yes did not buy");
        }

        /// <summary>
        /// Runs frames until the loader holds a response, then returns it; no answer in time fails
        /// the calling fact.
        /// </summary>
        private static T Wait<T>(UrlLoader<T> loader) where T : class
        {
            // The response is only read through its result and error fields after this wait.
            Assert.True(EngineLoop.RunUntil(() => loader.Response != null, 10), "no answer from the server");
            // Returned as the loader holds it, so callers check HasError themselves.
            return loader.Response;
        }
    }
}
