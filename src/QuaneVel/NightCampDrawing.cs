/*
 * Builds a procedurally drawn UI mesh for a night-camp scene from the state exposed by Game, and
 * rebuilds it whenever Unity asks this graphic to repopulate. OnPopulateMesh stores the
 * VertexHelper in mesh and sets cameraX. It then picks a paint routine by HudOnly, FogOnly and
 * Part, so one instance can be limited to a single slice of the scene. Every paint routine is
 * built from the primitives Box, Line, Oval, Ring, Capsule, Quad and Tri, which append vertices
 * and triangles through Add. Add shifts each world point by cameraX and by half of a 1200 by 675
 * view, so all drawing has to happen inside OnPopulateMesh after those two fields are set.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaneVel
{
    /// <summary>
    /// Derives from MaskableGraphic, so its vertices come only from OnPopulateMesh and it takes
    /// part in UI masking like other graphics.
    /// </summary>
    internal sealed class NightCampDrawing : MaskableGraphic
    {
        /// <summary>
        /// Shared palette. Several routines reuse these colours and scale their alpha for
        /// translucent layers.
        /// </summary>
        private static readonly Color Coal = new Color32(23, 24, 32, 255);
        private static readonly Color Ink = new Color32(36, 32, 42, 255);
        private static readonly Color Ivory = new Color32(255, 226, 183, 255);
        private static readonly Color Gold = new Color32(255, 180, 75, 255);
        private static readonly Color Red = new Color32(229, 81, 60, 255);
        private static readonly Color Teal = new Color32(109, 183, 161, 255);
        private static readonly Color Lavender = new Color32(126, 124, 171, 255);
        private static readonly Color Wood = new Color32(137, 90, 73, 255);
        /// <summary>
        /// Control points for the Catmull-Rom dirt path across the camp. They are world coordinates
        /// with y counted up from the bottom of the view. PaintDirtPath curves between consecutive
        /// points and reuses each end point as its own missing neighbour.
        /// </summary>
        private static readonly Vector2[] WestPath = {
            new Vector2(-710f, 278f), new Vector2(-525f, 337f), new Vector2(-365f, 311f),
            new Vector2(-222f, 370f), new Vector2(-64f, 327f), new Vector2(132f, 294f),
            new Vector2(295f, 326f), new Vector2(430f, 302f), new Vector2(522f, 293f),
            new Vector2(585f, 270f), new Vector2(651f, 290f), new Vector2(759f, 310f),
            new Vector2(867f, 337f), new Vector2(976f, 292f), new Vector2(1104f, 246f),
            new Vector2(1255f, 276f), new Vector2(1400f, 308f), new Vector2(1500f, 332f),
            new Vector2(1601f, 339f)
        };
        /// <summary>
        /// Continues past WestPath's last point as a separate path with its own seed, so its width
        /// wobble and flecks differ from WestPath's.
        /// </summary>
        private static readonly Vector2[] FarPath = {
            new Vector2(1691f, 339f), new Vector2(1801f, 342f), new Vector2(1911f, 306f),
            new Vector2(2036f, 359f), new Vector2(2225f, 328f)
        };
        /// <summary>
        /// Starts on WestPath's point (1255, 276), so the spur branches visibly from that path, and
        /// ends at NightCamp.TrailStart, which PaintGround rings in gold at dawn. It is only drawn
        /// while Game.Dawn is set.
        /// </summary>
        private static readonly Vector2[] HomeSpur = {
            new Vector2(1255f, 276f), new Vector2(1322f, 254f), new Vector2(1383f, 196f),
            NightCamp.TrailStart
        };
        /// <summary>
        /// Shared trunk of the morning fork. It ends at (554, 318), the first point of both
        /// MorningHigh and MorningLow, and PathHeight needs x to rise from point to point here and
        /// in both branches.
        /// </summary>
        private static readonly Vector2[] MorningApproach = {
            new Vector2(-30f, 315f), new Vector2(135f, 315f), new Vector2(290f, 275f),
            new Vector2(449f, 305f), new Vector2(554f, 318f)
        };
        /// <summary>
        /// Upper branch after the split. PaintMorningFork takes this array's first x, 554, as the
        /// split position, so moving that point moves where the two bands separate.
        /// </summary>
        private static readonly Vector2[] MorningHigh = {
            new Vector2(554f, 318f), new Vector2(639f, 389f), new Vector2(766f, 438f),
            new Vector2(917f, 406f), new Vector2(1080f, 420f), new Vector2(1225f, 420f)
        };
        /// <summary>
        /// Lower branch after the split. It shares its first point with MorningHigh and also needs
        /// x to rise for PathHeight.
        /// </summary>
        private static readonly Vector2[] MorningLow = {
            new Vector2(554f, 318f), new Vector2(632f, 269f), new Vector2(705f, 231f),
            new Vector2(760f, 220f), new Vector2(913f, 245f), new Vector2(1080f, 224f),
            new Vector2(1225f, 224f)
        };
        /// <summary>
        /// Repeats the first five MorningApproach points, then carries on as one path to x 1230. A
        /// stretch drawn with this path therefore enters the screen on the same line as the fork
        /// stretch.
        /// </summary>
        private static readonly Vector2[] MorningStraight = {
            new Vector2(-30f, 315f), new Vector2(135f, 315f), new Vector2(290f, 275f),
            new Vector2(449f, 305f), new Vector2(554f, 318f), new Vector2(704f, 305f),
            new Vector2(844f, 354f), new Vector2(1023f, 366f), new Vector2(1230f, 315f)
        };
        /// <summary>
        /// Same first five points, then bends up through NightCamp.HomeDoor, where PaintHouse is
        /// anchored, so the path and the house stay aligned if the door moves.
        /// </summary>
        private static readonly Vector2[] MorningHome = {
            new Vector2(-30f, 315f), new Vector2(135f, 315f), new Vector2(290f, 275f),
            new Vector2(449f, 305f), new Vector2(554f, 318f), new Vector2(690f, 287f),
            new Vector2(843f, 318f), new Vector2(995f, 395f), NightCamp.HomeDoor,
            new Vector2(1120f, 385f)
        };
        /// <summary>
        /// Colours for the HUD badges and the carried-item slot. WindBlue also tints the wind badge
        /// and the trail stream streaks.
        /// </summary>
        private static readonly Color HudFill = new Color32(46, 30, 53, 255);
        private static readonly Color HudTrim = new Color32(164, 103, 113, 255);
        private static readonly Color WindBlue = new Color32(124, 208, 228, 255);

        /// <summary>
        /// Only assigned at the start of OnPopulateMesh. Every primitive writes through it, so the
        /// paint routines can only be used during that call.
        /// </summary>
        private VertexHelper mesh;
        /// <summary>
        /// World x shown at the left edge of the 1200-wide view. Add subtracts it, and path and fog
        /// culling compare against it. It is 0 for the HUD and for trail scenes, which are fixed to
        /// the screen.
        /// </summary>
        private float cameraX;

        /// <summary>
        /// Source of all scene state. While it is null, OnPopulateMesh leaves the mesh empty.
        /// </summary>
        internal NightCamp Game;
        /// <summary>
        /// Restricts this graphic to the screen-fixed HUD. It takes precedence over FogOnly and
        /// Part.
        /// </summary>
        internal bool HudOnly;
        /// <summary>
        /// Restricts this graphic to fog banks. It takes precedence over Part and draws nothing in
        /// trail scenes.
        /// </summary>
        internal bool FogOnly;
        /// <summary>
        /// Slice painted when neither flag is set. None paints the whole base scene.
        /// </summary>
        internal DepthPart Part;

        /// <summary>
        /// Chooses which slice of the scene a graphic paints, so the fire, hero, map, log, rock,
        /// trail props and held item can live in separate graphics and be ordered independently of
        /// the base layer.
        /// </summary>
        internal enum DepthPart
        {
            None,
            Fire,
            Hero,
            Map,
            Log,
            Rock,
            Trail,
            HeldItem
        }

        /// <summary>
        /// Unity calls this when the graphic is marked dirty. The mesh is rebuilt from scratch
        /// every time, so anything animated by Game.TimePassed only moves when the graphic is
        /// dirtied again.
        /// </summary>
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            // Clearing first means every early return leaves an empty mesh rather than the
            // previous geometry.
            vh.Clear();
            if (Game == null)
            {
                return;
            }
            // Must come before any paint call, because Add and all the primitives write through
            // this field.
            mesh = vh;
            if (HudOnly)
            {
                // The HUD is laid out in screen space, so no camera shift is applied.
                cameraX = 0f;
                PaintHud();
                return;
            }
            // Trail scenes fit one 1200-wide screen, so only the camp scrolls with Game.CameraX.
            cameraX = Game.InTrail ? 0f : Game.CameraX;
            if (FogOnly)
            {
                // Fog belongs only to the scrolling camp. In a trail scene the fog graphic stays
                // empty.
                if (!Game.InTrail) PaintFog();
                return;
            }
            switch (Part)
            {
                case DepthPart.None:
                    // Trail scenes replace the whole camp base. Items and throws are only drawn in
                    // the camp.
                    if (Game.InTrail) PaintTrail();
                    else
                    {
                        PaintGround();
                        PaintCamp();
                        // Draws each spot's item only while Game.ItemAvailable allows it. The item
                        // the player is near is highlighted, and index 1 also stays highlighted
                        // until the fire is lit.
                        for (var i = 0; i < NightCamp.Spots.Length; i++)
                        {
                            if (Game.ItemAvailable(i))
                            {
                                Item(i, Game.ItemPositions[i],
                                    Game.Nearby == i || (i == 1 && !Game.Lit), 1f);
                            }
                        }
                        // An item in flight is drawn here only after the wind-up. During the
                        // wind-up PaintBoy draws it in the raised hand instead.
                        if (Game.FlightItem >= 0 && !Game.WindingThrow) PaintThrow();
                    }
                    // With camp illustrations, the hero and held item are left to the Hero and
                    // HeldItem slices. Without them they are painted into this base layer, in
                    // trail scenes as well.
                    if (!Game.HasCampIllustrations)
                    {
                        PaintBoy();
                        PaintHeldItem();
                    }
                    break;
                case DepthPart.Fire:
                    if (!Game.InTrail) PaintFire();
                    break;
                case DepthPart.Hero:
                    PaintBoy();
                    break;
                case DepthPart.Map:
                    if (!Game.InTrail && !Game.MapInHand) PaintMap(Game.TimePassed);
                    break;
                case DepthPart.Log:
                    if (!Game.InTrail) PaintLog();
                    break;
                case DepthPart.Rock:
                    if (!Game.InTrail) PaintRock();
                    break;
                case DepthPart.Trail:
                    // Only stretch 2 has props in this slice: the fork rock at stage 0 and the
                    // house at stage 2. Stage 1 and other stretches paint nothing here.
                    if (Game.InTrail && Game.TrailStretch == 2)
                    {
                        if (Game.TrailStage == 0)
                        {
                            PaintForkRock();
                        }
                        else if (Game.TrailStage == 2)
                        {
                            PaintHouse();
                        }
                    }
                    break;
                case DepthPart.HeldItem:
                    PaintHeldItem();
                    break;
            }
        }

        /// <summary>
        /// Paints back to front, because later triangles cover earlier ones: backdrop, paths and
        /// creek, fallback log and rock, bridge and lights, then the dawn marker.
        /// </summary>
        private void PaintGround()
        {
            // Fallback backdrop when no painted ground exists. It is centred at cameraX + 600, so
            // it always covers exactly the 1200 by 676 view wherever the camera is.
            if (!Game.HasPaintedGround)
                Box(new Vector2(cameraX + 600f, 338f), new Vector2(1200f, 676f),
                    new Color32(24, 32, 45, 255));
            PaintForestPaths();
            if (!Game.HasCampIllustrations)
            {
                PaintLog();
                PaintRock();
            }
            PaintPassages();
            // At dawn a gold ring marks TrailStart, where HomeSpur ends.
            if (Game.Dawn) Ring(NightCamp.TrailStart, new Vector2(30f, 16f), Gold, 3f);
        }

        /// <summary>
        /// Draws the fixed camp log at CampIllustrations.Log: a dark ground shadow, then a timber
        /// from 98 px left to 91 px right of the anchor, rising 18 px toward the right with its cut
        /// end on the left.
        /// </summary>
        private void PaintLog()
        {
            var log = CampIllustrations.Log;
            Oval(log, new Vector2(112f, 21f), Coal);
            Timber(log + new Vector2(-98f, 9f), log + new Vector2(91f, 27f), 15f);
        }

        /// <summary>
        /// Six outline points around the anchor form two facets that share the valley point. The
        /// lavender triangle lights the left face, the ink lines close the outline, and the thick
        /// green line adds a streak across the top.
        /// </summary>
        private void PaintRock()
        {
            var rock = CampIllustrations.Rock;
            Oval(rock, new Vector2(46f, 15f), Coal);
            var left = rock + new Vector2(-43f, 5f);
            var upper = rock + new Vector2(-25f, 39f);
            var middle = rock + new Vector2(6f, 51f);
            var lower = rock + new Vector2(30f, 38f);
            var right = rock + new Vector2(44f, 11f);
            var valley = rock + new Vector2(15f, 0f);
            Quad(left, upper, middle, valley, new Color32(100, 89, 135, 255));
            Quad(middle, lower, right, valley, new Color32(74, 65, 101, 255));
            Tri(left, upper, rock + new Vector2(-9f, 24f), Lavender);
            Line(left, upper, 3f, Ink);
            Line(upper, middle, 3f, Ink);
            Line(middle, lower, 3f, Ink);
            Line(lower, right, 3f, Ink);
            Line(right, valley, 3f, Ink);
            Line(valley, left, 3f, Ink);
            Line(upper, rock + new Vector2(-9f, 37f), 5f,
                new Color32(123, 128, 73, 255));
        }

        /// <summary>
        /// Draws a log from a to b with its cut end at a. The body is two stacked lines, the ink
        /// one 4 px wider than the wood, leaving a 2 px outline on each side; radius 15 gives
        /// widths of 34 and 30 px.
        /// </summary>
        private void Timber(Vector2 a, Vector2 b, float radius)
        {
            var axis = b - a;
            // Unit perpendicular used to spread the grain lines across the log. Unity's normalized
            // returns zero when a equals b, and then all three grain lines overlap.
            var side = new Vector2(-axis.y, axis.x).normalized;
            Line(a, b, radius * 2f + 4f, Ink);
            Line(a, b, radius * 2f, Wood);
            // Three grain lines at -0.55, 0 and +0.55 of the radius across the log. Each starts 9%
            // along from a and stops short of b, the middle one by 20% and the outer ones by 7%.
            for (var i = -1; i <= 1; i++)
            {
                var offset = side * (i * radius * 0.55f);
                Line(a + offset + axis * 0.09f, b + offset - axis * (i == 0 ? 0.2f : 0.07f),
                    2.2f, Coal);
            }
            // The end face uses ellipses 0.7 as wide as tall, so the cut reads as seen at an
            // angle. The ink rim goes first, then the pale face, a growth ring and the core.
            Oval(a, new Vector2(radius * 0.7f + 2f, radius + 2f), Ink);
            Oval(a, new Vector2(radius * 0.7f, radius), new Color32(221, 162, 104, 255));
            Ring(a, new Vector2(radius * 0.4f, radius * 0.64f), Wood, 1.7f);
            Oval(a, new Vector2(radius * 0.16f, radius * 0.23f), Wood);
        }

        /// <summary>
        /// Draws the rock at CampIllustrations.ForkRock, with every point offset from that anchor
        /// by At. Outline strokes go down first and facet quads over them, then grain, moss and a
        /// forked crack on top.
        /// </summary>
        private void PaintForkRock()
        {
            var rock = CampIllustrations.ForkRock;
            var stem = new Color32(94, 81, 116, 255);
            var light = new Color32(145, 130, 156, 255);
            var dark = new Color32(61, 53, 82, 255);
            Vector2 At(float x, float y) { return rock + new Vector2(x, y); }
            void Outline(Vector2 from, Vector2 to) { Line(from, to, 7f, Ink); }

            // Translucent ground shadow, so the ground shows through rather than a solid dark
            // patch.
            Oval(At(1f, -3f), new Vector2(53f, 15f),
                new Color(0.1f, 0.08f, 0.14f, 0.48f));
            var left = At(-52f, 3f);
            var leftUp = At(-54f, 18f);
            var leftTop = At(-38f, 42f);
            var peakLeft = At(-16f, 53f);
            var peakRight = At(14f, 50f);
            var rightTop = At(40f, 41f);
            var rightTip = At(54f, 21f);
            var right = At(50f, 6f);
            var valley = At(29f, -4f);
            var inner = At(-21f, -6f);
            var center = At(0f, 22f);
            // The outline is stroked before the facets are filled, so the 7 px ink lines show only
            // where they reach past the facet edges.
            Outline(left, leftUp); Outline(leftUp, leftTop);
            Outline(leftTop, peakLeft); Outline(peakLeft, peakRight);
            Outline(peakRight, rightTop); Outline(rightTop, rightTip);
            Outline(rightTip, right); Outline(right, valley);
            Outline(valley, inner); Outline(inner, left);
            Quad(inner, left, leftUp, center, stem);
            Quad(leftUp, leftTop, peakLeft, center, light);
            Quad(peakLeft, peakRight, rightTop,
                center, new Color32(130, 115, 149, 255));
            Quad(center, rightTop, rightTip, right, stem);
            Quad(inner, center, right, valley, dark);
            Quad(left, At(-37f, 21f), At(-12f, 25f), center,
                new Color32(107, 94, 128, 255));
            Tri(At(29f, 18f), rightTip, right, new Color32(75, 65, 101, 255));

            // Deliberate mineral grain instead of a noisy speckle pattern.
            for (var i = 0; i < 40; i++)
            {
                // Modular stepping scatters 40 samples over x from -43 to 42 and y from 9 to 43
                // without randomness, so the grain is identical every frame; i = 1 gives (-6, 26).
                var mx = -43 + i * 37 % 86;
                var my = 9 + i * 17 % 35;
                // Keeps only samples under a roof-shaped limit that falls 0.52 per unit of x from
                // 47 at the centre. (-6, 26) passes because 26 ≤ 43.88, which keeps the grain
                // inside the rock's silhouette.
                if (my <= 47f - 0.52f * Mathf.Abs(mx))
                {
                    // Every third sample is a light fleck and the rest are dark, all at 0.28
                    // alpha.
                    var mineral = i % 3 == 0
                        ? new Color(0.9f, 0.77f, 0.76f, 0.28f)
                        : new Color(0.12f, 0.09f, 0.2f, 0.28f);
                    Oval(At(mx, my), new Vector2(
                        0.6f + (i % 4) * 0.35f, 0.55f), mineral, 6);
                }
            }

            // Three short green strokes near the upper edges act as moss.
            Line(At(-43f, 28f), At(-31f, 36f), 4f,
                new Color32(100, 115, 100, 255));
            Line(At(-33f, 36f), At(-23f, 43f), 5f,
                new Color32(120, 130, 102, 255));
            Line(At(27f, 37f), At(37f, 32f), 4f,
                new Color32(93, 111, 102, 255));

            // A dark crack runs from near the peak down to the foot, with two side branches. Thin
            // light and mid-tone lines beside it give it depth.
            var peak = At(7f, 50f);
            var fork = At(0f, 39f);
            var stemBend = At(10f, 29f);
            var join = At(1f, 19f);
            var foot = At(8f, -2f);
            Line(peak, fork, 5f, Ink);
            Line(fork, stemBend, 5.4f, Ink);
            Line(stemBend, join, 6f, Ink);
            Line(join, foot, 5.5f, Ink);
            Line(fork, At(-9f, 30f), 2.6f, Ink);
            Line(join, At(-13f, 15f), 2.2f, Ink);
            Line(At(12f, 27f), At(4f, 18f), 1.4f, light);
            Line(At(4f, 18f), At(10f, 2f), 1.2f, stem);

            // Exposed roots.
            Oval(At(-37f, -9f), new Vector2(8f, 4f), dark, 10);
            Oval(At(37f, -9f), new Vector2(7f, 4f), stem, 10);
            Oval(At(48f, -5f), new Vector2(4f, 3f), stem, 8);
        }

        /// <summary>
        /// All coordinates are relative to NightCamp.HomeDoor, which MorningHome also passes
        /// through. The wall is a 139 by 87 ink box with a timber box inside, and the door is
        /// centred 24 px above the anchor.
        /// </summary>
        private void PaintHouse()
        {
            var d = NightCamp.HomeDoor;
            Vector2 At(float x, float y) { return d + new Vector2(x, y); }
            var timber = new Color32(131, 77, 69, 255);
            var roof = new Color32(71, 58, 86, 255);
            Oval(At(8f, 5f), new Vector2(85f, 24f), Coal);
            Box(At(10f, 44f), new Vector2(139f, 87f), Ink);
            Box(At(10f, 44f), new Vector2(129f, 79f), timber);
            for (var i = 0; i < 7; i++)
            {
                var y = 10 + i * 10;
                Line(At(-52f, y), At(72f, y), 2f, Ink);
                Line(At(-48f, y + 3f), At(68f, y + 3f), 1.5f, Wood);
            }
            // Chimney to the right, drawn before the roof so the roof triangles cover its base.
            Box(At(48f, 117f), new Vector2(23f, 45f), Ink);
            Box(At(48f, 117f), new Vector2(15f, 37f), Wood);
            Tri(At(-76f, 77f), At(96f, 77f), At(10f, 139f), Ink);
            Tri(At(-65f, 81f), At(85f, 81f), At(10f, 131f), roof);
            // Roof stripes shorten as they rise. Their half-width (130 - y) × 1.38 gives 63.5 at y
            // = 84 and about 19 at y = 116, staying inside the roof triangle whose apex is at 131.
            for (var i = 0; i < 5; i++)
            {
                var y = 84 + i * 8;
                var half = (130f - y) * 1.38f;
                Line(At(10f - half, y), At(10f + half, y), 2f, Lavender);
            }
            Box(At(0f, 24f), new Vector2(30f, 48f), Ink);
            Box(At(0f, 24f), new Vector2(23f, 43f),
                new Color32(84, 53, 55, 255));
            // Small gold knob on the door's right side.
            Oval(At(7f, 22f), new Vector2(2.5f, 2.5f), Gold);
            // A faint orange halo behind the window, then a framed gold pane split by a wooden
            // cross.
            Oval(At(42f, 46f), new Vector2(33f, 24f), new Color(1f, 0.58f, 0.19f, 0.17f));
            Box(At(42f, 46f), new Vector2(33f, 30f), Ink);
            Box(At(42f, 46f), new Vector2(26f, 23f), Gold);
            Line(At(29f, 46f), At(55f, 46f), 2.5f, Wood);
            Line(At(42f, 34f), At(42f, 58f), 2.5f, Wood);
            Line(At(-22f, 0f), At(23f, 0f), 6f, Wood);
        }

        /// <summary>
        /// Draws the plank bridge at NightCamp.BridgeX and BridgePassY, then the fireflies and
        /// lanterns whose visibility depends on game progress.
        /// </summary>
        private void PaintPassages()
        {
            var x = NightCamp.BridgeX;
            var top = NightCamp.BridgePassY;

            // A plank bridge over the creek with a rail on each side.
            Box(new Vector2(x, top - 7f), new Vector2(112f, 87f), Coal);
            // Nine planks 12 px apart, from x - 49 to x + 47, alternating two wood tones, each
            // with a thin grain line.
            for (var i = 0; i < 9; i++)
            {
                var plank = x - 49f + i * 12;
                Box(new Vector2(plank, top), new Vector2(11f, 82f),
                    i % 2 == 0 ? new Color32(154, 97, 76, 255) : new Color32(125, 76, 67, 255));
                Line(new Vector2(plank - 3f, top - 33f), new Vector2(plank - 3f, top + 33f),
                    1f, Wood);
            }
            // rail = -1 and +1 place the rails 42 px below and above the deck centre. Each rail
            // gets two posts and a two-piece rope that sags 6 px at its middle.
            for (var rail = -1; rail <= 1; rail += 2)
            {
                var from = new Vector2(x - 55f, top + rail * 42);
                var to = from + Vector2.right * 110f;
                Line(from, to, 6f, Ink);
                Line(from, from + Vector2.up * 20f, 9f, Wood);
                Line(to, to + Vector2.up * 20f, 9f, Wood);
                Line(from + Vector2.up * 18f, (from + to) * 0.5f + Vector2.up * 12f, 2f, Ivory);
                Line((from + to) * 0.5f + Vector2.up * 12f, to + Vector2.up * 18f, 2f, Ivory);
            }

            // Nearby uses negative codes for fixtures: -5 and -7 for the two fireflies, -6 and -8
            // for the two lanterns, and -2 for the fire. Non-negative values are item spot
            // indexes.
            if (Game.ForestFireflyVisible)
            {
                PaintFirefly(NightCamp.ForestLight, Game.Nearby == -5);
            }
            if (Game.RiverFireflyVisible)
            {
                PaintFirefly(NightCamp.RiverLight, Game.Nearby == -7);
            }
            // The forest lantern appears once the fire is lit, and the river lantern once the
            // forest is cleared. Both are drawn 26 px left of their stored positions.
            if (Game.Lit)
            {
                PaintLantern(NightCamp.ForestLantern + Vector2.left * 26f, Game.ForestCleared,
                    Game.HasForestLight, Game.Nearby == -6);
            }
            if (Game.ForestCleared)
            {
                PaintLantern(NightCamp.RiverLantern + Vector2.left * 26f, Game.RiverCleared,
                    Game.HasRiverLight, Game.Nearby == -8);
            }
        }

        /// <summary>
        /// The glow orbits its origin on sines of different rates, 8 px sideways and 10 to 22 px
        /// up. The focus ring stays at the origin on the ground.
        /// </summary>
        private void PaintFirefly(Vector2 origin, bool focused)
        {
            var time = Game.TimePassed;
            var glow = origin + new Vector2(Mathf.Sin(time * 3f) * 8f,
                16f + Mathf.Sin(time * 4f) * 6f);
            Oval(glow, new Vector2(19f, 16f), new Color(0.96f, 0.78f, 0.26f, 0.13f));
            Oval(glow, new Vector2(9f, 8f), new Color(0.96f, 0.78f, 0.26f, 0.4f));
            Oval(glow + new Vector2(-4f, 2f), new Vector2(5f, 2f), Ivory, 10);
            Oval(glow, new Vector2(4f, 4f), Gold, 10);
            if (focused)
            {
                Ring(origin, new Vector2(25f, 14f), Gold, 2f);
            }
        }

        /// <summary>
        /// The lantern body's colour shows its state: gold when lit, ivory when ready but unlit,
        /// and lavender otherwise. A halo is added only when lit.
        /// </summary>
        private void PaintLantern(Vector2 p, bool lit, bool ready, bool focused)
        {
            Oval(p, new Vector2(17f, 8f), Coal);
            Line(p, p + Vector2.up * 38f, 9f, Ink);
            Line(p, p + Vector2.up * 38f, 4f, Wood);
            // Moves p to the top of the post, so the housing and roof are placed relative to that
            // point.
            p += Vector2.up * 36f;
            if (lit)
            {
                Oval(p, new Vector2(24f, 22f), new Color(1f, 0.65f, 0.22f, 0.24f));
            }
            Box(p, new Vector2(21f, 28f), Ink);
            Box(p, new Vector2(13f, 19f), lit ? Gold : ready ? Ivory : Lavender);
            Tri(p + new Vector2(-14f, 13f), p + new Vector2(14f, 13f), p + Vector2.up * 24f, Ink);
            if (focused)
            {
                // Subtracting 36 puts the focus ring back at the foot of the post.
                Ring(p - Vector2.up * 36f, new Vector2(24f, 14f), Gold, 2f);
            }
        }

        /// <summary>
        /// Each reveal value from 0 to 1 slides its fog boundary between two world x positions;
        /// WestReveal 0.5 puts the west boundary at -302.5. Once a value reaches 1, that bank is no
        /// longer drawn.
        /// </summary>
        private void PaintFog()
        {
            var west = Mathf.Lerp(240f, -845f, Game.WestReveal);
            var forest = Mathf.Lerp(992f, 1780f, Game.ForestReveal);
            var river = Mathf.Lerp(1618f, 2365f, Game.RiverReveal);
            // West fog covers the side to the left of its boundary (side -1), while the forest and
            // river fog cover the side to the right.
            if (Game.WestReveal < 1f) FogBank(west, -1f);
            if (Game.ForestReveal < 1f) FogBank(forest, 1f);
            if (Game.RiverReveal < 1f) FogBank(river, 1f);
        }

        /// <summary>
        /// Draws one fog bank whose edge runs down the full view at a world x boundary, with fog on
        /// the side given by side (+1 right, -1 left). A wavy edge of four colour bands fades from
        /// clear to deep, the deep colour fills out past the view, and drifting wisps sit on top.
        /// </summary>
        private void FogBank(float boundary, float side)
        {
            var screen = boundary - cameraX;
            // The outer edge reaches at most 112 + 22 = 134 px onto the clear side. A boundary
            // more than 140 px beyond the view on that side therefore cannot show, and the bank is
            // skipped.
            if (side > 0f ? screen > 1340f : screen < -140f)
            {
                return;
            }
            var time = Game.TimePassed;
            // Point on the fog edge for a row. 22 rows of about 30.68 px span the 675 px height.
            // Positive depth moves into the fog and negative depth toward the clear side, and two
            // time-driven sines shift the edge by up to 22 px.
            Vector2 Edge(int row, float depth)
            {
                var y = row * 30.681818f;
                var wave = 14f * Mathf.Sin(y * 0.035f + time * 0.75f)
                           + 8f * Mathf.Sin(y * 0.072f - time * 1.3f);
                return new Vector2(boundary + side * (depth + wave), y);
            }
            var clear = new Color(0.49f, 0.47f, 0.64f, 0f);
            var thin = new Color(0.37f, 0.35f, 0.51f, 0.58f);
            var thick = new Color(0.25f, 0.24f, 0.38f, 1f);
            var deep = new Color(0.16f, 0.16f, 0.27f, 1f);
            // far is the view edge on the fog side plus a 220 px margin, but never closer than 120
            // px past the boundary. That stays beyond the core band's greatest reach of 88 + 22 =
            // 110 px, so the fill quad never folds back on itself.
            var far = cameraX + (side > 0f ? 1420 : -220);
            far = side > 0f ? Mathf.Max(far, boundary + 120f) : Mathf.Min(far, boundary - 120f);
            for (var row = 0; row < 22; row++)
            {
                var outer = Edge(row, -112f);
                var soft = Edge(row, -54f);
                var dense = Edge(row, -23f);
                var core = Edge(row, 88f);
                var nextOuter = Edge(row + 1, -112f);
                var nextSoft = Edge(row + 1, -54f);
                var nextDense = Edge(row + 1, -23f);
                var nextCore = Edge(row + 1, 88f);
                // Colours run clear to thin to thick to deep across the bands, so the edge
                // feathers over about 200 px; the last quad fills solid out to far.
                Quad(outer, soft, nextSoft, nextOuter, clear, thin, thin, clear);
                Quad(soft, dense, nextDense, nextSoft, thin, thick, thick, thin);
                Quad(dense, core, nextCore, nextDense, thick, deep, deep, thick);
                Quad(core, new Vector2(far, core.y), new Vector2(far, nextCore.y), nextCore, deep);
            }
            // near is how far the view's left edge lies inside the fog, less 240 px and floored at
            // 0. Wisps spread from there to at most 1600 px further, capped at 1500, so they
            // gather where the view can see them.
            var near = Mathf.Max(0f, side * (cameraX - boundary) - 240f);
            var reach = Mathf.Min(1500f, near + 1600f);
            for (var i = 0; i < 40; i++)
            {
                // (41 + 139 i) mod 675 spreads the 40 wisps across the full height without
                // clustering.
                float y = (41 + i * 139) % 675;
                // Each wisp's depth fraction steps by 0.38197 per index and creeps slowly with
                // time, wrapping at 1 through Repeat.
                var depth = Mathf.Lerp(near + 12f, reach,
                    Mathf.Repeat(i * 0.38197f + time * 0.009f, 1f));
                var wisp = new Vector2(boundary + side * depth,
                    y + Mathf.Sin(time * 0.46f + i) * 17f);
                Oval(wisp, new Vector2(33 + i % 4 * 16, 10 + i % 3 * 5),
                    new Color(0.47f, 0.45f, 0.65f, 0.055f));
            }
        }

        /// <summary>
        /// Both forest paths are drawn always and the home spur only at dawn. Their different seeds
        /// keep the wobble patterns from repeating between paths.
        /// </summary>
        private void PaintForestPaths()
        {
            PaintDirtPath(WestPath, 27f, 1);
            PaintDirtPath(FarPath, 27f, 9);
            if (Game.Dawn)
            {
                PaintDirtPath(HomeSpur, 20f, 14);
            }
            // Fallback creek strip, 78 px wide over the full height at BridgeX, used when no creek
            // art exists.
            if (!Game.HasCreekArt)
            {
                Box(new Vector2(NightCamp.BridgeX, 337f), new Vector2(78f, 676f),
                    new Color32(46, 83, 104, 255));
            }
            // Twelve current streaks, 56 px apart, move up 27 px per second and wrap every 676 px.
            // They are drawn even when creek art exists.
            for (var i = 0; i < 12; i++)
            {
                var y = Mathf.Repeat(i * 56 + 17 + Game.TimePassed * 27f, 676f);
                Line(new Vector2(1616f, y), new Vector2(1657f, y + 8f),
                    2f, new Color32(106, 151, 174, 100));
            }
        }

        /// <summary>
        /// Draws a soft-edged dirt path along Catmull-Rom curves through points, sampled roughly
        /// every 13 px. sample counts slices along the whole path, so the width wobble and flecks
        /// depend only on seed and position along the path, not on which segments are culled.
        /// </summary>
        private void PaintDirtPath(Vector2[] points, float halfWidth, int seed)
        {
            // The palette warms and brightens at dawn and on the trail.
            var homeRoute = Game.Dawn || Game.InTrail;
            Color rut = homeRoute
                ? new Color32(143, 105, 108, 200)
                : new Color32(123, 83, 101, 195);
            Color edge = homeRoute
                ? new Color32(157, 117, 112, 208)
                : new Color32(134, 93, 106, 200);
            Color loose = homeRoute
                ? new Color32(215, 163, 137, 100)
                : new Color32(193, 143, 126, 88);
            Color shade = new Color32(66, 47, 76, 93);
            // Transparent copy of rut for the feathered rims, so only alpha changes across the
            // fade.
            var clear = new Color(rut.r, rut.g, rut.b, 0f);
            var sample = 0;
            for (var segment = 0; segment < points.Length - 1; segment++)
            {
                // Neighbour indices clamp at the ends, so the first and last segments use their
                // own end point as the outer control point.
                var p0 = points[Mathf.Max(0, segment - 1)];
                var p1 = points[segment];
                var p2 = points[segment + 1];
                var p3 = points[Mathf.Min(points.Length - 1, segment + 2)];
                // A segment is skipped when its x range, widened by 105 px for the path width and
                // curve bulge, lies wholly outside the view. sample still advances by its slice
                // count.
                var minX = Mathf.Min(p1.x, p2.x) - 105f;
                var maxX = Mathf.Max(p1.x, p2.x) + 105f;
                // Slice count per segment; a 130 px segment gives 10 slices.
                var count = Mathf.CeilToInt(Vector2.Distance(p1, p2) / 13f);
                if (maxX < cameraX || minX > cameraX + 1200f)
                {
                    sample += count;
                    continue;
                }
                for (var i = 0; i < count; i++)
                {
                    var t = i / (float)count;
                    var next = (i + 1) / (float)count;
                    var a = PathPoint(p0, p1, p2, p3, t);
                    var b = PathPoint(p0, p1, p2, p3, next);
                    var n0 = PathNormal(p0, p1, p2, p3, t);
                    var n1 = PathNormal(p0, p1, p2, p3, next);
                    // w1 uses sample + 1, which the next slice uses as its w0, so neighbouring
                    // slices share an edge width and the outline stays continuous.
                    var w0 = PathWidth(halfWidth, sample, seed);
                    var w1 = PathWidth(halfWidth, sample + 1, seed);
                    // Fade the path out toward both ends.
                    var alpha0 = PathEndOpacity(segment, t, points.Length);
                    var alpha1 = PathEndOpacity(segment, next, points.Length);
                    var e0 = rut * new Color(1f, 1f, 1f, alpha0);
                    var e1 = rut * new Color(1f, 1f, 1f, alpha1);
                    var c0 = edge * new Color(1f, 1f, 1f, alpha0);
                    var c1 = edge * new Color(1f, 1f, 1f, alpha1);
                    // Four strips per slice. On each side a 5 px rim fades from clear to rut, then
                    // a band blends from rut to the edge colour at the centre line. The strips
                    // mirror across the centre, and each quad's corners run in order around its
                    // outline.
                    Quad(a - n0 * w0, b - n1 * w1, b - n1 * (w1 - 5f), a - n0 * (w0 - 5f),
                        clear, clear, e1, e0);
                    Quad(a - n0 * (w0 - 5f), b - n1 * (w1 - 5f), b, a, e0, e1, c1, c0);
                    Quad(a, b, b + n1 * (w1 - 5f), a + n0 * (w0 - 5f), c0, c1, e1, e0);
                    Quad(a + n0 * (w0 - 5f), b + n1 * (w1 - 5f), b + n1 * w1, a + n0 * w0,
                        e0, e1, clear, clear);
                    // Flecks are drawn only where the path is mostly opaque. Sin and cos of the
                    // sample index place one fleck on each side within the width, so the pattern
                    // is fixed for a given seed.
                    if (alpha0 > 0.6f)
                    {
                        var bite = Mathf.Sin(sample * 4.15f + seed) * (w0 - 6f);
                        var fleck = a + n0 * bite;
                        Oval(fleck,
                            new Vector2(1.2f + (sample % 5) * 0.41f,
                                0.9f + (sample % 3) * 0.26f),
                            sample % 2 == 0 ? shade : loose, 6);
                        var otherSide = a + n0 * (Mathf.Cos(sample * 2.97f + seed)
                                                  * (w0 - 4f));
                        Oval(otherSide, new Vector2(2.4f, 0.95f),
                            sample % 3 == 0 ? loose : shade, 6);
                        // Every ninth sample also gets a short scratch angled along the path.
                        if (sample % 9 == 0)
                            Line(fleck + n0 * 4f, fleck + n0 * 6f
                                + (b - a).normalized * 7f, 1.2f, loose);
                    }
                    sample++;
                }
            }
        }

        /// <summary>
        /// Two sines over the sample index vary the half-width by at most ±7.5 px (4.4 + 3.1)
        /// around width, so the 27 px paths range from 19.5 to 34.5.
        /// </summary>
        private static float PathWidth(float width, int sample, int seed)
        {
            return width + 4.4f * Mathf.Sin(sample * 0.38f + seed)
                 + 3.1f * Mathf.Sin(sample * 1.37f + seed * 2);
        }

        /// <summary>
        /// distance is the position along the path in segment units; segment 2 at t 0.5 gives 2.5.
        /// Opacity rises through SmoothStep with the distance to the nearer end, offset by 0.55 and
        /// scaled by 1.7, and SmoothStep clamps its input, so the result stays at 1 away from the
        /// ends.
        /// </summary>
        private static float PathEndOpacity(int segment, float t,
            int pointCount)
        {
            var distance = segment + t;
            var fromEnd = Mathf.Min(distance + 0.55f,
                pointCount - 1 - distance + 0.55f);
            return Mathf.SmoothStep(0f, 1f, fromEnd * 1.7f);
        }

        /// <summary>
        /// Uniform Catmull-Rom evaluation of the curve between b and c, with a and d as outer
        /// control points. t = 0 returns b and t = 1 returns c.
        /// </summary>
        private static Vector2 PathPoint(Vector2 a, Vector2 b, Vector2 c,
            Vector2 d, float t)
        {
            return 0.5f * (2f * b + (c - a) * t +
                   (2f * a - 5f * b + 4f * c - d) * t * t +
                   (3f * b - a - 3f * c + d) * t * t * t);
        }

        /// <summary>
        /// tangent is twice the Catmull-Rom derivative, and the factor drops out when normalised.
        /// Rotating it 90° anticlockwise gives the left-hand normal. A zero tangent yields a zero
        /// normal.
        /// </summary>
        private static Vector2 PathNormal(Vector2 a, Vector2 b, Vector2 c,
            Vector2 d, float t)
        {
            var tangent = c - a + 2f * (2f * a - 5f * b + 4f * c - d) * t +
                          3f * (3f * b - a - 3f * c + d) * t * t;
            return new Vector2(-tangent.y, tangent.x).normalized;
        }

        /// <summary>
        /// Draws a trail that splits at MorningHigh's first x into an upper and a lower band, in 8
        /// px columns across the 1200 px view. For each column LoadMorning gives the lower band
        /// from lo to loTop and the upper band from hiBottom to hi, and RouteBand fills each band
        /// with feathered edges.
        /// </summary>
        private void PaintMorningFork()
        {
            var split = MorningHigh[0].x;
            // These four locals are written through LoadMorning's out parameters and read inside
            // RouteBand. Both LoadMorning calls for a column must therefore run before its
            // RouteBand calls.
            float loTop = 0f, hiBottom = 0f, nextLoTop = 0f, nextHiBottom = 0f;

            void RouteBand(float from, float to, float low, float high,
                float nextLow, float nextHigh, bool outsideBelow, bool outsideAbove)
            {
                Color band = new Color32(151, 112, 112, 205);
                var clear = new Color(band.r, band.g, band.b, 0f);
                // gap is 0 before the split, where the bands meet at the middle. The inner feather
                // then shrinks to 0, so the two bands join without a faded seam, while the outer
                // edges always feather by 5 px.
                var gap = hiBottom - loTop;
                var nextGap = nextHiBottom - nextLoTop;
                var belowEdge = outsideBelow ? 5f : Mathf.Min(5f, gap);
                var aboveEdge = outsideAbove ? 5f : Mathf.Min(5f, gap);
                var nextBelowEdge = outsideBelow ? 5f : Mathf.Min(5f, nextGap);
                var nextAboveEdge = outsideAbove ? 5f : Mathf.Min(5f, nextGap);
                var bottom = new Vector2(from, low);
                var nextBottom = new Vector2(to, nextLow);
                var nextTop = new Vector2(to, nextHigh);
                var top = new Vector2(from, high);
                var innerBottom = bottom + Vector2.up * belowEdge;
                var innerNextBottom = nextBottom + Vector2.up * nextBelowEdge;
                var innerNextTop = nextTop - Vector2.up * nextAboveEdge;
                var innerTop = top - Vector2.up * aboveEdge;
                // A solid centre strip, then two strips fading to clear toward the outer edges.
                Quad(innerBottom, innerNextBottom, innerNextTop, innerTop, band);
                Quad(bottom, nextBottom, innerNextBottom, innerBottom, clear, clear, band, band);
                Quad(innerTop, innerNextTop, nextTop, top, band, band, clear, clear);
            }

            for (var x = 0f; x < 1200f; x += 8f)
            {
                var next = x + 8f;
                LoadMorning(x, out var lo, out loTop, out hiBottom,
                    out var hi, split);
                LoadMorning(next, out var nextLo, out nextLoTop,
                    out nextHiBottom, out var nextHi, split);
                RouteBand(x, next, lo, loTop, nextLo, nextLoTop,
                    true, false);
                RouteBand(x, next, hiBottom, hi, nextHiBottom, nextHi,
                    false, true);
                // Every third column (x a multiple of 24) gets one pebble in each band, placed by
                // a repeating fraction of x.
                if (x % 24 == 0)
                {
                    var pebbleBelow = Mathf.Lerp(lo + 6f, loTop - 4f,
                        Mathf.Repeat(x * 0.037f, 1f));
                    Oval(new Vector2(x, pebbleBelow), new Vector2(2.1f, 1f),
                        new Color32(83, 56, 76, 107), 6);
                    var pebbleAbove = Mathf.Lerp(hiBottom + 4f, hi - 6f,
                        Mathf.Repeat(x * 0.021f, 1f));
                    Oval(new Vector2(x + 3f, pebbleAbove), new Vector2(1.6f, 0.9f),
                        new Color32(199, 150, 125, 126), 6);
                }
            }
        }

        /// <summary>
        /// Before the split both heights come from MorningApproach, so low equals high and loTop
        /// and hiBottom both collapse to that middle line. After the split, loTop is capped at the
        /// midpoint and hiBottom floored at it, so the bands never overlap while the branches are
        /// still close.
        /// </summary>
        private static void LoadMorning(float at, out float lo, out float loTop,
            out float hiBottom, out float hi, float split)
        {
            var low = PathHeight(at <= split ? MorningApproach : MorningLow, at);
            var high = PathHeight(at <= split ? MorningApproach : MorningHigh, at);
            // The wobble sample is the column index (at / 8) with seed 19, so both bands widen and
            // narrow together.
            var width = PathWidth(27f, Mathf.RoundToInt(at / 8f), 19);
            var middle = (low + high) * 0.5f;
            lo = low - width;
            loTop = Mathf.Min(middle, low + width);
            hiBottom = Mathf.Max(middle, high - width);
            hi = high + width;
        }

        /// <summary>
        /// Returns the curve's y at a given x and assumes the points rise in x. It walks forward to
        /// the first segment whose end reaches x, or stops at the last segment. InverseLerp clamps
        /// t, so an x past either end returns that end's height. x = 600 on MorningHigh picks the
        /// 554 to 639 segment with t ≈ 0.54.
        /// </summary>
        private static float PathHeight(Vector2[] points, float x)
        {
            var ahead = 0;
            while (ahead < points.Length - 2 && x > points[ahead + 1].x)
            {
                ahead++;
            }
            var a = points[ahead];
            var b = points[ahead + 1];
            var t = Mathf.InverseLerp(a.x, b.x, x);
            var p = points[Mathf.Max(0, ahead - 1)];
            var e = points[Mathf.Min(points.Length - 1, ahead + 2)];
            return PathPoint(p, a, b, e, t).y;
        }

        /// <summary>
        /// Paints one trail screen chosen by TrailStage and TrailStretch. Stretch 2 shows the fork
        /// bands with the fork rock at stage 0 or the stream at stage 1; otherwise a single dirt
        /// path is drawn, with the house on stretch 2. Floor patches, the wolf and shrubs follow.
        /// </summary>
        private void PaintTrail()
        {
            var stage = Game.TrailStage;
            var stretch = Game.TrailStretch;
            if (!Game.HasPaintedGround)
                Box(new Vector2(600f, 338f), new Vector2(1200f, 676f),
                    new Color32(52, 68, 82, 255));
            // Stretch 2 is the only one that branches, and it ends at the house on stage 2.
            var route = stretch == 2;
            if (route && stage < 2)
            {
                PaintMorningFork();
                if (stage == 0)
                {
                    if (!Game.HasCampIllustrations) PaintForkRock();
                }
                else PaintHomeStream();
            }
            else
            {
                // Seed 26 + stretch gives each stretch its own path wobble.
                PaintDirtPath(route ? MorningHome : MorningStraight, 29f,
                    26 + stretch);
                if (route && !Game.HasCampIllustrations) PaintHouse();
            }
            PaintTrailFloor(stage, stretch);
            if (Game.Wolf.Active)
            {
                var wolf = Game.Wolf.Position;
                // With EyesOnly, no shadow or body is drawn, only the glints and their faint halo.
                if (Game.Wolf.EyesOnly)
                {
                    // Only two small amber glints; no ground shadow or body.
                    var eyes = wolf + new Vector2(-29f, 29f);
                    Oval(eyes, new Vector2(24f, 13f),
                        new Color(0.95f, 0.5f, 0.16f, 0.14f));
                    Oval(eyes + new Vector2(-6f, 0f), new Vector2(3.6f, 2.1f), Gold);
                    Oval(eyes + new Vector2(6f, 0f), new Vector2(3.6f, 2.1f), Gold);
                }
                else
                {
                    // Shadow opacity is Fade × (0.52 - Lift × 0.01), so it thins as Lift rises;
                    // Lift 20 at full fade gives 0.32.
                    Oval(wolf + Vector2.down * 2f, new Vector2(48f, 12f),
                        new Color(0.09f, 0.06f, 0.14f, Game.Wolf.Fade
                            * (0.52f - Game.Wolf.Lift * 0.01f)));
                }
            }
            // The loop condition includes the illustration check, so no shrubs are drawn when
            // illustrations exist. Positions come from stretch and stage, which keeps each
            // screen's shrubs fixed. Even i go in a lower strip (y 116 to 184) and odd i in an
            // upper one (460 to 568).
            for (var i = 0; !Game.HasCampIllustrations && i < 32; i++)
            {
                var x = 15 + (i * 167 + stretch * 67 + stage * 41) % 1170;
                var y = i % 2 == 0 ? 116 + (i * 19) % 69 : 460 + (i * 13) % 109;
                var shrub = new Vector2(x, y);
                Oval(shrub, new Vector2(24f, 9f), Coal, 10);
                Line(shrub, shrub + new Vector2(0f, 30f), 7f, Wood);
                Tri(shrub + new Vector2(-28f, 8f), shrub + new Vector2(28f, 8f),
                    shrub + new Vector2(0f, 68f),
                    Color.Lerp(new Color32(37, 64, 69, 255), Teal,
                        (i % 4) * 0.12f));
            }
        }

        /// <summary>
        /// Places 19 floor patches from a seed built from stage and stretch, in a lower and an
        /// upper strip. Patches are skipped where they would land on the stream (stage 1) or around
        /// the house (stage 2) of stretch 2.
        /// </summary>
        private void PaintTrailFloor(int stage, int stretch)
        {
            var seed = stage * 79 + stretch * 31;
            for (var i = 0; i < 19; i++)
            {
                var x = 34 + (i * 137 + seed) % 1120;
                var y = i % 2 == 0 ? 159 + (i * 17 + seed) % 79 : 459 + (i * 13 + seed) % 59;
                // PaintHomeStream draws its banks out to 42 px from TrailStreamCenter. The 58 px
                // exclusion leaves room for the patch itself, and the stage 2 rule clears the area
                // right of x 995 and above y 345.
                if ((stage == 1 && stretch == 2 && Mathf.Abs(x - NightCamp.TrailStreamCenter) < 58f)
                    || (stage == 2 && stretch == 2 && x > 995f && y > 345f))
                    continue;
                var p = new Vector2(x, y);
                Oval(p, new Vector2(15f, 4f), new Color(0.12f, 0.09f, 0.17f, 0.4f));
                Oval(p + new Vector2(-8f, 1f), new Vector2(7f, 4f), Lavender);
                // Every third patch gets five teal blades fanning up to 10 px sideways; the rest
                // get two red-capped stalks of 14 and 9 px.
                if (i % 3 == 0)
                {
                    for (var u = -2; u <= 2; u++)
                    {
                        Line(p, p + new Vector2(u * 5, 14 - Mathf.Abs(u) * 3), 3f, Teal);
                    }
                }
                else
                {
                    for (var u = 0; u < 2; u++)
                    {
                        var stalk = p + Vector2.right * (u * 11 - 2);
                        var length = u == 0 ? 14 : 9;
                        Line(stalk, stalk + Vector2.up * length, 4f, Ivory);
                        var head = stalk + Vector2.up * length;
                        Oval(head, new Vector2(8f, 5f), Ink);
                        Oval(head + Vector2.up, new Vector2(6f, 3.5f), Red);
                        Oval(head + new Vector2(-2f, 1.7f), new Vector2(1.4f, 1.1f), Ivory);
                    }
                }
            }
        }

        /// <summary>
        /// Draws a vertical stream at TrailStreamCenter in 12 px slices: 42 px half-width banks, 34
        /// px of water and a teal highlight, skipped when HasCreekArt is set. Drifting streaks and
        /// two plank bridges at y 231 and 426 are drawn either way.
        /// </summary>
        private void PaintHomeStream()
        {
            Vector2 Bank(float y) { return new Vector2(NightCamp.TrailStreamCenter, y); }
            for (var y = 0f; !Game.HasCreekArt && y < 676f; y += 12f)
            {
                var a = Bank(y); var b = Bank(y + 12f);
                Quad(a + Vector2.left * 42f, b + Vector2.left * 42f,
                    b + Vector2.right * 42f, a + Vector2.right * 42f, Wood);
                Quad(a + Vector2.left * 34f, b + Vector2.left * 34f,
                    b + Vector2.right * 34f, a + Vector2.right * 34f,
                    new Color32(49, 100, 128, 255));
                Line(a + Vector2.left * 24f, b + Vector2.left * 24f, 3f, Teal);
            }
            for (var i = 0; i < 29; i++)
            {
                // Streaks wrap over 700 px shifted down by 12, so they enter from just below the
                // view and leave just above it. Each is offset up to 24 px across the stream.
                var drift = Bank(Mathf.Repeat(i * 61 + Game.TimePassed * 25f, 700f) - 12f)
                            + Vector2.right * (i * 17 % 48 - 24);
                Line(drift, drift + new Vector2(5f, 12f), 1.5f, WindBlue);
            }
            foreach (var y in new[] { 231f, 426f })
            {
                var bridge = Bank(y);
                Box(bridge, new Vector2(90f, 49f), Ink);
                for (var i = -4; i <= 4; i++)
                {
                    Box(bridge + Vector2.right * (i * 9), new Vector2(8f, 41f),
                        i % 2 == 0 ? Wood : (Color)new Color32(161, 109, 79, 255));
                }
                for (var rail = -1; rail <= 1; rail += 2)
                {
                    Line(bridge + new Vector2(-43f, rail * 23f),
                        bridge + new Vector2(43f, rail * 23f), 4f, Wood);
                }
            }
        }

        /// <summary>
        /// Camp layer under the fire: bloom first, then the fallback tent and duck, the duck's
        /// alert marks, and with no illustrations the map and fire.
        /// </summary>
        private void PaintCamp()
        {
            var fire = NightCamp.Fire;
            var time = Game.TimePassed;
            // Glow is 0 when unlit or when Ending is 1, a fixed 0.34 at dawn, and otherwise Heat /
            // 80 clamped to 1, so Heat 40 gives 0.5. PaintFire repeats this formula, so the two
            // must stay in step.
            var glow = Game.Lit && Game.Ending != 1
                ? (Game.Dawn ? 0.34f : Mathf.Clamp01(Game.Heat / 80f))
                : 0f;

            // Soft fire bloom, layered beneath the bodies.
            if (glow > 0f)
            {
                // Five ovals, each 25 by 16 px smaller than the last, stack into a brighter
                // centre. Their size grows with glow and OverfeedGrowth, and their alpha with glow
                // and Flash.
                for (var i = 0; i < 5; i++)
                {
                    Oval(fire,
                        new Vector2(188f - 25 * i, 128f - 16 * i)
                        * (0.66f + glow * 0.34f + Game.OverfeedGrowth * 0.8f),
                        new Color(1f, 0.46f, 0.18f,
                            0.035f + 0.022f * glow + Game.Flash * 0.038f), 32);
                }
            }

            if (!Game.HasCampIllustrations)
            {
                var tent = NightCamp.Tent;
                Oval(tent, new Vector2(66f, 23f), Coal);
                Tri(tent + new Vector2(-60f, 2f), tent + new Vector2(70f, 2f),
                    tent + new Vector2(7f, 82f), Ink);
                Tri(tent + new Vector2(-53f, 6f), tent + new Vector2(62f, 6f),
                    tent + new Vector2(7f, 74f), Teal);
                Tri(tent + new Vector2(-26f, 6f), tent + new Vector2(32f, 6f),
                    tent + new Vector2(7f, 67f), new Color32(55, 77, 86, 255));
                Line(tent + new Vector2(-45f, 12f), tent + new Vector2(-77f, -10f), 2f, Lavender);
                Line(tent + new Vector2(55f, 12f), tent + new Vector2(82f, -10f), 2f, Lavender);

                var duck = NightCamp.Duck;
                Oval(duck + new Vector2(-13f, 3f), new Vector2(32f, 14f), Coal);
                Oval(duck + new Vector2(-15f, 22f), new Vector2(24f, 26f), Wood);
                Line(duck + new Vector2(-27f, 34f), duck + new Vector2(-27f, 9f), 4f, Ink);
                Line(duck + new Vector2(-9f, 35f), duck + new Vector2(-9f, 10f), 4f, Ink);
                // The head shakes 4 px rapidly while the fire is lit, before dawn, at or below
                // WarningHeat.
                var head = duck + new Vector2(8f,
                    12f + (Game.Lit && !Game.Dawn && Game.Heat <= NightCamp.WarningHeat
                        ? Mathf.Sin(time * 17f) * 4f : 0f));
                Oval(head, new Vector2(13f, 8f), Gold);
                Oval(head + new Vector2(6f, 8f), new Vector2(7f, 7f), Gold);
                Oval(head + new Vector2(13f, 7f), new Vector2(4f, 2f), Red);
                Oval(head + new Vector2(8f, 10f), new Vector2(1.6f, 1.6f), Ink);
            }

            // Alert marks above the duck appear when illustrations replace the drawn duck, while
            // no backpack is held and DuckAlert is positive.
            if (Game.HasCampIllustrations && !Game.HasBackpack && Game.DuckAlert > 0f)
            {
                var duck = NightCamp.Duck + new Vector2(34f, 63f);
                for (var i = 0; i < 3; i++)
                {
                    var from = new Vector2(4 + i * 5, 12 - i * 4);
                    Line(duck + from * 0.6f, duck + from * 1.45f, 3f, Gold);
                }
            }

            // The map is drawn before the fire so the flames sit over it, and it is left out while
            // held in hand.
            if (!Game.HasCampIllustrations)
            {
                if (!Game.MapInHand)
                {
                    PaintMap(time);
                }
                PaintFire();
            }
        }

        /// <summary>
        /// Draws the fire at NightCamp.Fire: fallback stones and logs, the focus ring, then, only
        /// while glow is positive, the reaching arms, impact rays, fallback flames and embers.
        /// </summary>
        private void PaintFire()
        {
            var fire = NightCamp.Fire;
            var time = Game.TimePassed;
            var glow = Game.Lit && Game.Ending != 1
                ? (Game.Dawn ? 0.34f : Mathf.Clamp01(Game.Heat / 80f))
                : 0f;

            if (!Game.HasCampIllustrations)
            {
                // Crossed logs inside a ring of stones.
                Oval(fire, new Vector2(49f, 28f), Coal, 24);
                for (var i = 0; i < 9; i++)
                {
                    // Nine stones 0.698 rad apart (about 40°) close the ellipse, since 9 × 0.698 ≈
                    // 2π.
                    var angle = i * 0.698f;
                    var p = fire + new Vector2(Mathf.Cos(angle) * 41f, Mathf.Sin(angle) * 21f);
                    Oval(p, new Vector2(11f, 8f), Ink);
                    Oval(p + Vector2.up * 2f, new Vector2(9f, 5f), Lavender);
                }
                Line(fire + new Vector2(-28f, -8f), fire + new Vector2(27f, 12f), 12f, Wood);
                Line(fire + new Vector2(-26f, 11f), fire + new Vector2(25f, -9f), 12f, Wood);
            }
            if (Game.Nearby == -2)
            {
                Ring(fire, new Vector2(51f, 33f), Gold, 3f);
            }
            // Uses the same glow as PaintCamp. An unlit fire, or Ending 1, stops here with no
            // arms, flames or embers.
            if (glow <= 0f)
            {
                return;
            }
            // Two arms reach out before dawn while ArmReach exceeds 0.01. One goes toward the
            // newest map piece (column MapParts - 1, 28 px per piece, clamped to 0 when none
            // remain). The other goes toward a point up and to the left, reaching 1.35 times as
            // fast and capped at full reach.
            if (!Game.Dawn && Game.ArmReach > 0.01f)
            {
                var column = Mathf.Max(0, Game.MapParts - 1);
                var goal = NightCamp.Map + new Vector2(-23f + column * 28f + 12f, 8f);
                PaintArm(fire + new Vector2(17f, 28f), goal, Game.ArmReach, time, 1);
                var grillGoal = fire + new Vector2(-56f, 101f);
                PaintArm(fire + new Vector2(-15f, 30f), grillGoal,
                    Mathf.Min(1f, Game.ArmReach * 1.35f), time, -1);
            }
            if (Game.Flash > 0f)
            {
                PaintImpact(fire + new Vector2(0f, 25f));
            }
            // Height grows with glow and Flash, so full glow without flash gives 24 + 50 = 74 px.
            // It also sets how high the embers rise.
            var height = 24f + 50f * glow + 17f * Game.Flash;
            var sway = Mathf.Sin(time * 11f) * 7f;
            if (!Game.HasCampIllustrations)
            {
                Flame(fire + Vector2.up * 2f, 28f, height, sway, Red);
                Flame(fire + Vector2.up * 4f, 20f, height * 0.83f, sway * 0.7f + 4f, Gold);
                Flame(fire + Vector2.up * 4f, 11f, height * 0.5f, sway * 0.45f, Ivory);
            }
            // Embers loop on repeating phases offset per index. They drift wider and shrink as
            // they rise to 1.65 × height, and fade with both rise and glow.
            for (var i = 0; i < 12; i++)
            {
                var rise = Mathf.Repeat(time * (0.7f + (i % 3) * 0.11f) + i * 0.219f, 1f);
                Oval(fire + new Vector2(Mathf.Sin(i * 23 + rise * 5f) * (12f + rise * 27f),
                    rise * height * 1.65f),
                    new Vector2(2.2f * (1f - rise) + 0.5f, 2.8f),
                    new Color(1f, 0.63f, 0.26f, (1f - rise) * glow), 8);
            }
        }

        /// <summary>
        /// Draws the map beside the fire from Game.MapParts. With no pieces it leaves a charred
        /// heap; otherwise pieces sit 28 px apart and only the last can show burning.
        /// </summary>
        private void PaintMap(float time)
        {
            var map = NightCamp.Map;
            Oval(map + new Vector2(0f, -9f), new Vector2(53f, 23f), Coal);
            Oval(map + new Vector2(-2f, -5f), new Vector2(47f, 18f),
                new Color32(88, 70, 106, 255));
            if (Game.Dawn)
            {
                Ring(map, new Vector2(55f, 26f), Gold, 3f);
            }
            if (Game.MapParts == 0)
            {
                for (var i = 0; i < 7; i++)
                {
                    Oval(map + new Vector2(i * 6 - 18f, i % 3 * 4f),
                        new Vector2(6f, 3f), Ink, 8);
                }
                return;
            }
            // The map counts as escaping while an area is threatened and Reach has reached 1.
            var escaping = Game.ThreatenedArea >= 0 && Game.Reach >= 1f;
            for (var i = 0; i < Game.MapParts; i++)
            {
                var latest = i == Game.MapParts - 1;
                // burn is MapBurn as a fraction of BurnInterval. Half the interval scorches 42% of
                // the piece, because the burned edge moves up to 84% of the way from the outer
                // edge toward the fold.
                var burn = latest
                    ? Mathf.Clamp01(Game.MapBurn / NightCamp.BurnInterval) : 0f;
                var p = map + new Vector2(-41f + i * 28f, (i % 2) * 3f);
                var top = p + new Vector2(-5f, -15f);
                var lower = p + new Vector2(7f, 17f);
                var outer = lower + new Vector2(28f, i % 2 == 0 ? 3f : -3f);
                var outerTop = top + new Vector2(28f, i % 2 == 0 ? 3f : -3f);
                // Pieces alternate between two paper tones and tilt 3 px up or down, and the first
                // piece has a thicker fold line.
                Quad(top, lower, outer, outerTop, i % 2 == 0
                    ? (Color)new Color32(226, 188, 124, 255) : Ivory);
                Line(top, lower, i == 0 ? 2.8f : 1.3f, Wood);
                Line(lower, outer, 2.2f, Ink);
                Line(top, outerTop, 2.2f, Ink);
                var center = (top + outer) * 0.5f;
                Line(center + new Vector2(-11f, 1f),
                    center + new Vector2(0f, 5f - i * 4f), 2.2f, Lavender);
                Line(center + new Vector2(0f, 5f - i * 4f),
                    center + new Vector2(11f, -1f), 2.2f, Lavender);
                Tri(center + new Vector2(-8f, -9f), center + new Vector2(1f, -9f),
                    center + new Vector2(-3f, 0f), Teal);
                if (latest)
                {
                    // The newest piece scorches from its outer edge while it burns.
                    Line(outer, outerTop, 2.2f, Ink);
                    // The scorch band shows while fewer than three pieces remain, while burning,
                    // or while escaping. With three pieces and no burn or threat it is skipped.
                    if (Game.MapParts < 3 || burn > 0f
                        || escaping)
                    {
                        var burned = Vector2.Lerp(outer, lower, burn * 0.84f);
                        var burnedTop = Vector2.Lerp(outerTop, top, burn * 0.84f);
                        Quad(burnedTop, burned, outer, outerTop,
                            new Color32(56, 32, 37, 255));
                        var prior = burnedTop;
                        // Six steps along the burned edge, alternating a 3 px shift left, make it
                        // jagged. While escaping it flickers between red and gold and sheds five
                        // embers.
                        for (var step = 1; step <= 6; step++)
                        {
                            var next = Vector2.Lerp(burnedTop, burned,
                                step / 6f) + Vector2.left * (step % 2) * 3f;
                            Line(prior, next, escaping ? 3.1f : 3.6f, escaping
                                ? Color.Lerp(Red, Gold,
                                    Mathf.PingPong(time * 9f, 1f)) : Ink);
                            prior = next;
                        }
                        if (escaping)
                        {
                            for (var ember = 0; ember < 5; ember++)
                            {
                                var rise = Mathf.Repeat(time * 1.8f + ember
                                    * 0.23f, 1f);
                                var spark = burned + new Vector2(
                                    Mathf.Sin(ember * 3 + rise * 4f) * 7f,
                                    rise * 27f);
                                Oval(spark, new Vector2(2f, 3f),
                                    new Color(1f, 0.62f, 0.2f, 1f - rise), 8);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a ribbon arm from start toward goal, ending in a three-fingered hand. reach from 0
        /// to 1 eases the hand along the way with SmoothStep, and side (+1 or -1) mirrors the
        /// ribbon's bulge and bob phase.
        /// </summary>
        private void PaintArm(Vector2 start, Vector2 goal, float reach,
            float time, int side)
        {
            var hand = Vector2.Lerp(start, goal, Mathf.SmoothStep(0f, 1f, reach));
            // The bob shrinks to nothing as reach approaches 1, so a fully reached hand holds
            // still.
            hand.y += Mathf.Sin(time * 9f + side) * 10f * (1f - reach);
            var axis = hand - start;
            var normal = new Vector2(-axis.y, axis.x).normalized;
            var claws = Game.OverfeedGrowth > 0f;
            // Offset across the arm's axis. With claws it is a single arc bulge; otherwise an
            // S-shaped wave inside the same arc envelope wiggles with time. Both are 0 at the
            // start and at the hand.
            Vector2 RibbonPoint(float t)
            {
                var amplitude = claws ? 25f : 24f;
                var offset = claws
                    ? Mathf.Sin(t * Mathf.PI) * amplitude * side
                    : Mathf.Sin(t * Mathf.PI * 2f + Mathf.Sin(time * 7f) * 0.42f)
                      * Mathf.Sin(t * Mathf.PI) * amplitude * side;
                return Vector2.Lerp(start, hand, t) + normal * offset;
            }
            // Width tapers from 10 to 4 px (13 to 7 with claws) along the arm and scales from 55%
            // at reach 0 to 100% at reach 1.
            float Width(float t)
            {
                var tapered = Mathf.Lerp(claws ? 13f : 10f, claws ? 7f : 4f, t);
                return tapered * (0.55f + reach * 0.45f);
            }
            // Three passes from widest to narrowest (ink at 1.26, red at 1, gold at 0.52) layer an
            // outline and a bright core over 18 segments.
            for (var layer = 0; layer < 3; layer++)
            {
                var color = layer == 0 ? Ink : layer == 1 ? Red : Gold;
                var grow = layer == 2 ? 0.52f : layer == 1 ? 1f : 1.26f;
                for (var segment = 0; segment < 18; segment++)
                {
                    var t = segment / 18f;
                    var next = (segment + 1) / 18f;
                    var a = RibbonPoint(t);
                    var b = RibbonPoint(next);
                    Quad(a - normal * Width(t) * grow,
                         b - normal * Width(next) * grow,
                         b + normal * Width(next) * grow,
                         a + normal * Width(t) * grow, color);
                }
            }
            // Fingers point along the last stretch of the ribbon, falling back to straight right
            // when that stretch is too short to give a direction.
            var direction = (hand - RibbonPoint(0.92f)).normalized;
            if (direction.sqrMagnitude < 0.01f)
            {
                direction = Vector2.right;
            }
            var lateral = new Vector2(-direction.y, direction.x);
            // On the side +1 arm the fingers close from 1.15 to 0.56 spread as reach moves from
            // 0.76 to 1; the other arm keeps a spread of 1.
            var spread = side < 0 ? 1f : Mathf.Lerp(1.15f, 0.56f,
                Mathf.InverseLerp(0.76f, 1f, reach));
            Oval(hand, claws ? new Vector2(14f, 12f) : new Vector2(11f, 8f), Red);
            for (var finger = -1; finger <= 1; finger++)
            {
                var root = hand + lateral * (finger * 5f);
                var tip = root + direction * (claws ? 15f : 11f) +
                          lateral * (finger * 8f * spread);
                var back = tip + direction * (claws ? 9f : 6f) -
                           lateral * ((finger + 0.6f) * (claws ? 4f : 3f));
                var halfWidth = claws ? 6f : 3.5f;
                Quad(root - lateral * halfWidth, tip - lateral * halfWidth,
                    tip + lateral * halfWidth, root + lateral * halfWidth, Red);
                Tri(tip - lateral * halfWidth, tip + lateral * halfWidth, back, Red);
                Line(root, tip, halfWidth, Gold);
                Tri(tip - lateral * halfWidth * 0.48f,
                    tip + lateral * halfWidth * 0.48f, back, Gold);
            }
            Oval(hand, claws ? new Vector2(10f, 8f) : new Vector2(8f, 5f), Gold);
            // Without claws, seven short streaks stream outward from the ribbon on alternating
            // sides and fade as they travel and as reach falls.
            if (!claws)
            {
                for (var glitter = 0; glitter < 7; glitter++)
                {
                    var stream = Mathf.Repeat(time * 1.8f + glitter * 0.37f, 1f);
                    var p = RibbonPoint((glitter + 1) / 8f)
                            + normal * ((glitter % 2 == 0 ? 1 : -1)
                                * (10f + stream * 18f));
                    var color = glitter % 2 == 0 ? Gold : Red;
                    color.a *= (1f - stream) * reach;
                    Line(p, p - direction * (3f + stream * 4f), 2.6f, color);
                }
            }
        }

        /// <summary>
        /// Draws the item in flight at Flight raised by FlightLift, with three streamers trailing
        /// behind along the direction toward Target, or straight right once there. The spin angle
        /// is FlightProgress × 400° when MugBouncing and × -270° otherwise, and PaintMug rotates by
        /// it.
        /// </summary>
        private void PaintThrow()
        {
            var flight = Game.Flight + Vector2.up * Game.FlightLift;
            var travel = (Game.Target - Game.Flight);
            var direction = travel.sqrMagnitude > 0.01f ? travel.normalized : Vector2.right;
            var side = new Vector2(-direction.y, direction.x);
            for (var i = 0; i < 3; i++)
            {
                var streamer = flight - direction * (26f + i * 6f)
                    + side * (i - 1) * 9f;
                Line(streamer, streamer - direction * (12f - i * 2f), 2f,
                    new Color(1f, 0.82f, 0.54f, 0.65f));
            }
            Item(Game.FlightItem, flight,
                false, 1f, Game.FlightProgress * (Game.MugBouncing ? 400f : -270f));
        }

        /// <summary>
        /// progress runs from 0 at Flash 0.6 or more to 1 at Flash 0. Rays push out from 18 to 88
        /// px, shorten from 13 to 5 px and fade. Angle steps of 2.39 rad scatter the nine rays
        /// around the circle instead of placing them in sequence.
        /// </summary>
        private void PaintImpact(Vector2 position)
        {
            var progress = 1f - Mathf.Clamp01(Game.Flash / 0.6f);
            var color = new Color(1f, 0.68f, 0.27f, (1f - progress) * 0.9f);
            for (var i = 0; i < 9; i++)
            {
                var angle = 0.25f + i * 2.39f;
                var direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
                var start = position + direction * (18f + progress * 70f);
                Line(start, start + direction * (13f - progress * 8f), 3f, color);
            }
        }

        /// <summary>
        /// stride swings between -1 and 1 while moving, and bob lifts the body and head up to 4 px
        /// on each step. The fallback body is drawn only without illustrations; the shadow and
        /// throwing arm are drawn either way.
        /// </summary>
        private void PaintBoy()
        {
            var p = Game.Player;
            var stride = Game.Moving ? Mathf.Sin(Game.TimePassed * 18f) : 0f;
            var bob = Mathf.Abs(stride) * 4f;
            Oval(p, new Vector2(27f, 10f), Coal);
            if (!Game.HasCampIllustrations)
            {
                Line(p + new Vector2(-8f, 18f), p + new Vector2(-9f - stride * 12f, 4f + Mathf.Max(stride, 0f) * 6f), 13f, Ink);
                Line(p + new Vector2(8f, 18f), p + new Vector2(9f + stride * 12f, 4f + Mathf.Max(-stride, 0f) * 6f), 13f, Ink);
                Oval(p + new Vector2(0f, 25f + bob), new Vector2(22f, 21f), Ink);
                Oval(p + new Vector2(0f, 26f + bob), new Vector2(17f, 17f), new Color32(223, 129, 72, 255));
                Line(p + new Vector2(-13f, 30f + bob), p + new Vector2(-25f - stride * 6f, 19f + bob), 11f, Ink);
                Line(p + new Vector2(13f, 30f + bob), p + new Vector2(25f + stride * 6f, 19f + bob), 11f, Ink);
                Oval(p + new Vector2(0f, 52f + bob), new Vector2(26f, 24f), Ink, 24);
                Oval(p + new Vector2(1f, 53f + bob), new Vector2(22f, 20f), Ivory, 24);
                Oval(p + new Vector2(-11f, 70f + bob), new Vector2(12f, 7f), Wood);
                // Direction shifts the eyes and mouth 4 px toward the facing side, and the mouth
                // opens while moving.
                Oval(p + new Vector2(-7f + Game.Direction * 4f, 55f + bob), new Vector2(2.6f, 4f), Ink);
                Oval(p + new Vector2(7f + Game.Direction * 4f, 55f + bob), new Vector2(2.6f, 4f), Ink);
                Oval(p + new Vector2(Game.Direction * 4f, 46f + bob), new Vector2(4f, Game.Moving ? 3.5f : 1.7f), Ink);
            }

            if (Mathf.Abs(Game.ThrowPose) > 0.02f)
            {
                // A small throw-and-wind pose; fingertips stay visibly open.
                var shoulder = p + new Vector2(12f * Game.Direction, 40f);
                // A positive ThrowPose pushes the hand forward from 19 to 40 px, a negative one
                // raises it by up to 23 px, and Direction mirrors it to the facing side.
                var goal = p + new Vector2(
                    Mathf.Lerp(19f, 40f, Mathf.Max(0f, Game.ThrowPose)) * Game.Direction,
                    34f + Mathf.Max(0f, -Game.ThrowPose) * 23f);
                var elbow = Vector2.Lerp(shoulder, goal, 0.55f) + Vector2.down * 7f;
                Line(shoulder, elbow, 13f, Ink);
                Line(elbow, goal, 12f, Ink);
                Line(shoulder, elbow, 9f, new Color32(52, 104, 104, 255));
                Line(elbow, goal, 8f, new Color32(52, 104, 104, 255));
                Oval(goal, new Vector2(6f, 6f), Ink);
                Oval(goal, new Vector2(4.3f, 4.3f), Ivory);
                // While winding, the flight item is shown in the hand at carried scale; PaintThrow
                // takes over after release.
                if (Game.WindingThrow)
                {
                    Item(Game.FlightItem, goal + Vector2.up * 6f, false, 0.69f, 0f, false);
                }
            }
        }

        /// <summary>
        /// Carried values below 1 draw nothing. Otherwise the item sits 27 px in front on the
        /// facing side at 0.69 scale and bobs with the walk.
        /// </summary>
        private void PaintHeldItem()
        {
            if (Game.Carried < 1)
            {
                return;
            }
            var stride = Game.Moving ? Mathf.Abs(Mathf.Sin(Game.TimePassed * 18f)) * 4f : 0f;
            var p = Game.Player + new Vector2(27f * Game.Direction, 29f + stride);
            Item(Game.Carried, p, false, 0.69f, 0f, false);
        }

        /// <summary>
        /// Draws item id at p. P scales local offsets by scale around p, while the shadow's 4 px
        /// drop stays unscaled. Ids 0, 1, 3, 5, 8 and 9 are checked before NightCamp.IsLog, and any
        /// id matched by none of them falls through to the forked stick.
        /// </summary>
        private void Item(int id, Vector2 p, bool highlight, float scale,
            float angle = 0f, bool shadow = true)
        {
            Vector2 P(float x, float y) { return p + new Vector2(x, y) * scale; }
            if (highlight)
            {
                Oval(p, new Vector2(31f, 23f) * scale, new Color(1f, 0.65f, 0.24f, 0.16f));
                Ring(p, new Vector2(25f, 18f) * scale, Gold, 2.5f);
            }
            if (shadow) Oval(p + new Vector2(0f, -4f), new Vector2(19f, 9f) * scale, Coal);
            if (id == 1 || id == 3)
            {
                Quad(P(-17f, -9f), P(-13f, 15f), P(15f, 17f), P(17f, -12f), Ink);
                Quad(P(-15f, -8f), P(-11f, 13f), P(13f, 15f), P(15f, -10f),
                    id == 1 ? Ivory : (Color)new Color32(227, 193, 139, 255));
                Tri(P(7f, -9f), P(14f, -9f), P(12f, -2f), Wood);
                // Only id 1 gets the red stroke; id 3 differs otherwise only in its paper colour.
                if (id == 1)
                {
                    Line(P(-8f, 8f), P(8f, 9f), 3f * scale, Red);
                }
                for (var line = 0; line < 3; line++)
                {
                    Line(P(-9f, 3 - line * 4), P(8 - line * 3, 4 - line * 4),
                        1.3f * scale, Wood);
                }
            }
            else if (id == 0)
            {
                Quad(P(-17f, -9f), P(-14f, 11f), P(17f, 13f), P(15f, -10f), Ink);
                Quad(P(-15f, -4f), P(-13f, 9f), P(15f, 11f), P(13f, -5f), Red);
                Line(P(-13f, -6f), P(13f, -7f), 3f * scale, Wood);
                Box(P(0f, 3f), new Vector2(15f, 8f) * scale, Ivory);
                Line(P(-4f, 1f), P(4f, 5f), 2f * scale, Wood);
                Oval(P(4f, 5f), new Vector2(2.3f, 2.3f) * scale, Red);
            }
            else if (id == 5)
            {
                for (var cone = 0; cone < 2; cone++)
                {
                    var q = p + new Vector2(-7f + cone * 14f, cone * 5f) * scale;
                    Oval(q, new Vector2(10f, 13f) * scale, Ink);
                    Oval(q + Vector2.up * scale, new Vector2(7f, 10f) * scale, Wood);
                    for (var line = -1; line <= 1; line++)
                    {
                        Line(q + new Vector2(-5f, line * 5) * scale,
                            q + new Vector2(4f, line * 5 + 2) * scale, 2f * scale, Ink);
                    }
                }
            }
            else if (id == 8 || id == 9)
            {
                // Id 8 draws the enamel mug with a handle, id 9 the plain lavender one. The angle
                // only has an effect here.
                PaintMug(p, scale, angle, id == 8);
            }
            else if (NightCamp.IsLog(id))
            {
                // Carried wood reads like the permanent log.
                Timber(p + new Vector2(-18f, -3f) * scale,
                    p + new Vector2(18f, 8f) * scale, 7f * scale);
            }
            else
            {
                // Forked stick: ink strokes under thinner wood strokes, with a light highlight
                // along the left limb.
                var a = p + new Vector2(1f, 1f) * scale;
                var b = p + new Vector2(-17f, -6f) * scale;
                var c = p + new Vector2(17f, 6f) * scale;
                var nub = p + new Vector2(8f, 14f) * scale;
                Line(b, a, 7f * scale, Ink);
                Line(a, c, 6f * scale, Ink);
                Line(a, nub, 5f * scale, Ink);
                Line(b, a, 4f * scale, Wood);
                Line(a, c, 3.5f * scale, Wood);
                Line(a, nub, 2.7f * scale, Wood);
                Line(b + Vector2.up * scale, a + Vector2.up * scale, 1.25f * scale, Ivory);
            }
        }

        /// <summary>
        /// Rotates local offsets by angle degrees about p before scaling, so the whole mug, handle
        /// included, spins around p. Only enamel mugs get the handle.
        /// </summary>
        private void PaintMug(Vector2 p, float scale, float angle, bool enamel)
        {
            var radians = angle * Mathf.Deg2Rad;
            var right = new Vector2(Mathf.Cos(radians), Mathf.Sin(radians));
            var up = new Vector2(-right.y, right.x);
            Vector2 At(float x, float y) { return p + (right * x + up * y) * scale; }
            var paint = enamel
                ? (Color)new Color32(80, 159, 150, 255) : Lavender;
            if (enamel)
            {
                Line(At(10f, 6f), At(20f, 4f), 8f * scale, Ink);
                Line(At(20f, 4f), At(19f, -5f), 8f * scale, Ink);
                Line(At(19f, -5f), At(10f, -6f), 8f * scale, Ink);
                Line(At(10f, 6f), At(20f, 4f), 3f * scale, paint);
                Line(At(20f, 4f), At(19f, -5f), 3f * scale, paint);
                Line(At(19f, -5f), At(10f, -6f), 3f * scale, paint);
            }
            Quad(At(-14f, 10f), At(14f, 10f), At(12f, -13f), At(-10f, -13f), Ink);
            Quad(At(-11f, 8f), At(11f, 8f), At(9f, -10f), At(-8f, -10f), paint);
            Line(At(-6f, 3f), At(-5f, -6f), 2f * scale, new Color32(164, 214, 183, 255));
            Line(At(4f, -6f), At(8f, -8f), 2f * scale, Wood);
            Line(At(-12f, 8f), At(12f, 8f), 6f * scale, Ivory);
            Line(At(-9f, 9f), At(10f, 9f), 3f * scale, Ink);
        }

        /// <summary>
        /// Paints screen-fixed overlays in stacking order: status bar, off-screen fire arrow, wind
        /// streaks, hunger vignette, dim panel, route scorch, then minimap. Later pieces cover
        /// earlier ones.
        /// </summary>
        private void PaintHud()
        {
            if (!Game.Reading && !Game.StudyingMap && Game.Ending == 0)
            {
                PaintStatusHud();
            }
            if (!Game.InTrail && Game.Lit && !Game.Dawn)
            {
                // Game.CameraX is read directly because cameraX is 0 for the HUD. Outside the 15
                // to 1185 band the fire counts as off screen, and an arrow at x 25 or 1175 points
                // toward it, turning red at or below WarningHeat.
                var screenX = NightCamp.Fire.x - Game.CameraX;
                if (screenX < 15f || screenX > 1185f)
                {
                    var x = screenX < 15f ? 25f : 1175f;
                    var direction = screenX < 15f ? -1f : 1f;
                    var edge = new Vector2(x, 311f);
                    var flame = Game.Heat <= NightCamp.WarningHeat ? Red : Gold;
                    Oval(edge, new Vector2(18f, 18f), Ink);
                    Tri(edge + new Vector2(9f * direction, 0f),
                        edge + new Vector2(-5f * direction, 7f),
                        edge + new Vector2(-5f * direction, -7f), flame);
                }
            }
            // Screen-space wind streaks are a fallback, drawn only while the wind blows, no ending
            // is active and no wind art exists.
            if (Game.Wind > 0f && Game.Ending == 0 && !Game.HasWindArt)
            {
                // progress = 1.3 - Wind, so streak alpha rises and falls as a sine over progress 0
                // to 1.3, peaking at 0.34 halfway. The streaks slide 455 px per unit of progress
                // and wrap over 1300 px, starting 70 px left of the view.
                var progress = 1.3f - Game.Wind;
                var cue = new Color(0.72f, 0.84f, 0.95f,
                    Mathf.Sin(progress / 1.3f * Mathf.PI) * 0.34f);
                for (var i = 0; i < 13; i++)
                {
                    var start = new Vector2(
                        (i * 193 + progress * 455f) % 1300f - 70f,
                        122 + (i * 89 % 405));
                    Line(start, start + new Vector2(43 + i % 4 * 15, 7f), 2f, cue);
                }
            }
            if (Game.HungerCutawayActive)
            {
                PaintHungerFocus(Game.HungerFocus);
            }
            // A dim overlay covers the view for Ending 3, reading and map study. A plain panel
            // stands in when the matching art is missing.
            if (Game.Ending == 3 || Game.Reading || Game.StudyingMap)
            {
                Box(new Vector2(600f, 338f), new Vector2(1200f, 676f),
                    new Color(0.04f, 0.05f, 0.09f, 0.67f));
                if ((Game.StudyingMap && !Game.HasRouteArt)
                    || (Game.Reading && !Game.HasInstructionArt))
                    Box(new Vector2(600f, 340f), new Vector2(635f, 360f),
                        new Color32(56, 42, 47, 255));
            }
            if (Game.StudyingMap && Game.HasRouteArt)
            {
                PaintRouteScorch();
            }
            if (Game.ShowMinimap)
            {
                PaintMinimap();
            }
        }

        /// <summary>
        /// For each map piece no longer held (indices MapParts through 2), draws a burned ring
        /// around an ellipse. Piece centres sit 300 px apart around x 600, and RouteMapUnfold
        /// scales those horizontal offsets. MapParts 1 at full unfold scorches around x 600 and
        /// 900.
        /// </summary>
        private void PaintRouteScorch()
        {
            var burned = new Color32(41, 26, 27, 255);
            var edge = new Color32(112, 48, 34, 255);
            for (var part = Game.MapParts; part < 3; part++)
            {
                Vector2 Edge(int step, float extra)
                {
                    var angle = step * Mathf.PI / 18f;
                    var rough = Mathf.Sin(step * 2.1f) * 9f
                                + Mathf.Cos(step * 3.7f) * 5f;
                    var unfolded = (part - 1) * 300 + Mathf.Cos(angle)
                                   * (128f + rough + extra);
                    return new Vector2(600f + unfolded * Game.RouteMapUnfold,
                        341f + Mathf.Sin(angle) * (184f + rough + extra));
                }
                for (var step = 0; step < 36; step++)
                {
                    // Each step adds a 12 px burned band outside the ellipse, following the same
                    // roughened radius as the glowing edge.
                    Quad(Edge(step, 0f), Edge(step + 1, 0f),
                        Edge(step + 1, 12f), Edge(step, 12f), burned);
                    if (step % 3 != 1)
                    {
                        // Every third stroke is skipped, so the glowing edge looks broken.
                        Line(Edge(step, 2f), Edge(step + 1, 2f), 2f, edge);
                    }
                }
            }
        }

        /// <summary>
        /// Darkens the screen around focus. 48 wedges each fade from clear at radius 95 to the
        /// darkest tint at 157, then a solid quad out to radius 1900 covers the rest of the view.
        /// </summary>
        private void PaintHungerFocus(Vector2 focus)
        {
            var darkest = new Color(0.04f, 0.025f, 0.09f, 0.64f);
            var clear = new Color(darkest.r, darkest.g, darkest.b, 0f);
            for (var i = 0; i < 48; i++)
            {
                var a = i * 2f * Mathf.PI / 48f;
                var b = (i + 1) * 2f * Mathf.PI / 48f;
                var inner = new Vector2(Mathf.Cos(a), Mathf.Sin(a));
                var next = new Vector2(Mathf.Cos(b), Mathf.Sin(b));
                // Vertices are added directly so the inner and outer pairs can take different
                // colours. The triangle indices come from the count taken before adding.
                var seed = mesh.currentVertCount;
                Add(focus + inner * 95f, clear);
                Add(focus + next * 95f, clear);
                Add(focus + next * 157f, darkest);
                Add(focus + inner * 157f, darkest);
                mesh.AddTriangle(seed, seed + 1, seed + 2);
                mesh.AddTriangle(seed, seed + 2, seed + 3);
                Quad(focus + inner * 157f, focus + next * 157f,
                    focus + next * 1900f, focus + inner * 1900f, darkest);
            }
        }

        /// <summary>
        /// Status bar along the top: a small badge, the heat badge with its flame icon and bar, the
        /// wind badge when relevant, and the carried-item slot lower left.
        /// </summary>
        private void PaintStatusHud()
        {
            Badge(new Vector2(377f, 634f), new Vector2(150f, 45f), HudTrim);
            Oval(new Vector2(332f, 634f), new Vector2(12f, 12f), Ivory);
            Oval(new Vector2(337f, 638f), new Vector2(10f, 10f), HudFill);

            Badge(new Vector2(562f, 634f), new Vector2(206f, 45f), HudTrim);
            var fire = new Vector2(479f, 633f);
            Oval(fire - Vector2.up * 3f, new Vector2(9f, 8f), Red, 24);
            Tri(fire + new Vector2(-9f, -2f), fire + new Vector2(-4f, 9f),
                fire + new Vector2(0f, 0f), Red);
            Tri(fire + new Vector2(-4f, -3f), fire + new Vector2(1f, 14f),
                fire + new Vector2(8f, 1f), Red);
            Oval(fire - Vector2.up * 4f, new Vector2(5f, 5f), Gold, 24);
            Tri(fire + new Vector2(-5f, -4f), fire + new Vector2(0f, 5f),
                fire + new Vector2(5f, -4f), Gold);
            Capsule(new Vector2(575f, 634f), new Vector2(150f, 20f), HudTrim);
            Capsule(new Vector2(575f, 634f), new Vector2(146f, 16f), Coal);
            // The heat bar spans 142 px at Heat 100 and starts at x 504; Heat 50 gives a 71 px bar
            // centred at 539.5.
            var held = 142f * Mathf.Clamp01(Game.Heat / 100f);
            if (held > 0f)
            {
                Capsule(new Vector2(504f + held * 0.5f, 634f), new Vector2(held, 12f),
                    Game.Heat <= NightCamp.WarningHeat ? Red : Gold);
            }
            // Previews the held fuel. The extra length up to (Heat + HeldFuel), capped at 100, is
            // added after the bar. When WouldOverfeed is set it pulses red and gold, and a ring
            // marks the bar's end at x 651.
            if (Game.Lit && !Game.Dawn && Game.HeldFuel > 0f)
            {
                var addedBase = 142f * Mathf.Clamp01(
                    (Game.Heat + Game.HeldFuel) / 100f) - held;
                var crossed = Game.WouldOverfeed;
                var pulse = crossed ? Color.Lerp(Red, Gold,
                    Mathf.PingPong(Game.TimePassed * 5f, 1f))
                    : (Color)new Color32(246, 212, 142, 180);
                if (addedBase > 0f)
                    Capsule(new Vector2(504f + held + addedBase * 0.5f,
                        634f), new Vector2(addedBase, 12f), pulse);
                if (crossed)
                    Ring(new Vector2(651f, 634f), new Vector2(7f, 12f), pulse, 2.5f);
            }

            // The wind badge shows while wind is scheduled or blowing, and turns blue while
            // blowing or within 3 seconds of it.
            if (Game.WindScheduled || Game.Wind > 0f)
            {
                Badge(new Vector2(725f, 634f), new Vector2(111f, 45f),
                    Game.Wind > 0f || Game.SecondsToWind <= 3
                        ? WindBlue : HudTrim);
                for (var streak = 0; streak < 3; streak++)
                {
                    var start = new Vector2(679 + streak * 3, 641 - streak * 7);
                    Line(start, start + new Vector2(15f, 0f), 2f, WindBlue);
                    Line(start + new Vector2(15f, 0f), start + new Vector2(19f, 4f), 2f, WindBlue);
                }
            }
            // Carried-item slot: three nested boxes with the item drawn at 0.85 scale and no
            // shadow.
            if (Game.Carried >= 1)
            {
                Box(new Vector2(314f, 65f), new Vector2(61f, 61f), Coal);
                Box(new Vector2(314f, 65f), new Vector2(55f, 55f), HudTrim);
                Box(new Vector2(314f, 65f), new Vector2(49f, 49f), HudFill);
                Item(Game.Carried, new Vector2(314f, 65f), false, 0.85f, 0f, false);
            }
        }

        /// <summary>
        /// Four region tiles in a 2 by 2 grid inside one badge: area 1 top-left, 0 top-right, 2
        /// bottom-left and 3 bottom-right.
        /// </summary>
        private void PaintMinimap()
        {
            Badge(new Vector2(1057f, 441f), new Vector2(244f, 98f), HudTrim);
            Line(new Vector2(997f, 435f), new Vector2(1117f, 435f), 1f,
                new Color32(135, 91, 112, 255));
            PaintHudRegion(new Vector2(1002f, 616f), 1);
            PaintHudRegion(new Vector2(1112f, 616f), 0);
            PaintHudRegion(new Vector2(1002f, 524f), 2);
            PaintHudRegion(new Vector2(1112f, 524f), 3);
        }

        /// <summary>
        /// A burned area shows scorched blotches; otherwise an area beyond Game.Progress is covered
        /// by drifting clouds. A pulsing ring marks the threatened area, and outside trails a small
        /// arrow marks the current one.
        /// </summary>
        private void PaintHudRegion(Vector2 pos, int area)
        {
            if (Game.AreaBurned(area))
            {
                for (var i = 0; i < 8; i++)
                {
                    var angle = i * Mathf.PI / 4f;
                    var edge = pos + new Vector2(Mathf.Cos(angle) * 29f,
                        Mathf.Sin(angle) * 15f);
                    Oval(edge, new Vector2(15f, 12f),
                        new Color32(103, 53, 45, 255));
                    Oval(edge, new Vector2(12f, 9f), Coal);
                }
                Oval(pos, new Vector2(34f, 20f), Coal);
            }
            else if (Game.Progress < area)
            {
                for (var i = 0; i < 5; i++)
                {
                    var sway = Mathf.Sin(Game.TimePassed * 1.2f + i) * 3f;
                    var cloud = pos + new Vector2((i - 2) * 16 + sway, (i % 2) * 8 - 4);
                    Oval(cloud, new Vector2(21f, 17f),
                        new Color32(91, 65, 111, 205));
                    Oval(cloud + new Vector2(4f, 4f), new Vector2(15f, 11f),
                        new Color32(134, 105, 151, 175));
                }
            }
            if (area == Game.ThreatenedArea)
            {
                var attention = 0.5f + 0.5f * Mathf.Sin(Game.TimePassed * 9f);
                Ring(pos, new Vector2(47f, 25f), Color.Lerp(Red, Gold, attention), 2.5f);
            }
            if (!Game.InTrail && area == Game.CurrentArea)
            {
                Tri(pos + new Vector2(-7f, -5f), pos + new Vector2(7f, -5f),
                    pos + new Vector2(0f, 9f), Coal);
                Tri(pos + new Vector2(-4f, -3f), pos + new Vector2(4f, -3f),
                    pos + new Vector2(0f, 5f), Ivory);
            }
        }

        /// <summary>
        /// Three nested capsules, each 5 px smaller, leave a 2.5 px dark rim and a 2.5 px border
        /// around the fill.
        /// </summary>
        private void Badge(Vector2 center, Vector2 size, Color border)
        {
            Capsule(center, size, Coal);
            Capsule(center, size - Vector2.one * 5f, border);
            Capsule(center, size - Vector2.one * 10f, HudFill);
        }

        /// <summary>
        /// radius is half the smaller dimension, and sides is how far each end cap's centre sits
        /// from the middle; a 150 by 20 capsule gives 10 and 65. When the capsule is no wider than
        /// tall, sides is 0 and a single oval is drawn.
        /// </summary>
        private void Capsule(Vector2 center, Vector2 size, Color color)
        {
            var radius = Mathf.Min(size.x, size.y) * 0.5f;
            var sides = size.x * 0.5f - radius;
            if (sides > 0f)
            {
                Box(center, new Vector2(sides * 2f, size.y), color);
            }
            Oval(center - Vector2.right * sides, new Vector2(radius, size.y * 0.5f), color, 32);
            if (sides > 0f)
            {
                Oval(center + Vector2.right * sides, new Vector2(radius, size.y * 0.5f), color, 32);
            }
        }

        /// <summary>
        /// An oval base plus two triangles, one leaning to sway at full height and one reaching two
        /// thirds of the height on the left.
        /// </summary>
        private void Flame(Vector2 p, float width, float height, float sway, Color color)
        {
            Oval(p + Vector2.up * 13f, new Vector2(width, 22f), color);
            Tri(p + new Vector2(-width, 12f), p + new Vector2(width * 0.84f, 18f),
                p + new Vector2(sway, height), color);
            Tri(p + new Vector2(-width, 10f), p + new Vector2(0f, 14f),
                p + new Vector2(-width * 1.05f, height * 0.67f), color);
        }

        /// <summary>
        /// Corners run anticlockwise from the bottom-left, as Quad expects.
        /// </summary>
        private void Box(Vector2 c, Vector2 size, Color color)
        {
            var h = size * 0.5f;
            Quad(c - h, c + new Vector2(h.x, -h.y), c + h, c + new Vector2(-h.x, h.y), color);
        }

        /// <summary>
        /// The quad is width wide around the segment. A zero-length segment has a zero normal, and
        /// the quad collapses to nothing.
        /// </summary>
        private void Line(Vector2 a, Vector2 b, float width, Color color)
        {
            var d = b - a;
            var n = new Vector2(-d.y, d.x).normalized * (width * 0.5f);
            Quad(a - n, a + n, b + n, b - n, color);
        }

        /// <summary>
        /// Triangle fan around c with segments + 1 rim vertices, the last repeating the first angle
        /// so the fan closes. It adds segments + 2 vertices and segments triangles.
        /// </summary>
        private void Oval(Vector2 c, Vector2 r, Color color, int segments = 16)
        {
            var center = mesh.currentVertCount;
            Add(c, color);
            for (var i = 0; i <= segments; i++)
            {
                var angle = i * 2 * Mathf.PI / segments;
                Add(c + new Vector2(Mathf.Cos(angle) * r.x, Mathf.Sin(angle) * r.y), color);
                if (i > 0) mesh.AddTriangle(center, center + i, center + i + 1);
            }
        }

        /// <summary>
        /// Approximates the ellipse with 24 Line strokes, starting and ending at angle 0 so the
        /// loop closes.
        /// </summary>
        private void Ring(Vector2 c, Vector2 r, Color color, float width)
        {
            var previous = c + new Vector2(r.x, 0f);
            for (var i = 1; i <= 24; i++)
            {
                var angle = i * 2 * Mathf.PI / 24f;
                var next = c + new Vector2(Mathf.Cos(angle) * r.x, Mathf.Sin(angle) * r.y);
                Line(previous, next, width, color);
                previous = next;
            }
        }

        /// <summary>
        /// Corners must be given in order around the outline, since the two triangles share the a–c
        /// diagonal.
        /// </summary>
        private void Quad(Vector2 a, Vector2 b, Vector2 c, Vector2 d, Color color)
        {
            var i = mesh.currentVertCount;
            Add(a, color); Add(b, color); Add(c, color); Add(d, color);
            mesh.AddTriangle(i, i + 1, i + 2);
            mesh.AddTriangle(i, i + 2, i + 3);
        }

        /// <summary>
        /// Same layout as the single-colour Quad, with one colour per corner interpolated across
        /// each triangle; the fog, path and hunger fades rely on this.
        /// </summary>
        private void Quad(Vector2 a, Vector2 b, Vector2 c, Vector2 d,
            Color ca, Color cb, Color cc, Color cd)
        {
            var i = mesh.currentVertCount;
            Add(a, ca); Add(b, cb); Add(c, cc); Add(d, cd);
            mesh.AddTriangle(i, i + 1, i + 2);
            mesh.AddTriangle(i, i + 2, i + 3);
        }

        /// <summary>
        /// Adds three vertices and one triangle in the given order.
        /// </summary>
        private void Tri(Vector2 a, Vector2 b, Vector2 c, Color color)
        {
            var i = mesh.currentVertCount;
            Add(a, color); Add(b, color); Add(c, color);
            mesh.AddTriangle(i, i + 1, i + 2);
        }

        /// <summary>
        /// Converts a world point to mesh space. Subtracting 600 + cameraX and 337.5 puts the
        /// centre of the current 1200 by 675 view at the origin; with cameraX 400, the point (1000,
        /// 337.5) maps to (0, 0). Texture coordinates are left at zero.
        /// </summary>
        private void Add(Vector2 point, Color color)
        {
            mesh.AddVert(point - new Vector2(600f + cameraX, 337.5f),
                color, Vector2.zero);
        }
    }
}
