/*
 * Checks UiController onboarding, tutorial hands and end-game animation events, DoubleStringify
 * number formatting, and link clicks in OpenHyperlinks. The helpers read private serialized fields
 * by name through SceneFiller.Get, which lets a test see hidden objects, animators and texts
 * without public accessors. The tutorial tests also check the global Time.timeScale and
 * Time.fixedDeltaTime, which CloseTuto has to bring back to 1 and 0.02. The number tests switch
 * CultureInfo.CurrentCulture and restore it, since formatting follows the current culture.
 */
using System.Globalization;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>Tutorials, onboarding; number format; links in text.</summary>
    public class GameUiTests : TestBase
    {
        /// <summary>
        /// The cast throws if the field holds another type, so a test fails at the read.
        /// </summary>
        static T F<T>(object target, string field)
        {
            return (T)SceneFiller.Get(target, field);
        }

        static GameObject Obj(object o)
        {
            // A target that is neither a GameObject nor a Component fails the cast.
            return o is GameObject g ? g : ((Component)o).gameObject;
        }

        static bool Shown(object ui, string field)
        {
            // activeInHierarchy makes an object under an inactive parent count as hidden.
            return Obj(SceneFiller.Get(ui, field)).activeInHierarchy;
        }

        static HostSession Start(out UiController ui)
        {
            HostSession session = new HostSession(RaceScene.Build());
            session.Advance(0.2f);
            ui = session.Scene.Get<UiController>();
            return session;
        }

        [Fact]
        public void OnBoardingRevealsSkillsStageByStage()
        {
            HostSession session = Start(out UiController ui);
            // On the first start, dash and settings are both hidden.
            Assert.False(Shown(ui, "_dashButton") || Shown(ui, "_settingsGameObject"));

            // The first completed stage reveals the first skill set, while freeze and marble stay
            // hidden.
            session.Execute("anim EndGame SkipEndGame");
            Assert.All(new[] { "_dashButton", "_blobUpgrade", "_feverButton", "_vipButtonGameObject", "_moneyWindow", "_leagueWindow", "_newSkillGameObject" }, f => Assert.True(Shown(ui, f), f));
            Assert.False(Shown(ui, "_freezeButton") || Shown(ui, "_marbleWindow"));

            session.Advance(0.2f);
            session.Execute("anim EndGame SkipEndGame");
            // The second completed stage sets the new-skill animator to index 3 and reveals freeze
            // and marble.
            Assert.Equal(3, F<Animator>(ui, "_newSkillAnimator").GetInteger("Index"));
            Assert.All(new[] { "_freezeButton", "_freezeUpgrade", "_marbleWindow", "_bonusMoneyGameObject", "_bonusCooldownGameObject" }, f => Assert.True(Shown(ui, f), f));
        }

        [Fact]
        public void EndGameAnimationEvents()
        {
            HostSession session = Start(out UiController ui);
            // UnLockSkill 3 reveals the same freeze controls as the second stage's reveal.
            session.Execute("anim EndGame UnLockSkill 3");
            Assert.True(Shown(ui, "_freezeButton") && Shown(ui, "_freezeUpgrade"));

            ColorController colors = session.Scene.Get<ColorController>();
            Image background = F<Image>(colors, "_backgroundImg");
            // Setting white first makes the color change observable.
            background.color = Color.white;
            session.Execute("anim EndGame ChangeColor");
            // ChangeColor applies the first color set's background.
            Assert.Equal(F<ColorSet[]>(colors, "_colorSets")[0].ColorBackground, background.color);

            session.Execute("anim EndGame SetActiveFalse");
            // activeSelf is checked, so only the EndGame object's own flag counts.
            Assert.False(session.Scene.Find("EndGame").activeSelf);
        }

        [Theory]
        [InlineData(0, "_dashTransf", 0.05f, "USE  SKILL")]
        [InlineData(1, "_blobButton", 0.05f, null)]
        [InlineData(3, "_dashUpgrade", 0.00001f, "UPGRADE  SKILL")]
        [InlineData(4, "_freezeTransf", 0.05f, "USE  SKILL")]
        [InlineData(5, "_buttonUpgradeMarble", 0.00001f, "ADD NEW MARBLE")]
        [InlineData(9, null, 0.00001f, null)]
        public void TutorialHandSlowsTimeAndCloseTutoRestoresIt(int index, string target, float timeScale, string text)
        {
            Start(out UiController ui);
            // Index 9 has no target, so the hand goes to the UiController's own transform.
            Transform t = Obj(target == null ? ui : SceneFiller.Get(ui, target)).transform;
            // Moving the target to (3,4,0) checks that the hand copies the target's position.
            t.position = new Vector3(3, 4, 0);
            Transform hand = F<Transform>(ui, "_tutoTransform");

            ui.SetTutoWithIndex(index);
            Assert.True(hand.gameObject.activeSelf);
            Assert.Equal(t.position, hand.position);
            Assert.Equal(timeScale, Time.timeScale);
            // With a 0.05 time scale the fixed step is 0.05 × 0.02 = 0.001. With 0.00001 it stays
            // at 0.02. The comparison uses 5 decimals.
            Assert.Equal(timeScale == 0.05f ? 0.001f : 0.02f, Time.fixedDeltaTime, 5);
            // Indexes 1 and 9 do not check the tutorial text.
            if (text != null) Assert.Equal(text, F<Text>(ui, "_textTuto").text);

            ui.CloseTuto();
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal(0.02f, Time.fixedDeltaTime);
            Assert.False(hand.gameObject.activeSelf);
        }

        [Fact]
        public void PrepareDashAndFreezeShowTheHandAtTheirTime()
        {
            HostSession session = Start(out UiController ui);
            Button dash = F<Button>(ui, "_dashButton"), freeze = F<Button>(ui, "_freezeButton");
            // Right after start, both coroutines leave their buttons non-interactable.
            ui.StartCoroutine(ui.PrepareFreeze());
            ui.StartCoroutine(ui.PrepareDash());
            Assert.False(dash.interactable || freeze.interactable);

            // Freeze's check falls at 6 s, dash's at 7 s.
            freeze.interactable = true;
            // At 5.9 s the hand is still hidden. At 6.1 s freeze's check has fired because freeze
            // was made interactable beforehand.
            session.Advance(5.9f);
            Assert.False(Shown(ui, "_tutoTransform"));
            session.Advance(0.2f);
            Assert.Equal("USE  SKILL", F<Text>(ui, "_textTuto").text);
            ui.CloseTuto();

            // Dash is enabled only now, so its check at 7 s is the one that fires.
            dash.interactable = true;
            // 6.1 + 0.8 = 6.9 s is still before dash's check, and 7.2 s is after it. The 0.05 time
            // scale is dash's use-skill hand.
            session.Advance(0.8f);
            Assert.False(Shown(ui, "_tutoTransform"));
            session.Advance(0.3f);
            Assert.Equal(0.05f, Time.timeScale);
        }

        [Fact]
        public void TutoDashAndTutoMarbleWaitForTheCoins()
        {
            HostSession session = Start(out UiController ui);
            Text text = F<Text>(ui, "_textTuto");
            session.Click("CoinsController", "TutoMarble");
            session.Click("CoinsController", "TutoDash");
            // Without coins neither tutorial shows, and dash stays non-interactable.
            Assert.False(Shown(ui, "_tutoTransform") || F<Button>(ui, "_dashButton").interactable);

            // With 1000 coins, both tutorials set their texts.
            session.Click("CoinsController", "AddCoins", "1000");
            session.Click("CoinsController", "TutoDash");
            Assert.Equal("UPGRADE  SKILL", text.text);
            session.Click("CoinsController", "TutoMarble");
            Assert.Equal("ADD NEW MARBLE", text.text);

            // After an ad upgrade TutoDash writes nothing. Emptying the text first makes any write
            // visible.
            session.Click("CoinsController", "UpgradeWithAds", "0");
            text.text = "";
            session.Click("CoinsController", "TutoDash");
            Assert.Equal("", text.text);
        }

        /// <summary>
        /// Values are grouped by thousands with a suffix, and 1e18 goes past B to "aa". Stringify
        /// and the formatted value can differ. At precision 2, 1290000 is text "1.3M" but value
        /// "1.29", and 1000 is text "1K" but value "1.00".
        /// </summary>
        [Theory]
        [InlineData(999, 2, "999", "999", "")]
        [InlineData(1000, 2, "1K", "1.00", "K")]
        [InlineData(1234567, 2, "1.23M", "1.23", "M")]
        [InlineData(1234567, 5, "1.234M", "1.234", "M")]
        [InlineData(1290000, 2, "1.3M", "1.29", "M")]
        [InlineData(2190000, 2, "2.2M", "2.19", "M")]
        [InlineData(2000000000, 2, "2B", "2.00", "B")]
        [InlineData(1e18, 2, "1aa", "1.00", "aa")]
        [InlineData(1234.4, 2, "1.23K", "1.23", "K")]
        [InlineData(1139000, 3, "1.14M", "1.139", "M")]
        public void NumbersGroupByThousandsWithSuffixes(double nb, int precision, string text, string value, string unit)
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            DoubleStringify.FormattedNumber f = DoubleStringify.GetFormattedNumber(nb, precision);
            string s = DoubleStringify.Stringify(nb, precision);
            // The culture is restored before the assert, so a failed comparison leaves it as it
            // was.
            CultureInfo.CurrentCulture = culture;
            Assert.Equal((text, value, unit), (s, f.value, f.unit));
        }

        [Fact]
        public void NumbersKeepTheirValueWhereTheDecimalSeparatorIsAComma()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            // Under de-DE the separator becomes a comma, which shows the formatting follows the
            // current culture.
            try { Assert.Equal("1,23M", DoubleStringify.Stringify(1234567)); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        [Fact]
        public void ClickOpensTheLinkUnderThePointer()
        {
            GameObject go = new GameObject("Legal");
            go.transform.position = new Vector3(100, 200, 0);
            TextMeshProUGUI tmp = go.AddComponent<TextMeshProUGUI>();
            tmp.text = "See <link=\"https://a.example/terms\">terms</link> and <link=\"https://a.example/privacy\">privacy</link>";
            OpenHyperlinks links = go.AddComponent<OpenHyperlinks>();
            // OnValidate is sent by hand so the component sets itself up as it would in the
            // editor.
            SceneFiller.CallMessage(links, "OnValidate");

            foreach (float x in new[] { 5.5f, 10.5f, 15.5f, 3.5f })
            {
                // Clicks fall at cell offsets of the visible text "See terms and privacy". 5.5 is
                // in "terms", 10.5 in " and ", 15.5 in "privacy" and 3.5 on the space. Only two
                // clicks hit links.
                Input.mousePosition = new Vector3(100 + x * TMP_TextUtilities.CellWidth, 205, 0);
                links.OnPointerClick(new PointerEventData { position = Input.mousePosition });
            }
            Assert.Equal(new[] { "https://a.example/terms", "https://a.example/privacy" }, Application.OpenedUrls);
        }
    }
}
