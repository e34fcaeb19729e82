/*
 * Tests NightCamp's menus by clicking at fixed frame-pixel positions. The pages covered are the
 * title, the settings, the pause and the defeat pages, and the tests check both the texts on
 * screen and the state of the game. Start can take a prefs file path: the volumes and the
 * fullscreen choice are written there and read back when the next Start is given the same path.
 * Screen.fullScreen and the AudioSource volume on the root object are where a setting's effect is
 * observed.
 */
using System.IO;
using QuaneVel;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>NightCamp's title, settings, pause and defeat pages, clicked through the stand-in's pointer.</summary>
    public sealed class MenuTests
    {
        // Centres of the menu's controls in frame pixels from the top-left corner, as NightCampMenu places them.
        const float TitleX = 256, PlayY = 407.5f, TitleSettingsY = 489.5f;
        /// <summary>
        /// The pause page's buttons share one column at x 603.
        /// </summary>
        const float PauseX = 603, ResumeY = 292.5f, PauseSettingsY = 365.5f, PauseMainMenuY = 438.5f;
        /// <summary>
        /// Slider clicks are given as a fraction of SliderWidth measured from SliderLeft. For
        /// example, 581 + 172 × 0.25 = 624 sets 25%.
        /// </summary>
        const float SliderLeft = 581, SliderWidth = 172, MasterY = 244, EffectsY = 372, FullscreenY = 440, BackY = 513;
        const float DefeatX = 600, RetryY = 416, DefeatMainMenuY = 485;

        /// <summary>
        /// A null prefs path starts without any saved settings.
        /// </summary>
        static Play Start(string prefs = null) => new(typeof(NightCamp), prefs);
        static NightCamp Game(Play play) => play.Root.GetComponent<NightCamp>();

        [Fact]
        public void PlayStartsARunAndSettingsOpenOverTheTitle()
        {
            using var play = Start();
            play.ClickFrame(TitleX, TitleSettingsY);
            Assert.Contains("РАССВЕТ", play.Texts());
            Assert.Contains("Общая громкость", play.Texts());
            // Back is clicked at x 600, not in the title column.
            play.ClickFrame(600, BackY);
            Assert.DoesNotContain("Общая громкость", play.Texts());
            play.ClickFrame(TitleX, PlayY);
            Assert.DoesNotContain("РАССВЕТ", play.Texts());
            Assert.Contains("Забери инструкцию", play.Texts());
            float x = Game(play).Player.x;
            play.Hold(.5f, play.Keys.dKey);
            // Half a second of walking right moves the player more than 90 units, so the game is
            // running behind the title.
            Assert.True(Game(play).Player.x > x + 90);
        }

        [Fact]
        public void SlidersAndFullscreenChangeTheMixAndAreReadBackAtTheNextStart()
        {
            string prefs = Path.GetTempFileName();
            // The temporary file is deleted, so the first start finds no saved settings. The same
            // path then receives what that start saves.
            File.Delete(prefs);
            Screen.fullScreen = false;
            using (var play = Start(prefs))
            {
                play.ClickFrame(TitleX, TitleSettingsY);
                play.ClickFrame(SliderLeft + SliderWidth * .25f, MasterY);
                Assert.Contains("25%", play.Texts());
                play.DownFrame(SliderLeft + 10, EffectsY);
                play.MoveFrame(SliderLeft + SliderWidth * .5f, EffectsY);
                play.Up();
                Assert.Contains("50%", play.Texts());
                // The AudioSource gets master × effects, 0.25 × 0.5 = 0.125.
                Assert.Equal(.125f, play.Root.GetComponent<AudioSource>().volume, .002f);
                play.ClickFrame(600, FullscreenY);
                Assert.True(Screen.fullScreen);
                Assert.Contains("Вкл.", play.Texts());
            }
            // Fullscreen is turned off before the second start, so finding it on afterwards proves
            // it was read from the saved settings.
            Screen.fullScreen = false;
            using (var play = Start(prefs))
            {
                Assert.True(Screen.fullScreen);
                play.ClickFrame(TitleX, TitleSettingsY);
                Assert.Contains("25%", play.Texts());
                Assert.Contains("50%", play.Texts());
                Assert.Equal(.125f, play.Root.GetComponent<AudioSource>().volume, .002f);
            }
        }

        [Fact]
        public void HoveringAButtonHighlightsIt()
        {
            using var play = Start();
            var button = play.Named<CampMenuButton>("Играть");
            play.MoveFrame(TitleX, PlayY);
            play.Wait(.3f);
            // Hovering grows the button's surface past 1.02 scale within 0.3 s. It shrinks back
            // below 1.01 once the pointer leaves.
            Assert.True(button.Surface.localScale.x > 1.02f);
            play.MoveFrame(TitleX, 100);
            play.Wait(.3f);
            Assert.True(button.Surface.localScale.x < 1.01f);
        }

        [Fact]
        public void PauseStopsTheClockAndLeadsToSettingsAndTheTitle()
        {
            using var play = Start();
            play.ClickFrame(TitleX, PlayY);
            var game = Game(play);
            // Lighting the fire directly keeps the clock running, so the pause has something to
            // stop.
            game.Lit = true; game.Heat = 70;
            play.Wait(1);
            play.Press(play.Keys.escapeKey);
            float clock = game.Clock;
            play.Wait(2);
            Assert.Contains("ПАУЗА", play.Texts());
            Assert.Equal(clock, game.Clock);
            play.ClickFrame(PauseX, PauseSettingsY);
            // Escape from the settings page returns to the pause page rather than resuming.
            play.Press(play.Keys.escapeKey);
            Assert.Contains("ПАУЗА", play.Texts());
            play.ClickFrame(PauseX, PauseSettingsY);
            play.ClickFrame(600, BackY);
            play.ClickFrame(PauseX, ResumeY);
            Assert.DoesNotContain("ПАУЗА", play.Texts());
            play.Wait(1);
            Assert.True(game.Clock > clock + .9f);
            play.Press(play.Keys.escapeKey);
            // Two escapes in a row pause and then resume.
            play.Press(play.Keys.escapeKey);
            Assert.DoesNotContain("ПАУЗА", play.Texts());
            play.Press(play.Keys.escapeKey);
            play.ClickFrame(PauseX, PauseMainMenuY);
            Assert.Contains("РАССВЕТ", play.Texts());
            // Going to the main menu from pause also resets the run, so Lit is false.
            Assert.False(game.Lit);
        }

        [Fact]
        public void DefeatPageNamesTheCauseAndOffersARetry()
        {
            using var play = Start();
            play.ClickFrame(TitleX, PlayY);
            var game = Game(play);
            game.Lit = true; game.Heat = .001f;
            play.Frames(2);
            Assert.Equal(1, game.Ending);
            Assert.Contains("Огонь погас", play.Texts());
            Assert.Contains("Рассвета уже не будет.", play.Texts());
            play.Press(play.Keys.rKey);
            Assert.Equal(0, game.Ending);
            Assert.DoesNotContain("Огонь погас", play.Texts());
            // After the retry, MapParts is set to 0 so that the burned-map defeat page appears
            // next.
            game.Lit = true; game.Heat = 50; game.MapParts = 0;
            play.Frames(2);
            Assert.Contains("Карта сгорела", play.Texts());
            Assert.Contains("Лес спрятал дорогу домой.", play.Texts());
            play.ClickFrame(DefeatX, RetryY);
            Assert.Equal(0, game.Ending);
            game.Lit = true; game.Heat = .001f;
            play.Frames(2);
            play.ClickFrame(DefeatX, DefeatMainMenuY);
            Assert.Contains("РАССВЕТ", play.Texts());
        }

        [Fact]
        public void StoredVolumesAreClampedAndMasterScalesTheChannels()
        {
            string prefs = Path.GetTempFileName();
            // The stored master value is -2 and the effects value is 7. They are clamped to 0% and
            // 100%, so the output volume is 0. Two controls show 100%.
            File.WriteAllText(prefs, "QuaneVel.Menu.Master\t-2\nQuaneVel.Menu.Effects\t7\n");
            using (var play = Start(prefs))
            {
                play.ClickFrame(TitleX, TitleSettingsY);
                Assert.Equal(2, play.Texts().FindAll(t => t == "100%").Count);
                Assert.Contains("0%", play.Texts());
                Assert.Equal(0, play.Root.GetComponent<AudioSource>().volume);
            }
            // Values inside the range are used as stored: 0.5 × 0.8 gives 0.4.
            File.WriteAllText(prefs, "QuaneVel.Menu.Master\t0.5\nQuaneVel.Menu.Effects\t0.8\n");
            using (var play = Start(prefs))
                Assert.Equal(.4f, play.Root.GetComponent<AudioSource>().volume, .002f);
        }

        [Fact]
        public void FullscreenIsAppliedAtStartOnlyWhenSaved()
        {
            // With no saved settings, the start leaves the current fullscreen state as it was.
            Screen.fullScreen = true;
            using (var play = Start())
            {
                play.ClickFrame(TitleX, TitleSettingsY);
                Assert.True(Screen.fullScreen);
                Assert.Contains("Вкл.", play.Texts());
            }
            string prefs = Path.GetTempFileName();
            File.WriteAllText(prefs, "QuaneVel.Menu.Fullscreen\t0\n");
            // A saved 0 turns fullscreen off at start.
            using (Start(prefs)) Assert.False(Screen.fullScreen);
        }

        [Fact]
        public void RetryKeyDoesNothingOnTheTitleOrPausePage()
        {
            using var play = Start();
            // R does nothing on the title page or on the pause page; it acts only after an ending.
            play.Press(play.Keys.rKey);
            Assert.Contains("РАССВЕТ", play.Texts());
            play.ClickFrame(TitleX, PlayY);
            play.Press(play.Keys.escapeKey);
            play.Press(play.Keys.rKey);
            Assert.Contains("ПАУЗА", play.Texts());
        }
    }
}
