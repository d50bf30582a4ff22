/*
 * Tests races in the built scene: start gates per stage, finishing order and place rewards, player
 * spells and trigger pushes, time-away rewards, saving across restarts, colours per league,
 * timeline camera targets, moving props and the pattern spawner. Run builds the scene, wraps it in
 * a session and runs one frame. Rerun calls Restart and builds again, so a test sees what the save
 * kept. Edits made through Save on the live game's save before Rerun are expected to reach the
 * next build. The closing theories call the coins controller's gain methods directly to check
 * place multipliers and rounding.
 */
using System.Linq;
using System.Reflection;
using AlreNor.Services.ExternalServices.Ads;
using Com.LuisPedroFonseca.ProCamera2D;
using Host;
using PatternSpawner;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The game's jobs through the host's race scene.</summary>
    public class GameRaceTests : TestBase
    {
        /// <summary>
        /// Here S is the scene and H the session, the reverse of the field names in
        /// GameEconomyTests.
        /// </summary>
        RaceScene S;
        HostSession H;

        void Run()
        {
            S = RaceScene.Build();
            H = new HostSession(S);
            H.Frame();
        }

        void Rerun()
        {
            Restart();
            Run();
        }

        static object F(object o, string f) => SceneFiller.Get(o, f);
        /// <summary>
        /// Accepts a field holding a Component, whose game object is used, or a GameObject; any
        /// other type fails the cast.
        /// </summary>
        static bool On(object o, string f) => (F(o, f) is Component c ? c.gameObject : (GameObject)F(o, f)).activeSelf;
        static string Txt(object o, string f) => ((Text)F(o, f)).text;
        /// <summary>
        /// The save object held by GameController.Instance, edited in place by the tests before
        /// Rerun.
        /// </summary>
        static SaveManager Save => (SaveManager)F(GameController.Instance, "_saveManager");
        UiController Ui => S.Get<UiController>();
        CoinsController Coins => S.Get<CoinsController>();
        double Money => (double)F(Coins, "_coins");
        /// <summary>
        /// Door.Triggers lists the triggers set on the start door's animator; the tests expect one
        /// when a race is let go.
        /// </summary>
        Animator Door => S.Find("StartDoor").GetComponent<Animator>();
        Rigidbody2D Rb(string name) => S.Find(name).GetComponent<Rigidbody2D>();

        [Fact]
        public void StartGatesByStageAndClosingVipStartsTheFirstRace()
        {
            Run();
            // On a fresh save, the dash button, settings and VIP popup stay hidden and the door is
            // triggered at once.
            Assert.False(On(Ui, "_dashButton") || On(Ui, "_settingsGameObject") || On(Ui, "_vipPopupGameObject"));
            Assert.Equal(new[] { "Trigger" }, Door.Triggers);
            // The hidden wave window's upgrade Button refuses the touch, coins or not.
            H.Click("CoinsController", "AddCoins", "100");
            H.Click("CoinsController", "UpgradeWave");
            Assert.Equal(100, Money);
            Save.CurrentStage = 1;
            Save.Coins = 70;
            Rerun();
            // At stage 1 with 70 coins: dash and VIP popup shown, freeze and marble hidden, labels
            // RACE 2 and 70, and no door trigger yet.
            Assert.True(On(Ui, "_dashButton") && On(Ui, "_vipPopupGameObject") && !On(Ui, "_freezeButton") && !On(Ui, "_marbleWindow"));
            Assert.Equal("RACE 2|70", Txt(Ui, "_textCurrentRace") + "|" + Txt(Ui, "_textCurrentCoins"));
            Assert.Empty(Door.Triggers);
            // The closed door holds the balls at the start until Play opens it.
            H.Advance(4);
            Assert.Empty(H.Finishes);
            Assert.All(S.GetAll<Ball>().Where(b => b.gameObject.activeInHierarchy), b => Assert.True(b.transform.position.y >= Door.transform.position.y));
            // Closing twice still leaves a single trigger, so a close on an already closed popup
            // does not open the door again.
            H.Click("UiController", "ShowVIP", "false");
            H.Click("UiController", "ShowVIP", "false");
            Assert.False(On(Ui, "_vipPopupGameObject"));
            Assert.Equal(new[] { "Trigger" }, Door.Triggers);
            H.Race();
            Assert.Equal(6, H.Finishes.Count);
        }

        [Fact]
        public void RaceRanksCreditsSavesTheStageAndTheNextRaceFollows()
        {
            Run();
            // The push effectors start disabled.
            Assert.All(S.GetAll<AreaEffector2D>().Where(e => e.name.StartsWith("Push")), e => Assert.False(e.enabled));
            Assert.Equal(6, S.GetAll<Ball>().Count(b => b.gameObject.activeInHierarchy));
            H.Race();
            Assert.Equal(6, H.Finishes.Count);
            // The camera follows only the player.
            Assert.Equal(S.Find("Player").transform, ProCamera2D.Instance.CameraTargets.Single().TargetTransform);
            int place = H.Finishes.IndexOf("Player") + 1;
            // Multipliers for places 1 to 6; at 10 per place point, a third place shows x 5 and 50
            // $.
            int combo = new[] { 10, 5, 5, 3, 3, 2 }[place - 1];
            H.Advance(6);
            Assert.Equal(new[] { "1ST", "2ND", "3RD", "4TH", "5TH", "6TH" }[place - 1], Txt(Ui, "_textTsRank"));
            Assert.Equal("x " + combo + "|" + 10 * combo + " $", Txt(Ui, "_textEarnRank") + "|" + Txt(Ui, "_textTsEarned"));
            // Skipping the end-game animation credits the coins and saves stage 1; the next race
            // starts with a door trigger and adds six finishes, for 12 in all.
            Assert.True(H.Execute("anim EndGame SkipEndGame"));
            Assert.Equal(10 * combo, Money);
            Assert.Equal(1, AlreNor.Services.CustomUserData.DataSaveModule.Load<SaveManager>().CurrentStage);
            Assert.Equal("RACE 2", Txt(Ui, "_textCurrentRace"));
            H.Advance(1);
            Assert.Equal(new[] { "Trigger" }, Door.Triggers);
            H.Race();
            Assert.Equal(12, H.Finishes.Count);
        }

        [Fact]
        public void SpellsMoveThePlayerAndTriggersPushWhatTheyTouch()
        {
            Run();
            H.Advance(0.5f);
            var pc = S.Find("Player").GetComponent<PlayerController>();
            Rigidbody2D rb = Rb("Player"), other = Rb("Ball1");
            Vector2 v = rb.velocity, o = other.velocity;
            pc.StartWave(5);
            // StartWave(5) lowers the player's y velocity by exactly 5 at once, and the wave sits
            // on the player.
            Assert.Equal(v.y - 5, rb.velocity.y, 3);
            Assert.True(S.Find("Wave").activeSelf && S.Find("WaveOnPlayer").activeSelf && S.Find("Wave").GetComponent<Collider2D>().enabled);
            Assert.Equal(rb.position, (Vector2)S.Find("Wave").transform.position);
            // A ball touched by the wave gains 1 of upward velocity.
            H.Contact(S.Find("Wave"), other.gameObject, "OnTriggerEnter2D");
            Assert.Equal(o.y + 1, other.velocity.y, 3);
            pc.StopWave();
            Assert.False(S.Find("WaveOnPlayer").activeSelf || S.Find("Wave").GetComponent<Collider2D>().enabled);
            pc.StartBlob();
            H.Contact(S.Find("Blob"), other.gameObject, "OnTriggerStay2D");
            // The blob sets a touched ball's speed to 50, whatever its direction.
            Assert.Equal(50, other.velocity.magnitude, 3);
            pc.StartStar();
            o = other.velocity;
            H.Contact(S.Find("Star"), other.gameObject, "OnTriggerEnter2D");
            // The star pushes a touched ball up by 2.
            Assert.Equal(o.y + 2, other.velocity.y, 3);
            v = rb.velocity;
            H.Advance(0.1f);
            // With the star on, the player's y velocity after 0.1 s is checked against a fixed
            // drop to two decimals.
            Assert.Equal(v.y - 2.4715f, rb.velocity.y, 2);
            pc.StopStar();
            Assert.False(pc.GetStar() || S.Find("Star").activeSelf);
            pc.SetStopTime(true);
            Assert.True(pc.GetStopTime());
            Ball ball = other.GetComponent<Ball>();
            o = other.velocity;
            // A stopped ball holds its height over 0.2 s; releasing it restores its earlier
            // velocity and a gravity scale of 1.5.
            ball.StopTime(true);
            float y = other.position.y;
            H.Advance(0.2f);
            Assert.Equal(y, other.position.y);
            ball.StopTime(false);
            Assert.Equal(o, other.velocity);
            Assert.Equal(1.5f, other.gravityScale);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TimeAwayGivesRacesAndCoinsDoubledByAdOrPremium(bool premium)
        {
            Run();
            H.Execute("pause");
            // The saved time stamp moves back 360000 with 3 premium, so the next build counts a
            // long absence: 10 races, 31 coins, and 217 (7 x 31) on the button.
            Save.TimeStamp -= 360000;
            Save.PremiumMoney = 3;
            Rerun();
            Assert.True(On(Ui, "_welcomeBackGameObject"));
            Assert.Empty(Door.Triggers);
            // Money already holds the 31 when the welcome-back screen shows.
            Assert.Equal("10|31|31  $|217  $", Txt(Ui, "_textWbRace") + "|" + Money + "|" + Txt(Ui, "_textWbGain") + "|" + Txt(Ui, "_textButtonWbGain"));
            if (premium) H.Click("CoinsController", "BuyPremiumWelcomeBack");
            else H.Click("UiController", "ClickOnCollectWelcomeBack");
            H.Advance(1);
            // A second collect a second later adds nothing: both paths end at 217, and only the
            // premium path spends the 3 premium.
            H.Click("UiController", "ClickOnCollectWelcomeBack");
            H.Advance(1);
            Assert.Equal(217, Money);
            Assert.Equal(premium ? 0 : 3, Coins.GetPremiumMoney());
        }

        [Fact]
        public void SaveSurvivesARestart()
        {
            Run();
            Save.CurrentStage = 1;
            Rerun();
            // 500 added and 40 spent on wave level 2 leave 460 coins, while the total stays at
            // 500.
            H.Click("CoinsController", "AddCoins", "500");
            H.Click("CoinsController", "UpgradeWave");
            H.Click("CoinsController", "AddPremiumMoney", "4");
            Rerun();
            Assert.Equal(460, Money);
            Assert.Equal(500, (double)F(Coins, "_totalCoins"));
            Assert.Equal(2, S.Upgrades["wave"].Level);
            Assert.Equal("Level 2", Txt(Ui, "_textLevelWave"));
            Assert.Equal(4, Coins.GetPremiumMoney());
        }

        [Fact]
        public void BackgroundByLeagueAndPlayerColourCycleKeptInTheSave()
        {
            Run();
            var cc = S.Get<ColorController>();
            var sets = (ColorSet[])F(cc, "_colorSets");
            var bg = (Image)F(cc, "_backgroundImg");
            Assert.Equal(sets[0].ColorBackground, bg.color);
            // Six colour changes, then a league upgrade and the ChangeColor animation event, are
            // expected to switch the background to the second colour set.
            for (int i = 0; i < 6; i++) H.Click("ColorController", "ChangePlayerColor");
            H.Click("CoinsController", "UpgradeLeague");
            H.Execute("anim EndGame ChangeColor");
            Assert.Equal(sets[1].ColorBackground, bg.color);
            // Pause runs before Rerun; afterwards the background, the chosen colour 1 and both
            // yellow players are expected to come back.
            H.Execute("pause");
            Rerun();
            bg = (Image)F(S.Get<ColorController>(), "_backgroundImg");
            Assert.Equal(sets[1].ColorBackground, bg.color);
            Assert.Equal(1, S.Get<ColorController>().GetColorChosen());
            Assert.All(new[] { "Player", "Player2" }, p => Assert.Equal(Color.yellow, S.Find(p).GetComponent<SpriteRenderer>().color));
        }

        [Fact]
        public void TimelineClipsAddThenRemoveACameraTargetWhenPlaybackCrossesTheirStart()
        {
            S = RaceScene.Build();
            Transform target = S.Find("Flag").transform;
            var track = ScriptableObject.CreateInstance<PC2DAddOrRemoveCameraTargetTrack>();
            var graph = PlayableGraph.Create();
            // The clips' exposed name t resolves to the flag's transform.
            graph.GetResolver().SetReferenceValue("t", target);
            Playable root = Playable.Create(graph, 1);
            for (int i = 0; i < 2; i++)
            {
                TimelineClip clip = track.CreateClip<PC2DAddOrRemoveCameraTargetClip>();
                // Clip 0 starts at 1 s and adds the target, clip 1 starts at 2 s and removes it;
                // the last clip's display name confirms the second action.
                clip.start = i + 1;
                var asset = (PC2DAddOrRemoveCameraTargetClip)clip.asset;
                asset.cameraTarget.exposedName = "t";
                asset.template.action = (PC2DAddOrRemoveCameraTarget)i;
            }
            Playable mixer = track.CreateTrackMixer(graph, null, 2);
            graph.Connect(mixer, 0, root, 0);
            int n = 0;
            foreach (TimelineClip clip in track.GetClips())
            {
                var p = (ScriptPlayable<PC2DAddOrRemoveCameraTargetBehaviour>)((PlayableAsset)clip.asset).CreatePlayable(graph, null);
                // OnGraphStart is called by hand, because the graph is never played.
                p.GetBehaviour().OnGraphStart(p);
                graph.Connect(p, 0, mixer, n++);
            }
            Assert.Equal("Remove Camera Target", track.GetClips().Last().displayName);
            var mix = ((ScriptPlayable<PC2DAddOrRemoveCameraTargetMixerBehaviour>)mixer).GetBehaviour();
            // Select is lazy, so times are set and frames processed in order only when ToArray
            // runs: 0 targets before the add, 1 at 1.5 and 1.8 s with no duplicate, 0 after the
            // remove.
            var seen = new[] { 0.5, 1.5, 1.8, 2.5 }.Select(t =>
            {
                root.SetTime(t);
                mix.ProcessFrame(mixer, default, null);
                return ProCamera2D.Instance.CameraTargets.Count(c => c.TargetTransform == target);
            });
            Assert.Equal(new[] { 0, 1, 1, 0 }, seen.ToArray());
        }

        [Fact]
        public void PropsRotateSlideResetAndStartAnimationsOffset()
        {
            Run();
            Transform rot = S.Find("Rotating").transform, mover = S.Find("Mover").transform, phys = S.Find("Physical").transform;
            // OnValidate is sent by hand to set up the mover, because the editor does not call it
            // here.
            SceneFiller.CallMessage(mover.GetComponent<MoveToPositionLoop>(), "OnValidate");
            float x0 = mover.localPosition.x;
            H.Advance(1);
            // One second turns the rotating prop about 90 degrees and slides the mover about 2
            // units.
            Assert.InRange(rot.eulerAngles.z, 85, 95);
            Assert.InRange(mover.localPosition.x - x0, 1.9f, 2.1f);
            float max = mover.localPosition.x;
            // Over 240 more frames the mover is expected to come back at least 1 below its highest
            // x.
            for (int i = 0; i < 240; i++)
            {
                H.Frame();
                max = Mathf.Max(max, mover.localPosition.x);
            }
            Assert.True(mover.localPosition.x < max - 1);
            // The physical prop falls below -15, and RefreshPattern puts it back at (2, -14, 0),
            // with the arrow at 270 degrees.
            Assert.True(phys.localPosition.y < -15);
            S.Get<Spawner>().RefreshPattern();
            Assert.Equal(new Vector3(2, -14, 0), phys.localPosition);
            Assert.Equal(270, S.Find("Arrow").transform.eulerAngles.z, 3);
            Animator flag = S.Find("Flag").GetComponent<Animator>();
            // The flag is expected to start on layer -1 at a normalized time within 0 to 1.
            Assert.Equal(-1, flag.PlayedLayer);
            Assert.InRange(flag.PlayedNormalizedTime, 0, 1);
            var anim = flag.GetComponent<AnimationBehaviour>();
            // With _random off and _startAt 0.3, re-enabling the flag plays it from 0.3.
            SceneFiller.Set(anim, "_random", false);
            SceneFiller.Set(anim, "_startAt", 0.3f);
            flag.gameObject.SetActive(false);
            flag.gameObject.SetActive(true);
            Assert.Equal(0.3f, flag.PlayedNormalizedTime);
        }

        [Fact]
        public void SpawnerChainsTheStagePatternsAndPutsTheFinishAfterTheLast()
        {
            Run();
            H.Advance(0.1f);
            var spawner = S.Get<Spawner>();
            float Y(string n) => S.Find(n).transform.position.y;
            // Patterns sit 20 apart from -5, and the finish is 20 below the last one.
            Assert.Equal(new[] { -5f, -25f, -45f }, new[] { Y("Pattern1"), Y("Pattern2"), Y("Finish") });
            Assert.False(S.Find("Pattern3").activeSelf);
            spawner.ResetPattern();
            Assert.DoesNotContain(S.GetAll<SpawnerController>(), p => p.gameObject.activeSelf);
            Save.CurrentStage = 1;
            spawner.NextStage();
            H.Advance(0.1f);
            // Stage 1 gives three patterns, with the finish at -65.
            Assert.Equal(3, S.GetAll<SpawnerController>().Count(p => p.gameObject.activeSelf));
            Assert.Equal(-65f, Y("Finish"));
            // A section the picker cannot serve is skipped: the finish still follows the others.
            S.Get<PatternSpawnerManager>().levelLaw.LevelDefinitions[1].Patterns[0].Index = 99;
            spawner.ResetPattern();
            spawner.NextStage();
            H.Advance(0.1f);
            Assert.Equal(2, S.GetAll<SpawnerController>().Count(p => p.gameObject.activeSelf));
            Assert.Equal(-45f, Y("Finish"));
        }

        // ---- Rules: rank suffix and place multiplier, rounding of gains ----

        [Theory]
        [InlineData(1, "1ST", 10)]
        [InlineData(2, "2ND", 5)]
        [InlineData(3, "3RD", 5)]
        [InlineData(5, "5TH", 3)]
        [InlineData(10, "10TH", 2)]
        [InlineData(11, "11TH", 1)]
        [InlineData(12, "12TH", 1)]
        [InlineData(13, "13TH", 1)]
        [InlineData(21, "21ST", 1)]
        [InlineData(112, "112TH", 1)]
        public void RankSuffixAndPlaceMultiplier(int place, string rank, int combo)
        {
            // Suffixes follow English ordinals: 11, 12 and 13 take TH, 21 takes ST and 112 takes
            // TH; the multiplier is 2 at 10th and 1 from 11th on.
            Run();
            // The goal is switched off and EndGameGain is started directly with the place and 20.
            S.Goal.SetActive(false);
            Coins.StartCoroutine(Coins.EndGameGain(place, 20));
            H.Advance(4);
            Assert.Equal(rank + "|x " + combo + "|" + 10 * combo + " $", Txt(Ui, "_textTsRank") + "|" + Txt(Ui, "_textEarnRank") + "|" + Txt(Ui, "_textTsEarned"));
        }

        [Theory]
        [InlineData(1, 1, 4, false, 30, 120)]
        [InlineData(2, 2, 4, false, 51, 198)]
        [InlineData(3, 3, 2, false, 135, 528)]
        [InlineData(1, 1, 1, true, 200, 800)]
        public void RaceGainRoundsUpAfterEachMultiplier(int league, int monet, int place, bool moneyBuff, int gain, int button)
        {
            // Row 1: 10 times 3 for fourth place is 30, with 120 on the button; in the last row
            // the money buff doubles a first place's 100 to 200.
            Run();
            S.Goal.SetActive(false);
            S.Upgrades["league"].Level = league;
            S.Upgrades["monet"].Level = monet;
            if (moneyBuff) H.Click("SpellBehaviour", "ActiveMoneyBuff");
            Coins.StartCoroutine(Coins.EndGameGain(place, 20));
            H.Advance(4);
            Assert.Equal(gain + " $|" + button + " $", Txt(Ui, "_textTsEarned") + "|" + Txt(Ui, "_textButtonTsEarned"));
            // Money equal to the shown gain after LaunchEndGame shows that the plain gain, not the
            // button's, is credited.
            Coins.LaunchEndGame();
            Assert.Equal(gain, Money);
        }

        [Theory]
        [InlineData(1, 34.9, false, 0, 1)]
        [InlineData(1, 35, false, 1, 4)]
        [InlineData(3, 105, false, 3, 11)]
        [InlineData(3, 105, true, 3, 22)]
        [InlineData(1, 350, false, 10, 31)]
        public void WelcomeBackRacesTruncateAndCoinsRoundToTheNextWhole(int monet, double seconds, bool vip, int races, double coins)
        {
            Run();
            S.Upgrades["monet"].Level = monet;
            Coins.SetVIP(vip);
            // Races are whole: 34.9 s gives 0, 35 s gives 1 and 105 s gives 3, so these rows count
            // one race per 35 s.
            Assert.Equal(races, Coins.GetNbRaces(seconds));
            // Coins are whole and rounded up: 0 races still give 1, and VIP doubles 11 to 22.
            Assert.Equal(coins, Coins.GetWelcomeBackCoins(races));
        }
    }
}
