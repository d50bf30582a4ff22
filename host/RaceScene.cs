/*
 * Builds the race scene in code and hands it to the host session. Build loads the upgrade assets
 * first, because Make sizes the players, the rival balls and the colour sets from the marble and
 * league levels. Make creates the objects and sets their known references by field name. FillAll
 * lets SceneFiller fill every remaining serialized field. SceneValues then reads those filled
 * fields to close panels, regroup the upgrade windows and wire the Buttons' onClick calls into
 * ButtonCalls. After activation the lookups (Get, GetAll, Find) are how the session reaches
 * components and objects by type or by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreNor.Services.ExternalServices.Ads;
using Com.LuisPedroFonseca.ProCamera2D;
using PatternSpawner;
using PatternSpawner.Laws;
using Shell.AlreNorSDK.Services.MetaGame.LocalNotifications;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The race scene, built from the project's classes as the saved scene holds them. The objects
    /// are made under an inactive root and their serialized fields filled (SceneFiller); then the
    /// root is activated, so Awake and OnEnable run with the fields set, as on scene load. OnValidate
    /// then runs on every behaviour as the editor does on a loaded scene (its lookups of children
    /// and tags only see active objects, so it needs the scene active; the fields it computes that
    /// Awake reads are already filled). Start runs on the first frame.
    /// </summary>
    public class RaceScene
    {
        /// <summary>
        /// Put on the Goal object in Make; the host session finds the goal through the Goal
        /// property, not by this layer.
        /// </summary>
        public const int GoalLayer = 11;

        /// <summary>The no-ads subscriptions the ads manager offers (CustomAdsManager._noAdsBundles).</summary>
        public static readonly string[] NoAdsBundles = { "com.example.marblerace.vip.weekly", "com.example.marblerace.vip.monthly" };

        /// <summary>The scene's objects.</summary>
        public GameObject Root { get; private set; }

        /// <summary>Prefab assets: kept under an inactive object outside the scene.</summary>
        public GameObject Prefabs { get; private set; }

        /// <summary>The upgrade assets by name (wave, blob, fever, freeze, monet, marble, league).</summary>
        public IDictionary<string, Upgradable> Upgrades { get; private set; }

        /// <summary>The goal (layer 11) the balls finish on.</summary>
        public GameObject Goal { get; private set; }

        /// <summary>The start door's animator: closed until Play's "Trigger", closed again by Rebind.</summary>
        public Animator StartDoor { get; private set; }

        /// <summary>The scene's Buttons by the call they carry ("Type.Method").</summary>
        public IDictionary<string, Button> ButtonCalls { get; } = new Dictionary<string, Button>();

        /// <summary>
        /// Null means the default data file. When it is set, Make also gives it to
        /// GameController._upgradesDataPath, so the game and the host read the same upgrade file.
        /// </summary>
        string _upgradesPath;

        /// <summary>
        /// Builds and activates the scene; the first Engine.Tick runs Start (GameController loads
        /// the save from PlayerPrefs, so set PlayerPrefs.FilePath first). upgradesPath: the
        /// upgrade data file, default the shipped Data/upgrades.json.
        /// </summary>
        public static RaceScene Build(string upgradesPath = null)
        {
            RaceScene scene = new RaceScene();
            scene._upgradesPath = upgradesPath;
            // Loaded before Make, which reads Upgrades["league"] and Upgrades["marble"]; a missing
            // key throws there.
            scene.Upgrades = UpgradeData.Load(upgradesPath);
            scene.Prefabs = new GameObject("Prefabs");
            // Prefab assets stay under this inactive object and are never activated here, so they
            // sit outside the live scene.
            scene.Prefabs.SetActive(false);
            scene.Root = new GameObject("RaceScene");
            // The root stays inactive through Make, FillAll and SceneValues, so no Awake or
            // OnEnable runs while fields are still empty.
            scene.Root.SetActive(false);
            scene.Make();
            scene.FillAll();
            // Must follow FillAll: it casts and calls SetActive on fields that only SceneFiller
            // fills, and on an unfilled field it would fail with a null reference.
            scene.SceneValues();
            scene.Root.SetActive(true);
            scene.ValidateAll();
            return scene;
        }

        // ---- Lookups ----

        public T Get<T>() where T : Component
        {
            // Returns the first match in the order SceneFiller.SceneComponents yields them, or
            // null (default) when there is none.
            return (T)SceneFiller.SceneComponents(Root, typeof(T)).FirstOrDefault();
        }

        public IEnumerable<T> GetAll<T>() where T : Component
        {
            // Cast<T> is safe here because SceneComponents is asked for type T itself.
            return SceneFiller.SceneComponents(Root, typeof(T)).Cast<T>();
        }

        /// <summary>
        /// The first scene component whose type (or, failing that, a base type) is named typeName
        /// (short or full name).
        /// </summary>
        public Component Get(string typeName)
        {
            // All components are gathered once, so each depth pass rescans the same list.
            List<Component> all = SceneFiller.SceneComponents(Root, typeof(Component)).ToList();
            // Depth 0 compares each component's own type, depth 1 its direct base, and so on up to
            // 7 levels. An exact type match on any component therefore wins over a base-type match
            // on an earlier one. Searching "MonoBehaviour" finds nothing at depth 0, then at depth
            // 1 returns the first component that derives directly from MonoBehaviour.
            for (int depth = 0; depth < 8; depth++)
            {
                foreach (Component c in all)
                {
                    Type t = c.GetType();
                    for (int i = 0; i < depth && t != null; i++) t = t.BaseType;
                    // Comparison ignores case and accepts the short name or the
                    // namespace-qualified full name.
                    if (t != null && (string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(t.FullName, typeName, StringComparison.OrdinalIgnoreCase))) return c;
                }
            }
            // Null when no type within eight levels matches; HostSession.Click turns that into an
            // ArgumentException.
            return null;
        }

        /// <summary>The scene object of that name, an active one first.</summary>
        public GameObject Find(string name)
        {
            // Exact, case-sensitive name match over the Root hierarchy only, so prefab assets
            // under Prefabs are never returned.
            List<GameObject> all = SceneFiller.Walk(Root).Where(g => g.name == name).ToList();
            // An active object of that name is preferred; otherwise the first inactive one; null
            // when the name is absent.
            return all.FirstOrDefault(g => g.activeInHierarchy) ?? all.FirstOrDefault();
        }

        // ---- Building ----

        GameObject Add(string name, Transform parent = null)
        {
            GameObject go = new GameObject(name);
            // A null parent puts the object directly under Root. The false keeps the new object's
            // local transform as set, rather than preserving a world position.
            go.transform.SetParent(parent != null ? parent : Root.transform, false);
            return go;
        }

        static T On<T>(GameObject go) where T : Component
        {
            return go.AddComponent<T>();
        }

        /// <summary>
        /// Sets a field by name through SceneFiller; Make uses it for serialized fields that the
        /// classes do not expose.
        /// </summary>
        static void Set(object target, string field, object value)
        {
            SceneFiller.Set(target, field, value);
        }

        void Make()
        {
            // This cast throws if the "league" asset is not a LeagueUpgradable.
            LeagueUpgradable league = (LeagueUpgradable)Upgrades["league"];
            Upgradable marble = Upgrades["marble"];

            GameController game = On<GameController>(Add("GameController"));
            if (_upgradesPath != null) Set(game, "_upgradesDataPath", _upgradesPath);

            GameObject cameraGo = Add("Main Camera");
            On<Camera>(cameraGo);
            On<ProCamera2D>(cameraGo);

            GameObject canvas = Add("Canvas");
            UiController ui = On<UiController>(canvas);
            On<CoinsController>(Add("CoinsController"));
            On<SpellBehaviour>(Add("SpellBehaviour"));

            // Players: the first is the player's ball; one PlayerController per marble the marble
            // upgrade can reach.
            int nbPlayers = Math.Max(1, (int)marble._levels.Max(l => l.Value));
            GameObject players = Add("Players");
            GameObject spells = Add("Spells");
            List<PlayerController> controllers = new List<PlayerController>();
            List<Ball> playerBalls = new List<Ball>();
            for (int i = 0; i < nbPlayers; i++)
            {
                // The first player has no suffix, then 2, 3, and so on, so the spell objects pair
                // up by name with their player (Wave2 with Player2).
                string suffix = i == 0 ? "" : (i + 1).ToString();
                GameObject p = MakeBall("Player" + suffix, players.transform, true);
                PlayerController pc = On<PlayerController>(p);
                Rigidbody2D rb = p.GetComponent<Rigidbody2D>();

                GameObject wave = Add("Wave" + suffix, spells.transform);
                WaveTrigger waveTrigger = On<WaveTrigger>(wave);
                Set(waveTrigger, "_playerRigidbody2D", rb);
                BoxCollider2D waveCollider = On<BoxCollider2D>(wave);
                waveCollider.isTrigger = true;
                GameObject waveOnPlayer = Add("WaveOnPlayer" + suffix, p.transform);
                GameObject blob = Add("Blob" + suffix, spells.transform);
                On<CircleCollider2D>(blob).isTrigger = true;
                On<BlobTrigger>(blob);
                GameObject star = Add("Star" + suffix, p.transform);
                On<CircleCollider2D>(star).isTrigger = true;
                StarTrigger starTrigger = On<StarTrigger>(star);
                Set(starTrigger, "_playerTransform", p.transform);
                Set(starTrigger, "_playerRigidbody2D", rb);
                // Every spell object starts inactive.
                foreach (GameObject spell in new[] { wave, waveOnPlayer, blob, star }) spell.SetActive(false);

                Set(pc, "_waveGameObject", wave);
                Set(pc, "_waveOnPlayerGameObject", waveOnPlayer);
                Set(pc, "_blobGameObject", blob);
                Set(pc, "_starGameObject", star);
                Set(pc, "_waveCollider2D", waveCollider);
                Set(pc, "_starAcceleration", 10f);
                GameObject marker = Add("Marker" + suffix, p.transform);
                marker.SetActive(false);
                Set(pc, "_marqueurTransform", marker.transform);
                controllers.Add(pc);
                playerBalls.Add(p.GetComponent<Ball>());
            }
            // Overrides the "Player" name that MakeBall stored; the GameObject's own name, which
            // HostSession prints on finishes, stays "Player".
            Set(playerBalls[0], "_name", "YOU");

            // The other racers: as many as the league's largest field.
            GameObject ballsGo = Add("BallsController");
            BallsController balls = On<BallsController>(ballsGo);
            // Zero rival balls when the league lists no field sizes.
            int nbBalls = league.NbMarbles.Count > 0 ? league.NbMarbles.Max() : 0;
            for (int i = 0; i < nbBalls; i++)
            {
                MakeBall("Ball" + (i + 1), ballsGo.transform, false);
            }
            // The first player ball is the player's own; the other PlayerController balls race as
            // OtherPlayers.
            balls.PlayerBall = playerBalls[0];
            balls.OtherPlayers = playerBalls.Skip(1).ToArray();
            Set(balls, "_playerControllers", controllers.ToArray());

            // Start grid: rows of five, each row a little lower, read by BallsController.OnValidate.
            GameObject spawnPositions = Add("SpawnPositions");
            spawnPositions.tag = "SpawnPositions";
            // One position per rival ball and per player ball, plus two. For example, 9 rivals and
            // 5 players give 16 positions.
            int nbPositions = nbBalls + nbPlayers + 2;
            for (int i = 0; i < nbPositions; i++)
            {
                GameObject sp = Add("SpawnPosition" + (i + 1), spawnPositions.transform);
                // x cycles -2.4, -1.2, 0, 1.2, 2.4 across a row of five. y drops 0.8 per row
                // (integer i / 5), and odd indices sit 0.2 lower. For i = 7: x = (2 - 2) * 1.2 =
                // 0, y = -0.8 - 0.2 = -1.0. For i = 6: x = -1.2, y = -0.8.
                sp.transform.position = new Vector3((i % 5 - 2) * 1.2f, -(i / 5) * 0.8f - (i % 2) * 0.2f, 0);
            }

            // Start door, just below the start grid, and its push zones.
            GameObject start = Add("Start");
            StartBehaviour startBehaviour = On<StartBehaviour>(start);
            GameObject door = Add("StartDoor", start.transform);
            // The lowest row's y minus 0.7. With 16 positions, (15 / 5) * 0.8 = 2.4, so the door
            // is at -3.1. The 0.2 odd-index drop is smaller than 0.7, so every spawn position lies
            // above the door that HostSession.HoldAtDoor holds balls on.
            door.transform.position = new Vector3(0, -((nbPositions - 1) / 5) * 0.8f - 0.7f, 0);
            StartDoor = On<Animator>(door);
            Set(startBehaviour, "_startDoorAnimator", StartDoor);
            // Two push zones, each a trigger BoxCollider2D with an AreaEffector2D.
            for (int i = 0; i < 2; i++)
            {
                GameObject zone = Add("PushZone" + (i + 1), start.transform);
                On<BoxCollider2D>(zone).isTrigger = true;
                On<AreaEffector2D>(zone);
            }

            // Level: patterns from the spawner, the finish section after the last one.
            GameObject initSpawn = Add("InitSpawn");
            initSpawn.transform.position = new Vector3(0, -5, 0);
            GameObject finish = Add("Finish");
            // Finish starts at the same y as InitSpawn. Goal is its child, so HostSession, which
            // reads the goal's world y each frame, follows wherever Finish is moved.
            finish.transform.position = new Vector3(0, -5, 0);
            Goal = Add("Goal", finish.transform);
            Goal.layer = GoalLayer;
            On<BoxCollider2D>(Goal).isTrigger = true;
            // WinController sits on the goal, so it receives the OnTriggerEnter2D that
            // HostSession.Contact sends with the ball's collider.
            WinController win = On<WinController>(Goal);
            // Both burst prefabs are made under Prefabs, not in the live scene.
            Set(win, "_burstPrefab", Prefab("Burst"));
            Set(win, "_playerBurstPrefab", Prefab("PlayerBurst"));
            Set(ui, "_finishTransform", finish.transform);

            GameObject spawnerGo = Add("Spawner");
            Spawner spawner = On<Spawner>(spawnerGo);
            Set(spawner, "_endGamePatternTransf", finish.transform);
            Set(spawner, "_initSpawnTransf", initSpawn.transform);
            MakePatterns(spawnerGo);

            // End screen: its animation events go to AnimatorEvents.
            GameObject endGame = Add("EndGame", canvas.transform);
            // The end screen's Animator is given to the UiController; AnimatorEvents on the same
            // object receives its animation events.
            Set(ui, "_endgGameAnimator", On<Animator>(endGame));
            On<AnimatorEvents>(endGame);

            On<ColorController>(Add("ColorController"));

            // Ads, with the GDPR popup prefab and the no-ads bundles.
            CustomAdsManager ads = On<CustomAdsManager>(Add("AdsManager"));
            // The popup is parented under Prefabs, so it is an asset for the ads manager to use,
            // not a live scene object.
            GameObject popup = new GameObject("GDPRPopup");
            popup.transform.SetParent(Prefabs.transform, false);
            On<GDPRPopup>(popup);
            Set(ads, "_popup", popup.GetComponent<GDPRPopup>());
            Set(ads, "_rgpdCanvas", canvas.transform);
            // A separate list, so changes to the manager's list leave NoAdsBundles unchanged.
            // Program sets store prices for indices 0 and 1.
            ads._noAdsBundles = NoAdsBundles.ToList();

            GameObject price = Add("VipPrice", canvas.transform);
            On<Text>(price);
            // The price text shows the first bundle's price.
            On<InAppPurchasePriceTextSetter>(price).inAppBundle = ads._noAdsBundles[0];

            // Local notifications; launching from one calls LocalNotificationOpenEvent.OnAppOpen.
            GameObject notifications = Add("LocalNotifications");
            LocalNotificationHandler handler = On<LocalNotificationHandler>(notifications);
            LocalNotificationOpenEvent openEvent = On<LocalNotificationOpenEvent>(notifications);
            // A launch from a notification (Program's --launch-notification) invokes this event,
            // which calls openEvent.OnAppOpen.
            handler.OnAppLaunchedFromNotification = new NotificationCallBackEvent();
            handler.OnAppLaunchedFromNotification.AddListener(openEvent.OnAppOpen);
            // Two scheduled notifications, after 1 and 3 days, each with its own identifier
            // string.
            handler.notifs = new List<Notif>
            {
                new Notif(1, AlreNor.Services.MetaGame.LocalNotification.LOCALNOTIFICATION_UNIT.Days, "Your marbles are waiting for the next race!", "day1"),
                new Notif(3, AlreNor.Services.MetaGame.LocalNotification.LOCALNOTIFICATION_UNIT.Days, "Come back and win the league!", "day3"),
            };

            // Scene values of the controllers.
            CoinsController coins = Get<CoinsController>();
            // Five inactive card objects under the canvas for the CoinsController.
            GameObject[] cards = new GameObject[5];
            for (int i = 0; i < cards.Length; i++)
            {
                cards[i] = Add("CarteKiwi" + i, canvas.transform);
                cards[i].SetActive(false);
            }
            Set(coins, "_carteKiwis", cards);

            ColorController colors = Get<ColorController>();
            // One colour set per league level, at least one.
            ColorSet[] sets = new ColorSet[Math.Max(1, league.LevelMax)];
            for (int i = 0; i < sets.Length; i++)
            {
                // h runs from 0 up to (n - 1) / n. Red rises from 0.2 and blue falls from 0.8.
                // With 4 sets, i = 2 gives h = 0.5 and colour (0.5, 0.3, 0.5, 1).
                float h = (float)i / sets.Length;
                sets[i] = new ColorSet { ColorBackground = new Color(0.2f + 0.6f * h, 0.3f, 0.8f - 0.6f * h, 1f) };
            }
            Set(colors, "_colorSets", sets);
            // Five player colours; the controllers list has one entry per player ball.
            Set(colors, "_playerColors", new[] { Color.red, Color.yellow, Color.green, Color.blue, Color.white });
            Set(colors, "_playerControllers", controllers.ToArray());
        }

        /// <summary>A prefab asset with a SpriteRenderer.</summary>
        GameObject Prefab(string name)
        {
            // The prefab's parent is Prefabs, so its SpriteRenderer stays inactive with the other
            // assets.
            GameObject go = new GameObject(name);
            go.transform.SetParent(Prefabs.transform, false);
            On<SpriteRenderer>(go);
            return go;
        }

        /// <summary>
        /// Scene values set after the references: the popups that hold the first race, and the
        /// panels that are closed when the scene opens.
        /// </summary>
        void SceneValues()
        {
            UiController ui = Get<UiController>();
            CustomAdsManager ads = Get<CustomAdsManager>();
            // Built from a UiController field and a CustomAdsManager field, both filled by FillAll
            // just before.
            Set(Get<GameController>(), "_popUpGameObjects", new[]
            {
                (GameObject)SceneFiller.Get(ui, "_welcomeBackGameObject"),
                (GameObject)SceneFiller.Get(ads, "_dailyrewardPopupGameObject"),
            });

            string[] closedUi =
            {
                "_vipPopupGameObject", "_welcomeBackGameObject", "_leagueChangeGameObject", "_transitionStageGameObject",
                "_newSkillGameObject", "_buttonNextLeagueGameObject", "_leagueLvMAXGameObject", "_loadingDoubleWelcomeBack",
                "_loadingDoubleRaceEarnings", "_loadingBonusMoney", "_loadingBonusCooldown",
            };
            // Each cast throws if the field is not a GameObject, and SetActive throws if FillAll
            // left it null.
            foreach (string field in closedUi) ((GameObject)SceneFiller.Get(ui, field)).SetActive(false);
            ((Transform)SceneFiller.Get(ui, "_tutoTransform")).gameObject.SetActive(false);
            // The ads manager's loading, ads-time and daily-reward panels also start closed.
            foreach (string field in new[] { "_loadingGameObject", "_adsTimeGameObject", "_dailyrewardPopupGameObject" })
            {
                ((GameObject)SceneFiller.Get(ads, field)).SetActive(false);
            }
            ((GameObject)SceneFiller.Get(Get<CoinsController>(), "_doubleEffectGameObject")).SetActive(false);

            // Each window holds its own Buttons and texts, so hiding the window hides them too.
            Dictionary<string, string[]> windows = new Dictionary<string, string[]>
            {
                { "_dashUpgrade", new[] { "_buttonUpgradeWave", "_textLevelWave", "_textCostWave", "_textBonusWave" } },
                { "_blobUpgrade", new[] { "_buttonUpgradeBlob", "_textLevelBlob", "_textCostBlob", "_textBonusBlob" } },
                { "_feverUpgrade", new[] { "_buttonUpgradeFever", "_textLevelFever", "_textCostFever", "_textBonusFever" } },
                { "_freezeUpgrade", new[] { "_buttonUpgradeFreeze", "_textLevelFreeze", "_textCostFreeze", "_textBonusFreeze" } },
                { "_moneyWindow", new[] { "_buttonUpgradeMonet", "_textCostMonet", "_textBonusMonet" } },
                { "_marbleWindow", new[] { "_buttonUpgradeMarble", "_textCostMarble", "_textBonusMarble" } },
                { "_leagueWindow", new[] { "_buttonNextLeagueGameObject", "_textCostLeague" } },
                { "_welcomeBackGameObject", new[] { "_textWbRace", "_textWbGain", "_textButtonWbGain", "_buttonDoubleWelcomeBack", "_buttonDoubleWelcomeBackPremium" } },
            };
            // Each part is moved under its window, so hiding the window also hides its Buttons and
            // texts. That makes HostSession.Press refuse a Button whose window is closed.
            foreach (KeyValuePair<string, string[]> window in windows)
            {
                Transform parent = ((GameObject)SceneFiller.Get(ui, window.Key)).transform;
                foreach (string field in window.Value)
                {
                    // A field holds either a GameObject or a component, whose GameObject is the
                    // one moved.
                    object part = SceneFiller.Get(ui, field);
                    (part as GameObject ?? ((Component)part).gameObject).transform.SetParent(parent, false);
                }
            }

            // The Buttons' calls: the upgrades, the next league, and the welcome-back popup's close.
            CoinsController coins = Get<CoinsController>();
            // Adds the listener and records the Button under "Type.Method". HostSession.Click then
            // routes that method through Press, so hidden or non-interactable Buttons refuse it as
            // a touch would.
            Action<Button, string, UnityEngine.Events.UnityAction> call = (button, key, action) =>
            {
                button.onClick.AddListener(action);
                ButtonCalls[key] = button;
            };
            call((Button)SceneFiller.Get(ui, "_buttonUpgradeWave"), "CoinsController.UpgradeWave", () => coins.UpgradeWave());
            call((Button)SceneFiller.Get(ui, "_buttonUpgradeBlob"), "CoinsController.UpgradeBlob", () => coins.UpgradeBlob());
            // The keys follow the called method's name, not the Button's: the fever Button is
            // reached as UpgradeStar and the freeze Button as UpgradeSlowTime.
            call((Button)SceneFiller.Get(ui, "_buttonUpgradeFever"), "CoinsController.UpgradeStar", () => coins.UpgradeStar());
            call((Button)SceneFiller.Get(ui, "_buttonUpgradeFreeze"), "CoinsController.UpgradeSlowTime", () => coins.UpgradeSlowTime());
            call((Button)SceneFiller.Get(ui, "_buttonUpgradeMonet"), "CoinsController.UpgradeMonet", () => coins.UpgradeMonet());
            call((Button)SceneFiller.Get(ui, "_buttonUpgradeMarble"), "CoinsController.UpgradeBalls", coins.UpgradeBalls);
            // The next-league field is a GameObject, so a Button is added to it here before it is
            // wired.
            call(On<Button>((GameObject)SceneFiller.Get(ui, "_buttonNextLeagueGameObject")), "UiController.ClickedOnUpgradeLeague", ui.ClickedOnUpgradeLeague);
            GameObject welcomeBack = (GameObject)SceneFiller.Get(ui, "_welcomeBackGameObject");
            // Not entered in ButtonCalls, so the host reaches it by object name ("click
            // CloseWelcomeBack"). Its listeners run in order: the popup is hidden first, then
            // OpenWIPAfterWelcomeback runs.
            Button close = On<Button>(Add("CloseWelcomeBack", welcomeBack.transform));
            close.onClick.AddListener(() => welcomeBack.SetActive(false));
            close.onClick.AddListener(ui.OpenWIPAfterWelcomeback);
        }

        GameObject MakeBall(string name, Transform parent, bool isPlayer)
        {
            GameObject go = Add(name, parent);
            // gravityScale 1.5 takes effect once the ball's body is made non-kinematic.
            Rigidbody2D rb = On<Rigidbody2D>(go);
            // The balls wait behind the start door until they are spawned.
            rb.isKinematic = true;
            rb.gravityScale = 1.5f;
            On<CircleCollider2D>(go);
            On<SpriteRenderer>(go);
            On<TrailRenderer>(go);
            Ball ball = On<Ball>(go);
            Set(ball, "_isPlayer", isPlayer);
            // The stored name starts as the object's name; Make renames the first player ball
            // afterwards.
            Set(ball, "_name", name);
            return go;
        }

        /// <summary>
        /// Three pattern sections (each with its END marker and props) for the pattern spawner.
        /// </summary>
        void MakePatterns(GameObject spawnerGo)
        {
            GameObject patterns = Add("Patterns");
            // Three sections, each with an END-tagged marker 20 units below it. The props lie
            // between 2 and 17 units down, so they stay inside the section.
            for (int i = 0; i < 3; i++)
            {
                GameObject pattern = Add("Pattern" + (i + 1), patterns.transform);
                On<SpawnerController>(pattern);
                GameObject end = Add("END", pattern.transform);
                end.tag = "END";
                end.transform.localPosition = new Vector3(0, -20, 0);

                GameObject rotating = Add("Rotating", pattern.transform);
                rotating.transform.localPosition = new Vector3(-2, -5, 0);
                // Rotating, Mover and their rigidbodies are kinematic, so they move by script, not
                // by gravity.
                On<Rigidbody2D>(rotating).isKinematic = true;
                RotatingRigidBody rotatingBody = On<RotatingRigidBody>(rotating);
                Set(rotatingBody, "_rotationSpeed", 90f);

                GameObject mover = Add("Mover", pattern.transform);
                mover.transform.localPosition = new Vector3(0, -10, 0);
                On<Rigidbody2D>(mover).isKinematic = true;
                MoveToPositionLoop loop = On<MoveToPositionLoop>(mover);
                GameObject a = Add("PointA", pattern.transform);
                a.transform.localPosition = new Vector3(-3, -10, 0);
                GameObject b = Add("PointB", pattern.transform);
                b.transform.localPosition = new Vector3(3, -10, 0);
                Set(loop, "_transform1", a.transform);
                Set(loop, "_transform2", b.transform);
                Set(loop, "_moveSpeed", 2f);

                GameObject physical = Add("Physical", pattern.transform);
                physical.transform.localPosition = new Vector3(2, -14, 0);
                // This rigidbody keeps its default body type, unlike the kinematic props.
                On<Rigidbody2D>(physical);
                On<PhysicalRigidBody>(physical);

                GameObject speedZone = Add("SpeedZone", pattern.transform);
                speedZone.transform.localPosition = new Vector3(0, -17, 0);
                AreaEffector2D effector = On<AreaEffector2D>(speedZone);
                effector.forceAngle = 270f;
                SpeedZoneDynamic zone = On<SpeedZoneDynamic>(speedZone);
                GameObject arrow = Add("Arrow", speedZone.transform);
                On<SpriteRenderer>(arrow);
                Set(zone, "_spriteTransform", arrow.transform);
                Set(zone, "_areaEffector2D", effector);
                Set(zone, "_validate", true);

                GameObject flag = Add("Flag", pattern.transform);
                flag.transform.localPosition = new Vector3(3, -2, 0);
                On<Animator>(flag);
                AnimationBehaviour anim = On<AnimationBehaviour>(flag);
                Set(anim, "_random", true);

            }
            PatternSpawnerManager manager = On<PatternSpawnerManager>(Add("PatternSpawnerManager", spawnerGo.transform));
            Set(spawnerGo.GetComponent<Spawner>(), "_patternSpawnerManager", manager);
            // The true also collects components on inactive objects.
            manager.patternControllerPicker.Patterns = patterns.GetComponentsInChildren<PatternController>(true).ToList();
            // Stage 0 runs the first two sections in order; later stages add random picks from the
            // league's pool.
            manager.levelLaw.LevelDefinitions = new List<LevelDefinition>
            {
                Level(0, 0, Fixed(0), Fixed(1)),
                Level(1, 4, Fixed(0), Random(), Random()),
                Level(5, 9999, Random(), Random(), Random(), Random()),
            };
        }

        static LevelDefinition Level(int from, int to, params PatternSelection[] patterns)
        {
            return new LevelDefinition { FromStage = from, ToStage = to, Patterns = patterns.ToList() };
        }

        static PatternSelection Fixed(int index)
        {
            // The index is into the picker's Patterns list in its found order.
            return new PatternSelection { IsRandom = false, Index = index };
        }

        static PatternSelection Random()
        {
            return new PatternSelection { IsRandom = true };
        }

        // ---- Fill and validate ----

        void FillAll()
        {
            // Tracks filled components, so a repeat pass fills only those that earlier fills
            // created.
            HashSet<Component> done = new HashSet<Component>();
            // Filling can add behaviours (fresh children), so repeat until none is new.
            while (true)
            {
                List<Component> todo = new List<Component>();
                foreach (GameObject root in new[] { Root, Prefabs })
                {
                    todo.AddRange(SceneFiller.SceneComponents(root, typeof(MonoBehaviour))
                        .Where(c => SceneFiller.IsSceneBehaviour(c.GetType()) && !done.Contains(c)));
                }
                // Stops once a pass finds no unfilled scene behaviour under Root or Prefabs.
                if (todo.Count == 0) break;
                foreach (Component c in todo)
                {
                    done.Add(c);
                    // A prefab component is filled against the root of its tree (the Prefabs
                    // object); a scene component is filled against Root, so lookups stay within
                    // the component's own tree.
                    SceneFiller.Fill(c, c.transform.IsChildOf(Prefabs.transform) ? c.transform.root.gameObject : Root, Upgrades);
                }
            }
        }

        void ValidateAll()
        {
            foreach (GameObject root in new[] { Root, Prefabs })
            {
                // ToList takes a snapshot first, so components added during OnValidate do not
                // disturb the loop.
                foreach (Component c in SceneFiller.SceneComponents(root, typeof(MonoBehaviour)).ToList())
                {
                    SceneFiller.CallMessage(c, "OnValidate");
                }
            }
        }
    }
}
