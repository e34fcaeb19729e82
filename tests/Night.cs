using QuaneVel;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>NightCamp played as a player would: Играть, then keys and clicks in the world.</summary>
    internal static class Night
    {
        internal static Play Start()
        {
            var play = new Play(typeof(NightCamp));
            play.ClickFrame(256, 407.5f);
            return play;
        }
        internal static NightCamp Game(this Play play) => play.Root.GetComponent<NightCamp>();

        /// <summary>Takes the note, the matches and the backpack, then lights the fire, from the start position.</summary>
        internal static Play Lit()
        {
            var play = Start();
            play.Press(play.Keys.eKey);
            play.Press(play.Keys.eKey);
            play.WalkTo(new Vector2(490, 282));
            play.Press(play.Keys.eKey);
            play.Press(play.Keys.eKey);
            play.WalkTo(new Vector2(585, 285));
            play.Press(play.Keys.eKey);
            return play;
        }

        /// <summary>
        /// Holds the arrow keys toward the point, each axis until it is within 3 units, for at most 15 s. When an
        /// obstacle stops the player, it steps sideways for a third of a second, the other way if that is blocked too.
        /// </summary>
        internal static void WalkTo(this Play play, Vector2 target, bool run = true)
        {
            var k = play.Keys;
            k.leftShiftKey.Set(run);
            int detour = 0; float side = 1;
            for (int frame = 0; frame < 900; frame++)
            {
                Vector2 from = play.Game().Player, d = target - from;
                if (Mathf.Abs(d.x) < 3 && Mathf.Abs(d.y) < 3) break;
                bool across = Mathf.Abs(d.x) >= Mathf.Abs(d.y);
                float x = detour > 0 && !across ? side : d.x > 3 ? 1 : d.x < -3 ? -1 : 0;
                float y = detour > 0 && across ? side : d.y > 3 ? 1 : d.y < -3 ? -1 : 0;
                k.rightArrowKey.Set(x > 0); k.leftArrowKey.Set(x < 0); k.upArrowKey.Set(y > 0); k.downArrowKey.Set(y < 0);
                play.Frames(1);
                if (detour > 0) detour--;
                if ((play.Game().Player - from).sqrMagnitude < .01f) { if (detour > 0) side = -side; detour = 20; }
            }
            foreach (var key in new[] { k.rightArrowKey, k.leftArrowKey, k.upArrowKey, k.downArrowKey, k.leftShiftKey }) key.Set(false);
        }

        /// <summary>Runs the night with the fire kept fed (heat 90 each second) until the clock reads the time.</summary>
        internal static void KeepWarmUntil(this Play play, float clock)
        {
            while (play.Game().Clock < clock) { play.Game().Heat = 90; play.Wait(Mathf.Min(1, clock - play.Game().Clock + .02f)); }
        }

        /// <summary>Skips to the last second of the night, kept fed, and runs it to dawn.</summary>
        internal static void Dawn(this Play play)
        {
            play.Game().Clock = 299;
            for (int frame = 0; frame < 120 && !play.Game().Dawn; frame++) { play.Game().Heat = 90; play.Frames(1); }
        }

        /// <summary>On the trail: steps to the lane, then runs right until the stretch changes, the wolf comes or 5 s pass.</summary>
        internal static void RunRight(this Play play, float lane)
        {
            var game = play.Game();
            int stretch = game.TrailStage * 3 + game.TrailStretch;
            play.WalkTo(new Vector2(game.Player.x, lane));
            play.Keys.rightArrowKey.Set(true); play.Keys.leftShiftKey.Set(true);
            for (int frame = 0; frame < 300 && game.TrailStage * 3 + game.TrailStretch == stretch && game.Ending == 0 && !game.Wolf.Active; frame++) play.Frames(1);
            play.Keys.rightArrowKey.Set(false); play.Keys.leftShiftKey.Set(false);
        }

        /// <summary>A left click at a world point, through the camera and the canvas scale.</summary>
        internal static void ClickWorld(this Play play, Vector2 world)
        {
            float cameraX = play.Game().InTrail ? 0 : play.Game().CameraX;
            play.Click(640 + (world.x - cameraX - 600) * 16 / 15, 360 + (world.y - 337.5f) * 16 / 15);
        }
    }
}
