/*
 * Tests CampPrototype by driving the mouse and keys in screen coordinates, after Start has pressed
 * space to begin the night. The view shifts with the pointer, so ClickOn rests the mouse on its
 * target, waits 0.6 s and recomputes the target's centre before clicking. Burning the note means
 * pressing on it and holding the cursor at GrabNote's point over the fire; this burns the note's
 * lines from the last one upward. Heat is read from the on-screen warmth line, not from a field.
 * FeedTheFire chains the trip to the clearing, the note burns and the branch feed into one setup.
 */
using System.Globalization;
using FireEatsWords;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>CampPrototype played with the mouse and keys: the note, the clearing, the duck, the gusts and the endings.</summary>
    public sealed class PrototypeTests
    {
        static Play Start()
        {
            var play = new Play(typeof(CampPrototype));
            play.Press(play.Keys.spaceKey);
            return play;
        }

        /// <summary>The screen point at the middle of an object's rect.</summary>
        static Vector2 Centre(RectTransform item)
        {
            Rect r = item.rect;
            // The centre of the rect is taken in local space and turned into world space with
            // TransformPoint. Its x and y are then used as the pointer position.
            Vector3 world = item.TransformPoint(new Vector2(r.x + r.width / 2, r.y + r.height / 2));
            return new Vector2(world.x, world.y);
        }

        /// <summary>
        /// Finds the first Text whose content equals the label exactly.
        /// </summary>
        static RectTransform Labelled(Play play, string text) => play.All<Text>().Find(t => t.text == text).rectTransform;

        /// <summary>Rests the mouse on the object until the view's parallax settles, then clicks its middle.</summary>
        static void ClickOn(Play play, RectTransform item)
        {
            Vector2 at = Centre(item);
            play.Move(at.x, at.y);
            play.Wait(.6f);
            // The centre is read again because the parallax moved the target during the wait.
            at = Centre(item);
            play.Click(at.x, at.y);
        }
        static void ClickOn(Play play, string label) => ClickOn(play, Labelled(play, label));

        static int Heat(Play play)
        {
            string line = play.Texts().Find(t => t.StartsWith("Тепло "));
            // The warmth line is "Тепло " followed by a whole number, so the second
            // space-separated part is parsed with the invariant culture.
            return int.Parse(line.Split(' ')[1], CultureInfo.InvariantCulture);
        }

        /// <summary>Presses on the note and gives the screen point where the cursor holds its lower-left corner over the fire.</summary>
        static Vector2 GrabNote(Play play)
        {
            Vector2 note = Centre(play.Named<RectTransform>("Note"));
            play.Down(note.x, note.y);
            // The returned point is offset (278, −15) from the fire's centre. Holding the cursor
            // there puts the note's lower-left corner over the fire.
            return Centre(play.Named<RectTransform>("Fire")) + new Vector2(278, -15);
        }

        /// <summary>Holds the note's corner over the fire for the time, then releases it.</summary>
        static void BurnNote(Play play, float seconds)
        {
            Vector2 note = Centre(play.Named<RectTransform>("Note"));
            play.Move(note.x, note.y);
            // The pointer rests on the note for 0.3 s before the press.
            play.Wait(.3f);
            Vector2 over = GrabNote(play);
            play.Move(over.x, over.y);
            play.Wait(seconds);
            play.Up();
        }

        /// <summary>Fetches the branch from the clearing, burns lines of the note, then puts the branch on the fire.</summary>
        static void FeedTheFire(Play play, int lines)
        {
            ClickOn(play, "К опушке  →");
            play.Wait(1.2f);
            ClickOn(play, "Подобрать ветку");
            ClickOn(play, "←  К костру");
            play.Wait(1.2f);
            // Each one-second hold burns one line before the branch is fed.
            for (int line = 0; line < lines; line++) BurnNote(play, 1);
            ClickOn(play, "Подбросить ветку");
        }

        [Fact]
        public void HoldingTheNoteOverTheFireBurnsItsLastLine()
        {
            using var play = Start();
            int heat = Heat(play);
            // A 0.8 s hold is not enough to take the last line. A further 0.9 s burns it, giving
            // +13 heat less about 2 of ordinary loss over that time, within ±1.
            BurnNote(play, .8f);
            Assert.Contains("Иди по левому берегу.", play.Texts());
            BurnNote(play, .9f);
            Assert.DoesNotContain("Иди по левому берегу.", play.Texts());
            Assert.Contains("Я оставил ключ под кружкой.", play.Texts());
            Assert.InRange(Heat(play), heat + 13 - 2 - 1, heat + 13 - 2 + 1);
            // Once the note is let go, the mitten image is gone.
            Assert.Null(play.Named<Image>("Mitten"));
            // A two-second hold takes the next two lines.
            BurnNote(play, 2);
            Assert.DoesNotContain("Я оставил ключ под кружкой.", play.Texts());
            Assert.DoesNotContain("Домик сразу за ельником.", play.Texts());
        }

        [Fact]
        public void MovingTheNoteAwayOrLeavingTheFrameSavesTheLine()
        {
            using var play = Start();
            Vector2 over = GrabNote(play);
            play.Move(over.x, over.y);
            // While the note is held over the fire, the mitten image is shown.
            Assert.NotNull(play.Named<Image>("Mitten"));
            play.Wait(.5f);
            // Moving 222 units away and back again resets the line's burn, so the two half-second
            // holds never add up to a burned line.
            play.Move(over.x + 222, over.y);
            play.Move(over.x, over.y);
            play.Wait(.5f);
            Assert.Contains("Иди по левому берегу.", play.Texts());
            Assert.Contains("Держи край листа у огня. Отведи руку, чтобы спасти текст.", play.Texts());
            // Moving outside the frame drops the note, so holding at the fire afterwards burns
            // nothing.
            play.Move(-10, 300);
            Assert.Contains("Зажми ЛКМ на записке и поднеси её к огню. На опушке есть ветка.", play.Texts());
            play.Move(over.x, over.y);
            play.Wait(1);
            play.Up();
            Assert.Contains("Иди по левому берегу.", play.Texts());
        }

        [Fact]
        public void TheBranchFromTheClearingFeedsTheFireOnce()
        {
            using var play = Start();
            ClickOn(play, "К опушке  →");
            Assert.Contains("Снег хрустит под ногами…", play.Texts());
            // Walking to the clearing takes 1.2 s, and the same walk back does too.
            play.Wait(1.2f);
            Assert.Contains("Возьми сухую ветку и вернись на свет", play.Texts());
            ClickOn(play, "Подобрать ветку");
            Assert.Contains("Ветка в руке. Возвращайся на свет.", play.Texts());
            Assert.DoesNotContain("Подобрать ветку", play.Texts());
            ClickOn(play, "←  К костру");
            play.Wait(1.2f);
            int heat = Heat(play);
            ClickOn(play, "Подбросить ветку");
            Assert.Contains("Сухая ветка занялась.", play.Texts());
            // The branch gives +24 heat, within ±1. Afterwards both the feed button and the
            // pick-up button are gone for good.
            Assert.InRange(Heat(play), heat + 24 - 1, heat + 24 + 1);
            Assert.DoesNotContain("Подбросить ветку", play.Texts());
            ClickOn(play, "К опушке  →");
            play.Wait(1.2f);
            Assert.DoesNotContain("Подобрать ветку", play.Texts());
        }

        [Fact]
        public void TheDuckAnswersOnceWhenTheFireIsLow()
        {
            using var play = Start();
            ClickOn(play, "Уточка");
            Assert.DoesNotContain("Бать, тебе нормально?\n…Нормаааальнооо.", play.Texts());
            // After 27 s the heat is below 26, and only then does the duck answer. The answer has
            // gone 3 s later, and another click does not bring it back.
            play.Wait(27);
            Assert.True(Heat(play) < 26);
            ClickOn(play, "Уточка");
            Assert.Contains("Бать, тебе нормально?\n…Нормаааальнооо.", play.Texts());
            play.Wait(3);
            ClickOn(play, "Уточка");
            Assert.DoesNotContain("Бать, тебе нормально?\n…Нормаааальнооо.", play.Texts());
        }

        [Fact]
        public void GustsAreWarnedOfAndTakeHeat()
        {
            using var play = Start();
            // The gust warning appears between 22.5 and 23.5 s.
            play.Wait(22.5f);
            Assert.DoesNotContain("Уточка стучит о пряжку. Скоро порыв.", play.Texts());
            play.Wait(1);
            Assert.Contains("Уточка стучит о пряжку. Скоро порыв.", play.Texts());
            int heat = Heat(play);
            play.Wait(3.6f);
            Assert.Contains("Порыв ветра!", play.Texts());
            // 3.6 s after the warning the gust has taken 17, plus about 2 of ordinary loss, within
            // ±1.
            Assert.InRange(Heat(play), heat - 17 - 2 - 1, heat - 17 - 2 + 1);
            play.Wait(26);
            Assert.Contains("Уточка стучит о пряжку. Скоро порыв.", play.Texts());
            play.Wait(4);
            // Heat runs out 4 s after the second warning, and the defeat page is shown.
            Assert.Contains("ПОСЛЕДНЯЯ ИСКРА", play.Texts());
        }

        [Fact]
        public void DawnShowsTheSavedLinesAndEachBankLeadsToItsEnding()
        {
            using var play = Start();
            // Three burned lines and the branch bring heat to exactly 100. Seventy-seven seconds
            // later it is dawn, and the note is ash.
            FeedTheFire(play, 3);
            Assert.Equal(100, Heat(play));
            play.Wait(77);
            Assert.Contains("РАССВЕТ", play.Texts());
            Assert.Contains("Выбери дорогу к домику", play.Texts());
            Assert.Contains("От записки остался пепел.", play.Texts());
            ClickOn(play, "Вдоль левого берега");
            Assert.Contains("ТЁПЛОЕ ОКНО", play.Texts());
            // R goes back to the click-to-start screen.
            play.Press(play.Keys.rKey);
            Assert.Contains("Кликни, чтобы начать ночь", play.Texts());
        }

        [Fact]
        public void SavedLinesShowAtDawnAndTheBridgeEndsTheNightToo()
        {
            using var play = Start();
            // With two lines burned, the line about the cabin behind the spruces survives and is
            // shown at dawn.
            FeedTheFire(play, 2);
            play.Wait(78);
            Assert.Contains("Домик сразу за ельником.", play.Texts());
            Assert.DoesNotContain("Я оставил ключ под кружкой.", play.Texts());
            ClickOn(play, "Через мостик");
            Assert.Contains("ЗАНЕСЁННЫЙ МОСТ", play.Texts());
            // On this ending a click anywhere restarts, as R does on the other.
            play.Click(640, 360);
            Assert.Contains("Кликни, чтобы начать ночь", play.Texts());
        }

        [Fact]
        public void HeatRunningOutOnTheLastFrameWinsOverDawn()
        {
            using var play = Start();
            // A single 100 s frame reaches both zero heat and dawn, and the defeat is shown.
            EngineLoop.RunFrame(100);
            Assert.Contains("ПОСЛЕДНЯЯ ИСКРА", play.Texts());
        }

        [Fact]
        public void ABurnsOvershootCountsTowardTheNextLine()
        {
            using var play = Start();
            // The cursor is placed directly at the hold point, with no move events, and three 0.6
            // s frames are run. With 1.8 s in all, two lines burn and the cabin line is left, so
            // time left over after one line counts toward the next.
            play.Mouse.position.Set(GrabNote(play));
            for (int frame = 0; frame < 3; frame++) EngineLoop.RunFrame(.6f);
            Assert.DoesNotContain("Я оставил ключ под кружкой.", play.Texts());
            Assert.Contains("Домик сразу за ельником.", play.Texts());
        }
    }
}
