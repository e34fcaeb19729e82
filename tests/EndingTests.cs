/*
 * Tests how NightCamp's runs end. They cover the two defeats, dawn after the five-minute clock,
 * and the route map taken at dawn with one hint for each surviving fragment. They also cover the
 * trail stages home, the wolf that can send the player back to the fork, and the door that wins
 * the run. OnTrail is shared setup: it plays a lit run up to the start of the trail. TrailWolf is
 * also driven directly, with fixed time steps, to pin down its catch and escape timing.
 */
using QuaneVel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>NightCamp's endings: defeat, dawn, the route map, the trail home with its wolf, and the door.</summary>
    public sealed class EndingTests
    {
        [Fact]
        public void ColdFireAndBurnedMapEndTheRunOnTheDefeatPage()
        {
            using var play = Night.Lit();
            var game = play.Game();
            game.Heat = .001f;
            play.Frames(2);
            Assert.Equal(1, game.Ending);
            Assert.Contains("Огонь погас", play.Texts());
            // On the defeat page no short text holding a colon is shown, so the night clock is
            // hidden.
            Assert.DoesNotContain(play.Texts(), t => t.Contains(":") && t.Length <= 5);
            play.Press(play.Keys.rKey);
            play.Dispose();
            using var burned = Night.Lit();
            game = burned.Game();
            // Heat is held at 50 every frame until some ending fires. The hungry fire burns the
            // map before heat runs out, and one more frame lets the ending page appear.
            while (game.Ending == 0) { game.Heat = 50; burned.Frames(1); }
            burned.Frames(1);
            Assert.Equal(2, game.Ending);
            Assert.Equal(0, game.MapParts);
            Assert.Contains("Карта сгорела", burned.Texts());
        }

        [Fact]
        public void DawnEndsTheNightAfterFiveMinutes()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // At 299 s the clock shows 0:01, and 1.2 s later dawn has come.
            play.KeepWarmUntil(299);
            Assert.Contains("0:01", play.Texts());
            play.Wait(1.2f);
            Assert.True(game.Dawn);
            Assert.Contains("Рассвет", play.Texts());
            Assert.Contains("Рассвет! Забери карту и ищи тропу домой.", play.Texts());
            float heat = game.Heat;
            play.Wait(15);
            // From dawn on, Heat no longer changes and Reach and Wind are 0.
            Assert.Equal(heat, game.Heat);
            Assert.Equal(0, game.Reach);
            Assert.Equal(0, game.Wind);
        }

        [Fact]
        public void DawnWaitsForARunningOverfeedToBurnItsFragment()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // The clock is set just short of dawn. Heat is held at 90 for 25 frames so that the
            // fire is steady before the overfeed.
            game.Clock = 299;
            for (int frame = 0; frame < 25; frame++) { game.Heat = 90; play.Frames(1); }
            game.Heat = 99; game.Carried = 2;
            play.Press(play.Keys.eKey);
            play.Wait(.6f);
            // The clock has passed 300 s, but dawn waits while the overfeed is still running. It
            // comes only once the fragment has burned.
            Assert.False(game.Dawn);
            Assert.Equal(3, game.MapParts);
            play.Wait(1.5f);
            Assert.True(game.Dawn);
            Assert.Equal(2, game.MapParts);
        }

        [Fact]
        public void TheMapTakenAtDawnShowsOneHintPerSurvivingFragment()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // With MapParts at 2, the map shows two trail hints and a burned-edge line in place of
            // the third.
            game.MapParts = 2;
            play.Dawn();
            play.WalkTo(new Vector2(720, 330));
            play.Press(play.Keys.eKey);
            Assert.True(game.MapInHand);
            Assert.Contains("ДОРОГА ДОМОЙ\n\nУ расколотого камня — верхняя тропа.\n\nУ ручья — нижняя тропа.\n\n…… обгоревший край ……\n\nF / Esc — свернуть", play.Texts());
            // The first F only folds the map. Pressing F again opens it for study, and Esc folds
            // it without opening the pause page.
            play.Press(play.Keys.fKey);
            Assert.False(game.StudyingMap);
            play.Press(play.Keys.fKey);
            Assert.True(game.StudyingMap);
            play.Press(play.Keys.escapeKey);
            Assert.False(game.StudyingMap);
            Assert.DoesNotContain("ПАУЗА", play.Texts());
        }

        /// <summary>
        /// The run is returned undisposed, so each caller must put it in a using. It clears the
        /// forest edge, takes the map at dawn, folds it and starts the trail at TrailStart.
        /// </summary>
        static Play OnTrail()
        {
            var play = Night.Lit();
            var game = play.Game();
            game.ForestCleared = true;
            play.Dawn();
            play.WalkTo(new Vector2(720, 330));
            play.Press(play.Keys.eKey);
            play.Press(play.Keys.escapeKey);
            play.WalkTo(NightCamp.TrailStart + new Vector2(-20, 0));
            play.Press(play.Keys.eKey);
            return play;
        }

        [Fact]
        public void TheTrailLeadsOnOnlyAtEachStagesTurnAndEndsAtTheDoor()
        {
            using var play = OnTrail();
            var game = play.Game();
            Assert.Equal(0, game.TrailStage);
            Assert.Contains("F · Посмотреть карту", play.Texts());
            play.RunRight(315);
            play.RunRight(315);
            // Two 315-unit runs take the player through two stretches. A third run at this stage
            // hits a dead end, and the stage stays 0.
            Assert.Equal(2, game.TrailStretch);
            play.RunRight(300);
            Assert.Contains("Тропа обрывается. Поищи другой проход.", play.Texts());
            Assert.Equal(0, game.TrailStage);
            play.WalkTo(new Vector2(700, 300));
            // The spot the player walks to lies outside the fork rock's footprint, so the next run
            // to the right starts clear of it. That run advances to stage 1.
            Assert.False(CampIllustrations.Footprint(game.Player, CampIllustrations.ForkRock + Vector2.up * 12, 48, 25));
            play.RunRight(420);
            Assert.Equal(1, game.TrailStage);
            Assert.Contains("Впереди ручей.", play.Texts());
            play.RunRight(315);
            play.RunRight(315);
            play.RunRight(315);
            // After three stretches of stage 1 the player stands between x 640 and 674, where a
            // 231-unit run reaches stage 2.
            Assert.InRange(game.Player.x, 640, 674);
            play.RunRight(231);
            Assert.Equal(2, game.TrailStage);
            Assert.Contains("Среди деревьев видно тёплое окно.", play.Texts());
            play.RunRight(315);
            play.RunRight(315);
            play.WalkTo(NightCamp.HomeDoor + new Vector2(0, -22));
            Assert.Equal(3, game.Ending);
            Assert.Contains("ТЫ НАШЁЛ ДОРОГУ ДОМОЙ", play.Texts());
            Assert.Contains("R — начать заново", play.Texts());
            play.Press(play.Keys.rKey);
            // R starts a new run: Ending returns to 0, TrailStage to -1, and the instruction
            // prompt is shown again.
            Assert.Equal(0, game.Ending);
            Assert.Equal(-1, game.TrailStage);
            Assert.Contains("Забери инструкцию", play.Texts());
        }

        [Fact]
        public void TheWolfComesOnTheOtherLaneAndCanBeEscapedOrCatchThePlayer()
        {
            using var play = OnTrail();
            var game = play.Game();
            play.RunRight(315);
            play.RunRight(315);
            // The third run at this stage is 224 units, which wakes the wolf on the lane the
            // player is not on.
            play.RunRight(224);
            Assert.True(game.Wolf.Active);
            Assert.Contains("В кустах что-то шевельнулось…", play.Texts());
            // Moving to x 830 on the same lane escapes the wolf.
            play.WalkTo(new Vector2(830, 224));
            Assert.False(game.Wolf.Active);
            Assert.Contains("Ты ушёл от волка. Попробуй другую тропу.", play.Texts());
            play.RunRight(224);
            Assert.True(game.Wolf.Active);
            play.Wait(2);
            Assert.Contains("Волк прогнал тебя обратно к развилке.", play.Texts());
            // Standing still for two seconds lets the wolf catch the player, who is sent back to
            // the fork at (530, 318).
            Assert.Equal(new Vector2(530, 318), game.Player);
        }

        [Fact]
        public void TheWolfCatchesOnlyLateInTheLeapAndEscapeWinsOverACatch()
        {
            using var play = Night.Start();
            var wolf = play.Game().Wolf;
            // The wolf is driven directly in 0.01 s steps, with no game loop between the steps.
            wolf.Begin(224);
            Vector2 player = new(1000, 224);
            var result = TrailWolf.Result.None;
            float elapsed = 0;
            while (result == TrailWolf.Result.None && elapsed < 3) { result = wolf.Update(.01f, player); elapsed += .01f; }
            Assert.Equal(TrailWolf.Result.Caught, result);
            // Standing on the wolf's lane, the player is caught only late in the leap: after 1.52
            // + 0.65 × 0.42 = 1.793 s and before 1.94 s.
            Assert.InRange(elapsed, 1.52f + .65f * .42f, 1.94f);
            wolf.Begin(224);
            for (elapsed = 0; elapsed < 1.75f; elapsed += .01f) Assert.Equal(TrailWolf.Result.None, wolf.Update(.01f, new Vector2(850, 224)));
            // At x 850 nothing happens for 1.75 s. Then, in a step that already reaches into the
            // catch window, x 844 gives an escape rather than a catch, so escape takes priority.
            Assert.Equal(TrailWolf.Result.Escaped, wolf.Update(.1f, new Vector2(844, 224)));
            wolf.Begin(224);
            // A player standing off the lane, at y 400, escapes once the leap runs out, between
            // 2.64 s and 2.67 s.
            for (elapsed = 0; elapsed < 2.7f && result != TrailWolf.Result.Escaped; elapsed += .01f) result = wolf.Update(.01f, new Vector2(1000, 400));
            Assert.Equal(TrailWolf.Result.Escaped, result);
            Assert.InRange(elapsed, 2.64f, 2.67f);
        }
    }
}
