/*
 * Tests NightCamp's night by driving it through Night.Start or Night.Lit and then pressing keys,
 * holding them, walking, clicking and waiting simulated time. Each test reads the results back
 * from the NightCamp returned by play.Game(), and from the texts on screen. Some tests set fields
 * such as Heat, Carried, MapParts or ForestCleared directly, to reach one state without playing up
 * to it. Because Heat keeps falling while time runs, the long walks and waits use KeepWarmUntil or
 * reset Heat so that the fire does not go out first.
 */
using QuaneVel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>NightCamp's camp and night: walking, preparing camp, fuel, hazards, fireflies and the drawing.</summary>
    public sealed class CampTests
    {
        [Fact]
        public void KeysWalkRunAndAreBlockedWhileTheCameraFollows()
        {
            // The player starts at x 490, so the asserted 102.5 means walking covers 205 units per
            // second.
            using var play = Night.Start();
            var game = play.Game();
            play.Hold(.5f, play.Keys.dKey);
            Assert.Equal(490 + 102.5f, game.Player.x, 1f);
            // Running left with shift for half a second covers 145, which is 290 units per second.
            play.Hold(.5f, play.Keys.leftArrowKey, play.Keys.leftShiftKey);
            Assert.Equal(490 + 102.5f - 145, game.Player.x, 1f);
            // With item 6 carried, half a second covers 69.7, about 139 units per second, so some
            // items slow the pace. Carried is set back to -1 before the later moves.
            game.Carried = 6;
            play.Hold(.5f, play.Keys.aKey);
            Assert.Equal(490 + 102.5f - 145 - 69.7f, game.Player.x, 1f);
            game.Carried = -1;
            play.WalkTo(new Vector2(585, 250));
            play.Hold(1, play.Keys.wKey);
            Assert.InRange(game.Player.y, 280, 295);
            play.WalkTo(new Vector2(900, 250));
            play.Wait(1);
            // After standing one second at x 900 the camera has settled at x 300.
            Assert.Equal(300, game.CameraX, 2f);
            play.Hold(2, play.Keys.dKey);
            // Two seconds of walking right would pass x 987, so the player is stopped there while
            // the camera follows. Four seconds left stop at x 247 in the same way.
            Assert.Equal(987, game.Player.x, .1f);
            play.Hold(4, play.Keys.aKey);
            Assert.Equal(247, game.Player.x, .1f);
        }

        [Fact]
        public void PreparingCampReadsTakesAndLightsTheFire()
        {
            using var play = Night.Start();
            var game = play.Game();
            // The player starts next to the instruction, so the first E opens it at page 1 of 5
            // without taking it.
            play.Press(play.Keys.eKey);
            Assert.Contains("Страница 1/5     E — забрать · Esc — закрыть", play.Texts());
            // This point is where the page-turn control is drawn. The half-second wait lets the
            // turn finish before page 2's caption is checked.
            play.Click(956.8f, 214.4f);
            play.Wait(.5f);
            Assert.Contains("Страница 2/5     E — забрать · Esc — закрыть", play.Texts());
            play.Press(play.Keys.escapeKey);
            Assert.False(game.Reading);
            play.WalkTo(new Vector2(490, 282));
            play.WalkTo(new Vector2(585, 285));
            // Pressing E at the fire before the instruction is taken only prompts for it. The
            // steps that follow must come in this order: take the instruction, take the matches,
            // put on the backpack, light the fire.
            play.Press(play.Keys.eKey);
            Assert.Contains("Забери инструкцию, чтобы начать ночь.", play.Texts());
            play.WalkTo(new Vector2(490, 210));
            // Two presses are needed: the first opens the instruction again and the second takes
            // it.
            play.Press(play.Keys.eKey);
            play.Press(play.Keys.eKey);
            Assert.Contains("Надень рюкзак", play.Texts());
            play.WalkTo(new Vector2(490, 282));
            play.Press(play.Keys.eKey);
            Assert.Contains("Спички в кармане. Надень рюкзак.", play.Texts());
            play.Press(play.Keys.eKey);
            Assert.Contains("Рюкзак надет. Разожги костёр.", play.Texts());
            play.WalkTo(new Vector2(585, 285));
            play.Press(play.Keys.eKey);
            Assert.True(game.Lit);
            // Lighting sets Heat to 78, starts the 5:00 night clock and opens the forest edge on
            // the left.
            Assert.Equal(78, game.Heat, .1f);
            Assert.Contains("5:00", play.Texts());
            Assert.Contains("Наступает ночь. Открылась опушка слева!", play.Texts());
        }
    
        [Fact]
        public void FuelFeedsTheFireAndMissesAndBouncesLandOnTheGround()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // Night.Lit puts an item in hand, so this E at the fire feeds it, and after half a
            // second Heat is between 89 and 90.
            play.Press(play.Keys.eKey);
            play.Wait(.5f);
            Assert.InRange(game.Heat, 89, 90);
            play.WalkTo(game.ItemPositions[2] + new Vector2(-20, 0));
            play.Press(play.Keys.eKey);
            Assert.Equal(2, game.Carried);
            play.WalkTo(new Vector2(585, 285));
            play.KeepWarmUntil(10.5f);
            // Heat is forced to 60, so the feed of item 2 that follows is measured on its own: it
            // gives +14, reaching 74. Feeding also resets MapBurn to 0.
            game.Heat = 60;
            play.Press(play.Keys.eKey);
            play.Wait(.5f);
            Assert.Equal(74, game.Heat, .5f);
            Assert.Contains("Костёр отпустил карту!", play.Texts());
            Assert.Equal(0, game.MapBurn, .01f);
            play.KeepWarmUntil(35.2f);
            // About 25 seconds after the fed item went into the fire, item 2 is back at its fixed
            // spot in NightCamp.Spots.
            Assert.True(game.ItemAvailable(2));
            Assert.Equal(NightCamp.Spots[2], game.ItemPositions[2]);

            play.WalkTo(game.ItemPositions[3] + new Vector2(0, -25));
            play.Press(play.Keys.eKey);
            Assert.Equal(3, game.Carried);
            Vector2 from = game.Player;
            // The click is 400 units away but item 3 travels only 340, so it falls short, misses
            // and stays available where it landed.
            play.ClickWorld(from + new Vector2(-400, 0));
            play.Wait(.5f);
            Assert.Contains("Мимо! Предмет упал на землю.", play.Texts());
            Assert.Equal(from.x - 340, game.ItemPositions[3].x, 1f);
            Assert.True(game.ItemAvailable(3));

            play.WalkTo(game.ItemPositions[NightCamp.Mug] + new Vector2(0, -25));
            play.Press(play.Keys.eKey);
            play.WalkTo(new Vector2(585, 285));
            // The mug does not stay in the fire. It bounces and lands between 95 and 140 units
            // from the fire.
            play.Press(play.Keys.eKey);
            play.Wait(1);
            Assert.Contains(play.Texts(), t => t.StartsWith("Дзынь! Кружка"));
            Assert.InRange(Vector2.Distance(game.ItemPositions[NightCamp.Mug], NightCamp.Fire), 95, 140);
        }

        [Fact]
        public void ThrowRangesDependOnTheItem()
        {
            using var play = Night.Lit();
            var game = play.Game();
            play.Wait(1);
            // Each throw is aimed 560 units away, beyond every range. The target is therefore
            // clamped to the item's own reach: 490 for pinecones, 235 for item 11 and 340 for item
            // 2.
            foreach (var (item, range) in new[] { (NightCamp.Pinecones, 490f), (11, 235f), (2, 340f) })
            {
                game.Carried = item;
                Vector2 from = game.Player;
                play.ClickWorld(from + new Vector2(-560, 0));
                play.Wait(.6f);
                Assert.Equal(from.x - range, game.Target.x, 1f);
            }
        }

        [Fact]
        public void OverfeedBurnsAFragmentWhileAFeedUnderTheCapDoesNot()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // Starting at 80, item 2's +14 gives about 93. That stays under the cap, so no
            // fragment burns.
            game.Heat = 80; game.Carried = 2;
            play.Press(play.Keys.eKey);
            play.Wait(1.5f);
            Assert.Equal(3, game.MapParts);
            Assert.InRange(game.Heat, 92, 94);
            // Starting at 95, the same feed would pass 100. Heat is held at 100 with the overfeed
            // warning, and 1.2 s later one fragment burns and Heat drops by 25 to 75.
            game.Heat = 95; game.Carried = 2;
            play.Press(play.Keys.eKey);
            play.Wait(.5f);
            Assert.Contains("Перекорм! Костёр схватил карту!", play.Texts());
            Assert.Equal(100, game.Heat, .5f);
            play.Wait(1.2f);
            Assert.Equal(2, game.MapParts);
            Assert.Equal(75, game.Heat, .5f);
            // The fragment that burns belongs to the area beyond the stream, and the message says
            // that area has no more fuel.
            Assert.Contains("За ручьём: фрагмент сгорел. Топлива там больше нет!", play.Texts());
            Assert.Contains("Фрагменты карты  2/3", play.Texts());
        }

        [Fact]
        public void FedAttacksScorchButAHungryFireBurnsTheMapInOrder()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // After 16 seconds of keeping the fire fed, MapBurn is at 0.21 but no fragment has
            // burned yet.
            play.KeepWarmUntil(16);
            Assert.Equal(.21f, game.MapBurn, .01f);
            Assert.Equal(3, game.MapParts);
            string[] lost = { "За ручьём", "Берег ручья", "Опушка" };
            for (int part = 0; part < 2; part++)
            {
                float next = game.Clock + 10;
                // Heat is held at 55 in half-second steps for 10 seconds of game clock, so each
                // pass of this loop lets the hungry fire burn exactly one more fragment. The
                // fragments go in the order listed in lost.
                while (game.Clock < next) { game.Heat = 55; play.Wait(.5f); }
                Assert.Equal(2 - part, game.MapParts);
                Assert.Contains(lost[part] + ": фрагмент сгорел. Топлива там больше нет!", play.Texts());
            }
            Assert.Contains("Фрагменты карты  1/3", play.Texts());
            game.ForestCleared = true;
            // With the forest edge cleared, walking to x 1200 shows the stream-bank area labelled
            // as having no fuel.
            play.WalkTo(new Vector2(1200, 300));
            Assert.Contains("Берег ручья · без топлива", play.Texts());
            game.Heat = 55;
            // Ten more hungry seconds burn the last fragment, which ends the run with Ending 2.
            play.Wait(10);
            Assert.Equal(2, game.Ending);
        }

        [Fact]
        public void WindGustsAndTheHungryDuckCutaway()
        {
            // The generator is seeded so that the gust comes at the same moment in every run.
            UnityEngine.Random.Generator = new System.Random(1);
            using var play = Night.Lit();
            var game = play.Game();
            play.Wait(13.9f);
            // At 13.9 s the gust countdown shows 2 seconds.
            Assert.Contains("2 с", play.Texts());
            float heat = game.Heat;
            play.Wait(1.2f);
            Assert.Contains("Порыв", play.Texts());
            Assert.Contains("Порыв ветра!", play.Texts());
            // Over the next 1.2 s Heat drops 15.5. That is the gust together with the ordinary
            // fall in heat over that time.
            Assert.Equal(heat - 15.5f, game.Heat, .3f);
            // Dropping Heat to just under 45 starts the hungry-duck cutaway. E dismisses it, and a
            // later drop to 44 does not bring it back.
            game.Heat = 44.9f;
            play.Wait(.6f);
            Assert.True(game.HungerCutawayActive);
            Assert.Contains("Бать, тебе нормально?", play.Texts());
            play.Press(play.Keys.eKey);
            Assert.False(game.HungerCutawayActive);
            Assert.Contains("Кря! Костёр проголодался!", play.Texts());
            play.Wait(1);
            game.Heat = 44;
            play.Wait(1);
            Assert.False(game.HungerCutawayActive);
        }

        [Fact]
        public void FirefliesLightTheLanternsAndClearTheFog()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // Right after lighting, the marker points left and counts 20 s until the firefly
            // appears.
            Assert.Contains("Светлячок ←\nЧерез 20 с", play.Texts());
            play.WalkTo(new Vector2(950, 292));
            play.Press(play.Keys.eKey);
            Assert.Contains("Фонарю нужен светлячок. Поищи на опушке слева.", play.Texts());
            play.KeepWarmUntil(20.2f);
            Assert.Contains("Поймай светлячка ←", play.Texts());
            // Heat is topped up before each long walk, so the fire cannot die on the way.
            game.Heat = 90;
            play.WalkTo(NightCamp.ForestLight + new Vector2(20, 0));
            // Standing near the forest firefly shows the forest edge's name on the map.
            Assert.Contains("На карте: Опушка", play.Texts());
            play.Press(play.Keys.eKey);
            Assert.Contains("Зажги фонарь →", play.Texts());
            game.Heat = 90;
            play.WalkTo(new Vector2(950, 292));
            play.Press(play.Keys.eKey);
            Assert.Contains("Туман рассеялся. Открылась тропа к ручью!", play.Texts());
            play.Wait(1);
            // With the fog cleared, running right stops near x 1590–1600, at the stream lantern.
            play.Hold(3, play.Keys.dKey, play.Keys.leftShiftKey);
            Assert.InRange(game.Player.x, 1590, 1600);
            // The stream firefly is waited for until 80.2 s on the clock.
            play.KeepWarmUntil(80.2f);
            play.WalkTo(NightCamp.RiverLight + new Vector2(-20, 0));
            play.Press(play.Keys.eKey);
            Assert.Contains("Зажги фонарь у ручья →", play.Texts());
            play.WalkTo(new Vector2(1590, 339));
            play.Press(play.Keys.eKey);
            play.Wait(1);
            Assert.Contains("Проходы открыты", play.Texts());
            play.Hold(3, play.Keys.dKey, play.Keys.leftShiftKey);
            // With both lanterns lit, running right for three seconds stops at x 2152.
            Assert.Equal(2152, game.Player.x, .1f);
        }

        [Fact]
        public void DrawingLayersRebuildEveryFrameAndOpenPassagesDrawNoFog()
        {
            using var play = Night.Start();
            // Only the layers with DepthPart.None are collected. Among them, the fog-only layer's
            // vertex count with every passage closed is the baseline.
            var layers = play.All<NightCampDrawing>().FindAll(d => d.Part == NightCampDrawing.DepthPart.None);
            var fog = layers.Find(d => d.FogOnly);
            int closed = fog.Mesh.currentVertCount;
            play.WalkTo(new Vector2(490, 282));
            var meshes = layers.ConvertAll(d => d.Mesh);
            play.Frames(1);
            // Each layer's Mesh is a new object after one frame, so holding a reference to an old
            // mesh does not show the current drawing.
            for (int i = 0; i < layers.Count; i++) Assert.NotSame(meshes[i], layers[i].Mesh);
            // The first run is closed before a lit run starts.
            play.Dispose();
            using var lit = Night.Lit();
            lit.Wait(1);
            fog = lit.All<NightCampDrawing>().Find(d => d.FogOnly);
            // Once the forest edge is open, the fog layer still draws something but uses fewer
            // vertices than when every passage was closed.
            Assert.True(fog.Mesh.currentVertCount > 0 && fog.Mesh.currentVertCount < closed);
        }
    
        [Fact]
        public void ItemsCountOnlyInOpenUnburnedAreasAndDoNotReturnToBurnedOnes()
        {
            using var play = Night.Lit();
            var game = play.Game();
            Assert.True(game.ItemAvailable(4));
            // Pinecones are not available until the forest edge is cleared.
            Assert.False(game.ItemAvailable(NightCamp.Pinecones));
            game.ForestCleared = true;
            Assert.True(game.ItemAvailable(NightCamp.Pinecones));
            // Collected is marked, so the pinecones count as a fed item that can come back later.
            // The feed at 50 gives +14, reaching 64.
            game.Heat = 50; game.Carried = NightCamp.Pinecones; game.Collected[NightCamp.Pinecones] = true;
            play.Press(play.Keys.eKey);
            play.Wait(.5f);
            Assert.Equal(64, game.Heat, .5f);
            // Setting MapParts to 1 burns the pinecones' area. After the 29 s in which a fed item
            // would have returned, the pinecones stay unavailable. Raising MapParts to 2 again
            // does not bring them back.
            game.MapParts = 1;
            play.KeepWarmUntil(game.Clock + 29);
            Assert.False(game.ItemAvailable(NightCamp.Pinecones));
            game.MapParts = 2;
            Assert.False(game.ItemAvailable(NightCamp.Pinecones));
        }

        [Fact]
        public void AMissAimedAtTheTentLandsBesideIt()
        {
            using var play = Night.Lit();
            var game = play.Game();
            play.Wait(.5f);
            // The aim is 24 units above the tent's base.
            Vector2 tent = CampIllustrations.TentBase + Vector2.up * 24;
            play.ClickWorld(tent);
            play.Wait(.6f);
            Assert.Contains("Мимо! Предмет упал на землю.", play.Texts());
            Vector2 landed = game.ItemPositions[1];
            // The landing point must lie outside the tent's 79 by 34 footprint but no more than
            // 108 units from the aim, and at least 18.
            Assert.False(CampIllustrations.Footprint(landed, tent, 79, 34));
            Assert.InRange(Vector2.Distance(landed, tent), 18, 108);
        }

        [Fact]
        public void ZeroHeatWinsOverABurnedMapInTheSameFrame()
        {
            using var play = Night.Lit();
            var game = play.Game();
            // Both defeat conditions are met in the same frame, and the cold fire, Ending 1, takes
            // priority over the burned map.
            game.Heat = .001f; game.MapParts = 0;
            play.Frames(1);
            Assert.Equal(1, game.Ending);
        }
    }
}
