/*
 * Runs one short, timed night in a UI built entirely at runtime. Heat drains every frame and drops
 * at scheduled gusts. The player can burn lines of a note over the fire for heat or fetch a single
 * branch from a clearing, and the night ends either at a river choice or when heat reaches zero.
 * Awake loads optional art, generates the procedural textures and clips, builds the canvas, then
 * ResetGame; each Show destroys and rebuilds the scene layer and its hotspot fields, which Update
 * then tests through Hit before calling AnimateFire and RefreshHud. Where a texture fails to load,
 * flat shapes take its place.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace FireEatsWords
{
    public sealed class CampPrototype : MonoBehaviour
    {
        /// <summary>
        /// The declaration order is relied on by the &lt;= and &gt;= comparisons in Update, Show
        /// and RefreshHud. Camp and Clearing are the night views where time passes, River is the
        /// choice, and Cabin onward are endings that only accept a restart, so reordering members
        /// changes behaviour.
        /// </summary>
        enum View
        {
            Camp,
            Clearing,
            River,
            Cabin,
            Bridge,
            Extinguished
        }

        /// <summary>
        /// Seconds of night time before TickNight switches to River; elapsed only advances while in
        /// Camp or Clearing.
        /// </summary>
        const float NightDuration = 82.0f;
        /// <summary>
        /// Seconds a note must stay continuously over the fire to burn away one line.
        /// </summary>
        const float BurnSeconds = 0.85f;
        const float PaperWidth = 318.0f;
        const float LineHeight = 36.0f;

        /// <summary>
        /// Paired by index with GustDamage and consumed in order through gustIndex, so both arrays
        /// must have the same length and ascending times. For example, when elapsed reaches 27,
        /// heat drops by 17.
        /// </summary>
        static readonly float[] GustTimes = { 27.0f, 57.0f };
        static readonly float[] GustDamage = { 17.0f, 24.0f };
        /// <summary>
        /// RenderNote shows the first Length - burned entries, so lines disappear from the bottom
        /// of the list upward.
        /// </summary>
        static readonly string[] NoteLines =
        {
            "Домик сразу за ельником.",
            "Я оставил ключ под кружкой.",
            "Иди по левому берегу."
        };

        static readonly Color Ink = new Color32(18, 22, 42, 255);
        static readonly Color Snow = new Color32(134, 153, 190, 255);
        static readonly Color Amber = new Color32(255, 163, 75, 255);
        static readonly Color Paper = new Color32(235, 211, 167, 255);

        /// <summary>
        /// Fixed 1280x720 masked root created once in BuildCanvas; every cursor point in Update is
        /// expressed in this rectangle's local space.
        /// </summary>
        RectTransform frame;
        /// <summary>
        /// Root of the current view, replaced on every Show; background, foreground and nearBoughs
        /// all hang from it.
        /// </summary>
        RectTransform scene;
        RectTransform background;
        RectTransform foreground;
        /// <summary>
        /// Null unless the layered camp and bough art both exist, which is why Update checks it
        /// before moving it.
        /// </summary>
        RectTransform nearBoughs;
        RectTransform note;
        RectTransform mitten;
        RawImage clearingView;
        Texture2D forestArt;
        Texture2D bookArt;
        Texture2D backpackArt;
        Texture2D duckArt;
        Texture2D firepitArt;
        Texture2D boughArt;
        Texture2D clearingWithBranch;
        Texture2D clearingWithoutBranch;
        Texture2D riverArt;
        Texture2D cabinArt;
        /// <summary>
        /// Hotspot and button references set by the scene builders. After a Show they point at
        /// destroyed objects, so each may only be tested in the view that built it, as Update does.
        /// </summary>
        RectTransform trail;
        RectTransform fire;
        RectTransform duck;
        RectTransform branch;
        RectTransform back;
        RectTransform left;
        RectTransform right;
        RectTransform kindle;
        RectTransform heatFill;
        RectTransform flameTransform;
        Text title;
        Text help;
        Text heatText;
        Text message;
        RawImage campLight;
        RawImage charEdge;
        RawImage scorch;
        /// <summary>
        /// Filled only on the painted camp; AnimateFire returns before reaching them otherwise.
        /// </summary>
        Image[] sparks;
        Texture2D campPlate;
        Texture2D flameArt;
        Texture2D mittenArt;
        Texture2D lightFalloff;
        Texture2D[] paperEdges;
        bool paintedCamp;
        Font font;
        AudioSource audioSource;
        AudioClip wind;
        AudioClip tap;
        /// <summary>
        /// Night clock in seconds, compared against NightDuration and GustTimes.
        /// </summary>
        float elapsed;
        /// <summary>
        /// Fire heat, clamped to 100 by AddHeat and to 0 by TickNight; it drives flame size, light,
        /// the HUD bar and the duck reaction.
        /// </summary>
        float heat;
        float burn;
        /// <summary>
        /// Countdown of the walk transition; while positive, Update ignores input and
        /// Show(destination) fires when it runs out.
        /// </summary>
        float travel;
        float feedback;
        /// <summary>
        /// Smoothed horizontal cursor position in -1..1 that drives parallax, held still while
        /// dragging.
        /// </summary>
        float look;
        float step;
        float flare;
        /// <summary>
        /// Number of note lines burned; it persists across scene rebuilds until ResetGame.
        /// </summary>
        int burned;
        int gustIndex;
        bool started;
        bool dragging;
        /// <summary>
        /// Set during the four seconds before a gust and cleared when it hits. Besides gating the
        /// one warning sound, it bends the flame, shakes the duck, pushes the sparks and shows the
        /// HUD warning.
        /// </summary>
        bool warningPlayed;
        /// <summary>
        /// Together with branchUsed, this limits each run to one branch: picking it sets hasBranch,
        /// and feeding it clears hasBranch and sets branchUsed.
        /// </summary>
        bool hasBranch;
        bool branchUsed;
        bool memePlayed;
        View view;
        View destination;
        string notice = "";

        /// <summary>
        /// True only when all five separate camp layers loaded; otherwise the camp falls back to
        /// the single plate or to shapes.
        /// </summary>
        bool HasLayeredCamp
        {
            get
            {
                return forestArt != null && bookArt != null && backpackArt != null && duckArt != null && firepitArt != null;
            }
        }

        /// <summary>
        /// The order matters. The font must exist before any Label, BuildCanvas must create frame
        /// and the HUD texts before ResetGame, and ResetGame's Show parents the scene to frame.
        /// Resources.Load yields null for missing art, which selects the fallbacks.
        /// </summary>
        void Awake()
        {
            font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            campPlate = Resources.Load<Texture2D>("CampArt/ClearingPlate");
            flameArt = Resources.Load<Texture2D>("CampArt/Flame");
            mittenArt = Resources.Load<Texture2D>("CampArt/Mitten");
            forestArt = Resources.Load<Texture2D>("CampArt/Forest");
            bookArt = Resources.Load<Texture2D>("CampArt/Book");
            backpackArt = Resources.Load<Texture2D>("CampArt/Backpack");
            duckArt = Resources.Load<Texture2D>("CampArt/Duck");
            firepitArt = Resources.Load<Texture2D>("CampArt/Firepit");
            boughArt = Resources.Load<Texture2D>("CampArt/Bough");
            clearingWithBranch = Resources.Load<Texture2D>("CampArt/TrailWithBranch");
            clearingWithoutBranch = Resources.Load<Texture2D>("CampArt/TrailWithoutBranch");
            riverArt = Resources.Load<Texture2D>("CampArt/River");
            cabinArt = Resources.Load<Texture2D>("CampArt/Cabin");
            // A painted camp needs the flame and mitten art plus either the full plate or the
            // complete layered set.
            paintedCamp = flameArt != null && mittenArt != null && (campPlate != null || HasLayeredCamp);
            lightFalloff = MakeLightFalloff();
            paperEdges = new[] { MakePaperEdge(false), MakePaperEdge(true) };
            audioSource = gameObject.AddComponent<AudioSource>();
            wind = MakeSound("Wind", 0.9f, true);
            tap = MakeSound("Duck tap", 0.16f, false);
            BuildCanvas();
            ResetGame();
        }

        /// <summary>
        /// Releases only the textures and clips this component generated itself; assets from
        /// Resources.Load are left alone.
        /// </summary>
        void OnDestroy()
        {
            Destroy(wind);
            Destroy(tap);
            Destroy(lightFalloff);
            foreach (Texture2D edge in paperEdges) Destroy(edge);
        }

        /// <summary>
        /// Starting heat is 48, and started returns to false, so the night waits for a click or
        /// Space before TickNight runs again.
        /// </summary>
        void ResetGame()
        {
            elapsed = 0.0f;
            heat = 48.0f;
            burn = 0.0f;
            burned = 0;
            travel = 0.0f;
            feedback = 0.0f;
            look = 0.0f;
            step = 0.0f;
            flare = 0.0f;
            gustIndex = 0;
            started = false;
            dragging = false;
            warningPlayed = false;
            hasBranch = false;
            branchUsed = false;
            memePlayed = false;
            notice = "";
            Show(View.Camp);
            AnimateFire();
            RefreshHud();
        }

        void Update()
        {
            // Unscaled time keeps the clock, animation and input independent of Time.timeScale.
            float dt = Time.unscaledDeltaTime;
            var mouse = Mouse.current;
            Vector2 point = Vector2.zero;
            bool clicked = false;
            bool inside = false;
            if (mouse != null)
            {
                // The null camera matches the screen-space overlay canvas set up in BuildCanvas.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(frame, mouse.position.ReadValue(), null, out point);
                inside = frame.rect.Contains(point);
                clicked = inside && mouse.leftButton.wasPressedThisFrame;
            }

            // Before the first click or Space, only the fire animates; no time passes.
            if (!started)
            {
                if (clicked || Keyboard.current?.spaceKey.wasPressedThisFrame == true) started = true;
                AnimateFire();
                RefreshHud();
                return;
            }

            // Endings accept only a restart by click or R.
            if (view >= View.Cabin)
            {
                if (clicked || Keyboard.current?.rKey.wasPressedThisFrame == true) ResetGame();
                return;
            }

            feedback = Mathf.Max(0.0f, feedback - dt);
            step = Mathf.Max(0.0f, step - dt);
            flare = Mathf.Max(0.0f, flare - dt);
            // TickNight can itself switch to River or Extinguished, so the view is checked again
            // right after.
            if (view <= View.Clearing) TickNight(dt);
            if (view >= View.Cabin)
            {
                RefreshHud();
                return;
            }

            // During a walk, the foreground bobs by a sine of the remaining time and no clicks are
            // handled. On arrival the new view is built and gets a 0.35 s step bob.
            if (travel > 0.0f)
            {
                travel -= dt;
                foreground.anchoredPosition += new Vector2(0.0f, Mathf.Sin(travel * 18.0f) * dt * 25.0f);
                if (travel <= 0.0f)
                {
                    Show(destination);
                    step = 0.35f;
                }
                // The fire animates only when the camp scene exists, because flameTransform,
                // campLight and duck belong to it.
                if (view == View.Camp) AnimateFire();
                RefreshHud();
                return;
            }

            if (!dragging)
            {
                // Cursor x maps to -1..1 across the 1280-wide frame, so x = 320 gives 0.5. The
                // exponential factor makes smoothing frame-rate independent: at 60 fps, about 11%
                // of the gap closes each frame.
                float desiredLook = inside ? Mathf.Clamp(point.x / 640.0f, -1.0f, 1.0f) : 0.0f;
                look = Mathf.Lerp(look, desiredLook, 1.0f - Mathf.Exp(-7.0f * dt));
            }
            // Layers shift by different amounts for depth. At look 0.5, the background moves 12
            // units, the painted foreground 21 and the near boughs 47.5.
            background.anchoredPosition = new Vector2(-look * 24.0f, 0.0f);
            bool painted = (view == View.Camp && paintedCamp)
                || (view == View.Clearing && clearingWithBranch != null)
                || (view == View.River && riverArt != null);
            // The vertical bob decays with step: it starts at up to about 4 units at 0.35 and
            // reaches zero when step hits zero.
            foreground.anchoredPosition = new Vector2(-look * (painted ? 42.0f : 65.0f), Mathf.Sin(step * 28.0f) * step * 12.0f);
            if (nearBoughs != null) nearBoughs.anchoredPosition = new Vector2(-look * 95.0f, 0.0f);

            if (view == View.Camp)
            {
                // While a note is held, drag handling replaces all click handling in the camp.
                if (dragging) DragNote(mouse, point, inside, dt);
                else if (clicked) ClickCamp(point);
            }
            else if (clicked && view == View.Clearing)
            {
                // The branch pickup is tested before the back hotspot, so overlapping areas favour
                // the branch while it remains.
                if (!hasBranch && !branchUsed && Hit(branch, point))
                {
                    hasBranch = true;
                    branch.gameObject.SetActive(false);
                    if (clearingView != null && clearingWithoutBranch != null) clearingView.texture = clearingWithoutBranch;
                    Say("Ветка в руке. Возвращайся на свет.");
                    audioSource.PlayOneShot(tap, 0.35f);
                }
                else if (Hit(back, point)) WalkTo(View.Camp);
            }
            else if (clicked && view == View.River)
            {
                // The river choice switches straight to an ending, without a walk.
                if (Hit(left, point)) Show(View.Cabin);
                else if (Hit(right, point)) Show(View.Bridge);
            }

            if (view == View.Camp) AnimateFire();
            RefreshHud();
        }

        /// <summary>
        /// Drain alone over 82 s removes about 43.5 heat, and both gusts remove 41 more, for
        /// roughly 84.5 against a starting 48. Reaching dawn therefore needs about 37 heat from
        /// burned lines or the branch.
        /// </summary>
        void TickNight(float dt)
        {
            elapsed += dt;
            heat -= 0.53f * dt;
            if (gustIndex < GustTimes.Length)
            {
                // For example, at elapsed 23 the first gust is 4 s away and the warning plays
                // once.
                float untilGust = GustTimes[gustIndex] - elapsed;
                if (untilGust <= 4.0f && !warningPlayed)
                {
                    warningPlayed = true;
                    audioSource.PlayOneShot(tap, 0.8f);
                    audioSource.PlayOneShot(wind, 0.32f);
                }

                if (untilGust <= 0.0f)
                {
                    // The post-increment moves to the next gust, and clearing warningPlayed lets
                    // that gust warn in turn.
                    heat -= GustDamage[gustIndex++];
                    warningPlayed = false;
                    Say("Порыв ветра!");
                    audioSource.PlayOneShot(wind, 0.9f);
                }
            }

            // Extinction is checked before dawn, so if both happen on the same frame, the fire
            // going out wins.
            if (heat <= 0.0f)
            {
                heat = 0.0f;
                Show(View.Extinguished);
            }
            else if (elapsed >= NightDuration)
            {
                Show(View.River);
            }
        }

        /// <summary>
        /// Click priority in the camp: grab the note, feed the held branch, take the trail, then
        /// poke the duck.
        /// </summary>
        void ClickCamp(Vector2 cursor)
        {
            if (burned < NoteLines.Length && Hit(note, cursor))
            {
                dragging = true;
                burn = 0.0f;
                // Moving both to last sibling draws the held note and the mitten above every other
                // foreground object.
                note.SetAsLastSibling();
                mitten.SetAsLastSibling();
                PositionNote(cursor);
                mitten.gameObject.SetActive(true);
                return;
            }

            // The held branch can be fed by clicking either the fire or the kindle button.
            if (hasBranch && (Hit(fire, cursor) || Hit(kindle, cursor)))
            {
                hasBranch = false;
                branchUsed = true;
                kindle.gameObject.SetActive(false);
                AddHeat(24.0f);
                Say("Сухая ветка занялась.");
                return;
            }

            if (Hit(trail, cursor))
            {
                WalkTo(View.Clearing);
            }
            else if (Hit(duck, cursor))
            {
                // Below 26 heat the duck shows its message once per run; later clicks, or clicks
                // at higher heat, only play the tap.
                if (heat < 26.0f && !memePlayed)
                {
                    memePlayed = true;
                    Say("Бать, тебе нормально?\n…Нормаааальнооо.");
                }
                else audioSource.PlayOneShot(tap, 0.65f);
            }
        }

        /// <summary>
        /// Releasing the button, leaving the frame or running out of lines ends the drag, drops
        /// partial burn progress and returns the note to rest.
        /// </summary>
        void DragNote(Mouse mouse, Vector2 cursor, bool inside, float dt)
        {
            if (mouse == null || !mouse.leftButton.isPressed || !inside || burned == NoteLines.Length)
            {
                dragging = false;
                burn = 0.0f;
                mitten.gameObject.SetActive(false);
                PlaceNoteAtRest();
                return;
            }

            PositionNote(cursor);
            // The fire is tested at a point near the note's lower-left corner rather than at the
            // cursor. The note's left edge sits 135 + 159 = 294 left of the cursor, so this point
            // is 16 inside it and 19 above the bottom edge.
            Vector2 charPoint = cursor + new Vector2(-278.0f, 15.0f);
            bool overFire = Hit(fire, charPoint);
            // Burn time accumulates only while continuously over the fire; one frame away resets
            // it to zero.
            burn = overFire ? burn + dt : 0.0f;
            scorch.enabled = overFire;
            charEdge.enabled = burned > 0 || overFire;
            // Ember opacity ramps from 0.35 to 1 over BurnSeconds; halfway, at burn 0.425, it is
            // 0.675.
            scorch.color = new Color(1.0f, 0.8f, 0.43f, 0.35f + 0.65f * Mathf.Clamp01(burn / BurnSeconds));

            if (burn >= BurnSeconds)
            {
                // Subtracting rather than zeroing carries the overshoot forward; a burn of 0.86
                // leaves 0.01 toward the next line.
                burn -= BurnSeconds;
                burned++;
                AddHeat(13.0f);
                // RenderNote shrinks the note and recreates its edge images, so the note is
                // repositioned because its vertical offset depends on the new height.
                RenderNote();
                PositionNote(cursor);
                if (burned == NoteLines.Length)
                {
                    dragging = false;
                    mitten.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// The cursor is in frame space while the note and mitten are children of the moving
        /// foreground, so the foreground offset is removed first. The note hangs above the cursor
        /// with its bottom edge 4 units below it; with three lines, height 130, its centre sits 61
        /// above.
        /// </summary>
        void PositionNote(Vector2 cursor)
        {
            Vector2 localCursor = cursor - foreground.anchoredPosition;
            note.localRotation = Quaternion.identity;
            note.anchoredPosition = localCursor + new Vector2(-135.0f, note.sizeDelta.y * 0.5f - 4.0f);
            mitten.anchoredPosition = localCursor + new Vector2(0.0f, 13.0f);
        }

        void PlaceNoteAtRest()
        {
            // The painted rest spot is tilted by -6 degrees to sit on the notebook art; the flat
            // layout keeps it level.
            note.anchoredPosition = paintedCamp ? new Vector2(213.0f, -158.0f) : new Vector2(200.0f, -100.0f);
            note.localRotation = Quaternion.Euler(0.0f, 0.0f, paintedCamp ? -6.0f : 0.0f);
            scorch.enabled = false;
            charEdge.enabled = burned > 0;
        }

        void AddHeat(float amount)
        {
            // The result is capped at 100, so adding 13 at heat 95 gives 100. Every gain also
            // starts a 0.45 s flare that enlarges the flame and light.
            heat = Mathf.Min(100.0f, heat + amount);
            flare = 0.45f;
            audioSource.PlayOneShot(wind, 0.2f);
        }

        void WalkTo(View next)
        {
            // The current view stays live for 1.15 s, so the night keeps ticking during the walk.
            destination = next;
            travel = 1.15f;
            audioSource.PlayOneShot(tap, 0.42f);
        }

        void Say(string text)
        {
            notice = text;
            // The notice stays in the HUD for 2.8 s unless a walk message or a new Show overrides
            // it.
            feedback = 2.8f;
        }

        /// <summary>
        /// Clears drag, walk, burn, look and notice state before building, so no transient effect
        /// leaks into the next view.
        /// </summary>
        void Show(View next)
        {
            view = next;
            dragging = false;
            travel = 0.0f;
            burn = 0.0f;
            look = 0.0f;
            feedback = 0.0f;
            if (scene != null)
            {
                // Deactivating first hides the old scene immediately, because Destroy only takes
                // effect at the end of the frame.
                scene.gameObject.SetActive(false);
                Destroy(scene.gameObject);
            }
            scene = Layer("Scene", frame);
            // First sibling keeps the scene behind the HUD labels, which are also children of
            // frame.
            scene.SetAsFirstSibling();
            background = Layer("Forest", scene);
            foreground = Layer("Objects", scene);
            nearBoughs = null;
            clearingView = null;
            // Flat forest is painted only when the view's art is missing. River, Cabin and Bridge
            // use the lighter morning palette, and Extinguished stays dark.
            bool painted = (next == View.Camp && paintedCamp)
                || (next == View.Clearing && clearingWithBranch != null)
                || ((next == View.River || next == View.Bridge) && riverArt != null)
                || (next == View.Cabin && cabinArt != null);
            if (!painted) PaintForest(next >= View.River && next != View.Extinguished);

            switch (next)
            {
                case View.Camp:
                    BuildCamp(); break;
                case View.Clearing:
                    BuildClearing(); break;
                case View.River:
                    BuildRiver(); break;
                case View.Cabin:
                    Ending("ТЁПЛОЕ ОКНО", "Тропа вдоль ручья вывела тебя к домику лесника."); break;
                case View.Bridge:
                    Ending("ЗАНЕСЁННЫЙ МОСТ", "Снег укрыл мост. Ты возвращаешься к развилке."); break;
                default:
                    Ending("ПОСЛЕДНЯЯ ИСКРА", "Ветер унёс последний уголёк. До рассвета ещё далеко."); break;
            }
        }

        /// <summary>
        /// The frame and HUD are built once and survive every scene rebuild. The scaler matches a
        /// 1280x720 layout, and RectMask2D clips scenes to the frame.
        /// </summary>
        void BuildCanvas()
        {
            var frameObject = new GameObject("CampCanvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler));
            frameObject.transform.SetParent(transform, false);
            frameObject.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
            var scaler = frameObject.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1280.0f, 720.0f);
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            frame = Layer("GameFrame", (RectTransform)frameObject.transform);
            frame.gameObject.AddComponent<RectMask2D>().padding = Vector4.zero;

            title = Label("Title", frame, "", 26, new Vector2(-420.0f, 302.0f), new Vector2(360.0f, 48.0f), Paper);
            help = Label("Help", frame, "", 22, new Vector2(0.0f, -300.0f), new Vector2(1040.0f, 90.0f), Paper);
            message = Label("Message", frame, "", 23, new Vector2(0.0f, 224.0f), new Vector2(650.0f, 78.0f), Paper);
            heatText = Label("Heat", frame, "", 20, new Vector2(425.0f, 312.0f), new Vector2(340.0f, 32.0f), Paper);
            RectTransform heatTrack = Block("HeatTrack", heatText.rectTransform, new Vector2(0.0f, -26.0f), new Vector2(210.0f, 7.0f), Snow * 0.5f);
            // The fill is placed at the track's left edge with a left pivot, so shrinking its
            // width keeps it left-aligned; heat 48 gives a width of 100.8.
            heatFill = Block("HeatFill", heatTrack, new Vector2(-105.0f, 0.0f), new Vector2(210.0f, 7.0f), Amber);
            heatFill.pivot = new Vector2(0.0f, 0.5f);
        }

        /// <summary>
        /// Trees are spaced 112 apart from x = -700 to 644. Their heights vary as 240 + (i*71) %
        /// 170, so i = 1 gives 311 and i = 3 gives 283. Each tree has three rotated squares that
        /// grow larger toward the bottom.
        /// </summary>
        void PaintForest(bool morning)
        {
            Color sky = morning ? (Color)new Color32(103, 125, 162, 255) : Ink;
            Block("Sky", background, Vector2.zero, new Vector2(1430.0f, 740.0f), sky);
            Color ground = morning ? new Color32(142, 164, 189, 255) : new Color32(50, 63, 104, 255);
            Block("Snow", background, new Vector2(0.0f, -214.0f), new Vector2(1430.0f, 345.0f), ground);

            for (int i = 0; i < 13; i++)
            {
                float x = -700 + i * 112;
                float height = 240 + (i * 71) % 170;
                Color spruce = Color.Lerp(Ink, ground, 0.18f + (i % 3) * 0.17f);
                Block("Trunk", background, new Vector2(x, 35.0f), new Vector2(19, height), spruce);
                for (int tier = 0; tier < 3; tier++)
                {
                    Shape("Bough", background, new Vector2(x, 12.0f + height * 0.5f - tier * 67), new Vector2(57 + tier * 31, 57 + tier * 31), spruce, 45.0f);
                }
            }

            // This snow band sits in the foreground so it moves with the scene objects rather than
            // the distant trees.
            Block("ClearingSnow", foreground, new Vector2(0.0f, -224.0f), new Vector2(1500.0f, 270.0f), ground);
        }

        void BuildCamp()
        {
            if (paintedCamp)
            {
                if (HasLayeredCamp)
                {
                    Picture("Forest and path", background, Vector2.zero, new Vector2(1344.0f, 756.0f), forestArt);
                    Picture("Backpack", foreground, new Vector2(451.0f, 121.0f), new Vector2(352.0f, 282.0f), backpackArt);
                    RawImage duckImage = Picture("Duck", foreground, new Vector2(520.0f, 108.0f), new Vector2(58.0f, 72.0f), duckArt);
                    // The uvRect crop and the top pivot let AnimateFire swing the duck from its
                    // top.
                    duckImage.uvRect = new Rect(0.2f, 0.08f, 0.59f, 0.83f);
                    duck = duckImage.rectTransform;
                    duck.pivot = new Vector2(0.5f, 0.96f);
                    Picture("Field notebook", foreground, new Vector2(340.0f, -176.0f), new Vector2(568.0f, 307.0f), bookArt);
                    Picture("Firewood and stones", foreground, new Vector2(-395.0f, -124.0f), new Vector2(395.0f, 247.0f), firepitArt);
                }
                else
                {
                    Picture("Painted campsite", foreground, Vector2.zero, new Vector2(1376.0f, 774.0f), campPlate);
                    // On the single plate the duck is an invisible Hotspot over the painting, so
                    // AnimateFire does not rotate it.
                    duck = Hotspot("Duck", new Vector2(574.0f, 97.0f), new Vector2(74.0f, 79.0f));
                }

                campLight = Picture("Firelight", foreground, new Vector2(-390.0f, -128.0f), new Vector2(870.0f, 490.0f), lightFalloff);
                fire = Hotspot("Fire", new Vector2(-390.0f, -67.0f), new Vector2(201.0f, 208.0f));
                RawImage flame = Picture("Flame", fire, new Vector2(-7.0f, -70.0f), new Vector2(128.0f, 216.0f), flameArt);
                flame.uvRect = new Rect(0.24f, 0.087f, 0.5f, 0.83f);
                flameTransform = flame.rectTransform;
                // A bottom pivot makes the flame grow and bend from its base when AnimateFire
                // scales and rotates it.
                flameTransform.pivot = new Vector2(0.5f, 0.04f);

                sparks = new Image[13];
                for (int i = 0; i < sparks.Length; i++) sparks[i] = Shape("Spark", fire, Vector2.zero, new Vector2(3, 7), Amber, -18.0f);

                // With the layered art, the trail button rides the background so it moves with the
                // forest path it labels.
                RectTransform trailParent = HasLayeredCamp ? background : foreground;
                trail = ButtonShape("К опушке  →", trailParent, new Vector2(181.0f, 154.0f), new Vector2(184.0f, 45.0f), new Color32(18, 22, 42, 219), Paper);
                RawImage mittenImage = Picture("Mitten", foreground, Vector2.zero, new Vector2(247.0f, 455.0f), mittenArt);
                mitten = mittenImage.rectTransform;
                // The pivot and tilt place the mitten's grip where PositionNote puts it, 13 units
                // above the cursor.
                mitten.pivot = new Vector2(0.28f, 0.99f);
                mitten.localRotation = Quaternion.Euler(0.0f, 0.0f, 19.0f);
            }
            else
            {
                campLight = Picture("Firelight", foreground, new Vector2(-305.0f, -150.0f), new Vector2(225.0f, 110.0f), lightFalloff);
                fire = Hotspot("Fire", new Vector2(-305.0f, -77.0f), new Vector2(218.0f, 202.0f));
                Shape("Log", fire, new Vector2(0.0f, -70.0f), new Vector2(165.0f, 30.0f), new Color32(76, 49, 44, 255), 12.0f);
                Shape("Log", fire, new Vector2(0.0f, -70.0f), new Vector2(165.0f, 30.0f), new Color32(92, 58, 43, 255), -14.0f);
                flameTransform = Shape("Flame", fire, new Vector2(0.0f, -12.0f), new Vector2(88.0f, 88.0f), Amber, 45.0f).rectTransform;

                Block("Backpack", foreground, new Vector2(280.0f, 38.0f), new Vector2(235.0f, 132.0f), new Color32(89, 86, 61, 255));
                duck = ButtonShape("Уточка", foreground, new Vector2(375.0f, 16.0f), new Vector2(85.0f, 46.0f), Amber, Ink);
                Block("Book", foreground, new Vector2(210.0f, -120.0f), new Vector2(400.0f, 198.0f), new Color32(90, 63, 58, 255));
                trail = ButtonShape("К опушке  →", foreground, new Vector2(460.0f, 110.0f), new Vector2(214.0f, 55.0f), Ink, Paper);
                mitten = Block("Mitten", foreground, Vector2.zero, new Vector2(51.0f, 76.0f), new Color32(51, 91, 105, 255));
            }

            // A new note layer is built on each visit; RenderNote uses burned, so lines burned
            // earlier stay gone.
            note = Layer("Note", foreground);
            mitten.gameObject.SetActive(false);
            RenderNote();
            PlaceNoteAtRest();
            kindle = ButtonShape("Подбросить ветку", foreground, new Vector2(paintedCamp ? -350.0f : -308.0f, -218.0f), new Vector2(222.0f, 43.0f), Amber, Ink);
            // The kindle button shows only while a branch is held, and ClickCamp hides it when the
            // branch is fed.
            kindle.gameObject.SetActive(hasBranch);

            if (HasLayeredCamp && boughArt != null)
            {
                nearBoughs = Layer("Near spruce branches", scene);
                Picture("Left bough", nearBoughs, new Vector2(-607.0f, -319.0f), new Vector2(310.0f, 178.0f), boughArt);
                // A UV rect with width -1 mirrors the same bough texture horizontally for the
                // right side.
                Picture("Right bough", nearBoughs, new Vector2(651.0f, -328.0f), new Vector2(240.0f, 147.0f), boughArt).uvRect = new Rect(1.0f, 0.0f, -1.0f, 1.0f);
            }
        }

        /// <summary>
        /// Children are destroyed and rebuilt from burned. Destroy is deferred, so iterating the
        /// transform while destroying is fine.
        /// </summary>
        void RenderNote()
        {
            foreach (Transform child in note)
            {
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }

            int visibleLines = NoteLines.Length - burned;
            // Three lines give height 130. With no lines the height uses one line, 58, but the
            // note is hidden anyway.
            float height = Mathf.Max(1, visibleLines) * LineHeight + 22.0f;
            note.sizeDelta = new Vector2(PaperWidth, height);
            note.gameObject.SetActive(visibleLines > 0);
            Block("Paper", note, Vector2.zero, note.sizeDelta, new Color32(236, 211, 167, 255));
            for (int i = 0; i < visibleLines; i++)
            {
                // Lines are centred vertically: with three lines, they sit at y = 36, 0 and -36.
                Label("NoteLine", note, NoteLines[i], 21, new Vector2(0.0f, (visibleLines - 1) * LineHeight * 0.5f - i * LineHeight), new Vector2(290.0f, LineHeight), new Color32(58, 43, 37, 255)).fontStyle = FontStyle.Italic;
            }

            Vector2 edgePosition = new Vector2(0.0f, -height * 0.5f + 3.0f);
            Vector2 edgeSize = new Vector2(PaperWidth, 14.0f);
            // The charEdge and scorch fields are reassigned on every render, so they always refer
            // to the current note's edge images.
            charEdge = Picture("Charred edge", note, edgePosition, edgeSize, paperEdges[0]);
            charEdge.enabled = burned > 0;
            scorch = Picture("Glowing embers", note, edgePosition, edgeSize, paperEdges[1]);
            scorch.enabled = false;
        }

        void BuildClearing()
        {
            if (clearingWithBranch != null)
            {
                // Once the branch has been taken or used, the trail art without it is shown where
                // available.
                Texture2D art = (hasBranch || branchUsed) && clearingWithoutBranch != null ? clearingWithoutBranch : clearingWithBranch;
                clearingView = Picture("Snowy trail", foreground, Vector2.zero, new Vector2(1376.0f, 774.0f), art);
                back = Hotspot("Distant fire", new Vector2(-436.0f, 22.0f), new Vector2(202.0f, 181.0f));
                ButtonShape("←  К костру", back, new Vector2(0.0f, -65.0f), new Vector2(170.0f, 39.0f), new Color32(18, 22, 42, 205), Paper);
                branch = Hotspot("Dry branch", new Vector2(323.0f, -170.0f), new Vector2(296.0f, 134.0f));
                ButtonShape("Подобрать ветку", branch, new Vector2(0.0f, -53.0f), new Vector2(206.0f, 39.0f), new Color32(18, 22, 42, 205), Paper);
            }
            else
            {
                Block("DistantLight", foreground, new Vector2(-433.0f, 28.0f), new Vector2(33.0f, 26.0f), Amber);
                back = ButtonShape("←  К костру", foreground, new Vector2(-432.0f, -35.0f), new Vector2(212.0f, 53.0f), Ink, Paper);
                branch = ButtonShape("Подобрать ветку", foreground, new Vector2(230.0f, -158.0f), new Vector2(250.0f, 60.0f), Paper, Ink);
            }
            // A taken branch stays hidden on later visits, and Hit ignores it because it is
            // inactive.
            branch.gameObject.SetActive(!hasBranch && !branchUsed);
        }

        /// <summary>
        /// If lines remain, a copy of the note is shown at dawn; if all were burned, ash text
        /// appears instead.
        /// </summary>
        void BuildRiver()
        {
            if (riverArt != null)
            {
                Picture("Creek at dawn", foreground, Vector2.zero, new Vector2(1376.0f, 774.0f), riverArt);
            }
            else
            {
                Shape("Stream", foreground, new Vector2(84.0f, -160.0f), new Vector2(135.0f, 420.0f), new Color32(70, 108, 149, 255), -23.0f);
            }
            left = ButtonShape("Вдоль левого берега", foreground, new Vector2(-385.0f, -101.0f), new Vector2(285.0f, 53.0f), Ink, Paper);
            right = ButtonShape("Через мостик", foreground, new Vector2(327.0f, -28.0f), new Vector2(224.0f, 53.0f), Ink, Paper);
            if (burned < NoteLines.Length)
            {
                note = Layer("Saved note", foreground);
                RenderNote();
                note.anchoredPosition = new Vector2(0.0f, -233.0f);
                note.localRotation = Quaternion.Euler(0.0f, 0.0f, 3.0f);
            }
            else
            {
                Label("Ashes", foreground, "От записки остался пепел.", 22, new Vector2(0.0f, -232.0f), new Vector2(410.0f, 42.0f), Paper);
            }
        }

        void Ending(string heading, string description)
        {
            // Show has already set view, so the dark overlay only covers the forest behind the
            // Extinguished ending.
            if (view == View.Extinguished) Block("Dark", foreground, Vector2.zero, new Vector2(1440.0f, 740.0f), new Color32(12, 15, 28, 225));

            if (view == View.Cabin && cabinArt != null)
            {
                Picture("Forester cabin", foreground, Vector2.zero, new Vector2(1280.0f, 720.0f), cabinArt);
            }
            else if (view == View.Bridge && riverArt != null)
            {
                Picture("Snowbound bridge", foreground, Vector2.zero, new Vector2(1280.0f, 720.0f), riverArt);
            }
            else if (view == View.Cabin)
            {
                Block("Cabin", foreground, new Vector2(0.0f, 24.0f), new Vector2(212.0f, 126.0f), new Color32(89, 63, 57, 255));
                Shape("Roof", foreground, new Vector2(0.0f, 92.0f), new Vector2(140, 140), Ink, 45.0f);
                Block("Window", foreground, new Vector2(46.0f, 31.0f), new Vector2(47, 49), Amber);
            }

            Label("Ending", foreground, heading, 42, new Vector2(0.0f, 195.0f), new Vector2(1020.0f, 68.0f), Paper);
            Label("Description", foreground, description, 25, new Vector2(0.0f, -130.0f), new Vector2(980.0f, 65.0f), Paper);
        }

        /// <summary>
        /// Brightness saturates at heat 65. At heat 32.5, coal is 0.5 and the flame scale is 0.575,
        /// plus up to ±0.075 flutter and up to 0.216 from a fresh flare.
        /// </summary>
        void AnimateFire()
        {
            float t = Time.unscaledTime;
            float coal = Mathf.Clamp01(heat / 65.0f);
            float flutter = Mathf.Sin(t * 16.0f) * 0.05f + Mathf.Sin(t * 27.0f) * 0.025f;
            float scale = 0.15f + coal * 0.85f + flutter + flare * 0.48f;
            float bend = (warningPlayed ? 24.0f : 5.0f) + Mathf.Sin(t * 10.0f) * 4.0f;
            // During a gust warning, the flame leans harder and squashes to 79% of its height.
            flameTransform.localScale = new Vector3(scale, scale * (warningPlayed ? 0.79f : 1.0f), 1.0f);
            // The flat flame is a square rotated 45 degrees, so its bend is added to that base
            // angle.
            flameTransform.localRotation = Quaternion.Euler(0.0f, 0.0f, paintedCamp ? bend : 45.0f + bend);
            campLight.color = new Color(1.0f, 0.58f, 0.32f, 0.06f + coal * 0.31f + flutter + flare * 0.28f);
            if (!paintedCamp || HasLayeredCamp)
            {
                duck.localRotation = Quaternion.Euler(0.0f, 0.0f, Mathf.Sin(t * (warningPlayed ? 17.0f : 2.5f)) * (warningPlayed ? 13.0f : 2.0f));
            }

            if (!paintedCamp) return;

            for (int i = 0; i < sparks.Length; i++)
            {
                // Each spark cycles through an age of 0..1 at one of three speeds, offset by its
                // index so the sparks do not rise together.
                float age = Mathf.Repeat(t * (0.46f + (i % 3) * 0.13f) + i * 0.38197f, 1.0f);
                float x = Mathf.Sin(i * 4.2f + age * 4.0f) * (10.0f + age * 34.0f) - age * (warningPlayed ? 120.0f : 42.0f);
                sparks[i].rectTransform.anchoredPosition = new Vector2(x, -33.0f + age * (90.0f + coal * 170.0f));
                // The sine makes each spark fade in and out over its life, and coal scales it so
                // sparks disappear as heat falls.
                sparks[i].color = new Color(1.0f, 0.61f, 0.28f, Mathf.Sin(age * Mathf.PI) * coal);
            }
        }

        void RefreshHud()
        {
            // Ending views clear the title, while River gets its own heading.
            title.text = view >= View.River ? (view == View.River ? "РАССВЕТ" : "") : "КОСТЁР ЕСТ СЛОВА";
            heatText.gameObject.SetActive(view <= View.Clearing);
            // Values round up, so heat 0.2 shows as 1 and dawn never reads 0 while any time
            // remains.
            heatText.text = string.Format("Тепло {0}    ·    Рассвет {1} с", Mathf.CeilToInt(heat),
                Mathf.CeilToInt(Mathf.Max(0.0f, NightDuration - elapsed)));
            heatFill.sizeDelta = new Vector2(210.0f * heat / 100.0f, 7.0f);
            // Message priority: the walking text first, then a recent notice, then the gust
            // warning during night views.
            message.text = travel > 0.0f ? "Снег хрустит под ногами…" : feedback > 0.0f ? notice :
                (warningPlayed && view <= View.Clearing) ? "Уточка стучит о пряжку. Скоро порыв." : "";

            if (!started) help.text = "Кликни, чтобы начать ночь";
            else if (view >= View.Cabin) help.text = "Кликни, чтобы сыграть ещё раз";
            else if (view == View.River) help.text = "Выбери дорогу к домику";
            else if (view == View.Clearing) help.text = "Возьми сухую ветку и вернись на свет";
            else help.text = dragging ? "Держи край листа у огня. Отведи руку, чтобы спасти текст." :
                "Зажми ЛКМ на записке и поднеси её к огню. На опушке есть ветка.";
        }

        /// <summary>
        /// The frame-local cursor goes to world space, then to screen space with the null overlay
        /// camera, and is tested against the item's own rectangle, so rotated or nested targets
        /// work. Inactive items never register a hit.
        /// </summary>
        bool Hit(RectTransform item, Vector2 cursor)
        {
            if (!item.gameObject.activeInHierarchy) return false;
            Vector2 screen = RectTransformUtility.WorldToScreenPoint(null, frame.TransformPoint(cursor));
            return RectTransformUtility.RectangleContainsScreenPoint(item, screen);
        }

        static RectTransform Layer(string name, RectTransform parent)
        {
            var item = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            // Every element starts centred on its parent at 1280x720; callers override the size
            // where needed.
            item.SetParent(parent, false); item.pivot = new Vector2(0.5f, 0.5f); item.anchorMin = item.anchorMax = new Vector2(0.5f, 0.5f); item.sizeDelta = new Vector2(1280, 720);
            return item;
        }

        static Image Shape(string name, RectTransform parent, Vector2 position, Vector2 size, Color color, float angle)
        {
            RectTransform item = Layer(name, parent);
            item.anchoredPosition = position;
            item.sizeDelta = size;
            item.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);
            Image shape = item.gameObject.AddComponent<Image>();
            shape.color = color;
            // Graphics ignore raycasts because all input goes through Hit rather than the event
            // system.
            shape.raycastTarget = false;
            return shape;
        }

        static RectTransform Block(string name, RectTransform parent, Vector2 position, Vector2 size, Color color)
        {
            return Shape(name, parent, position, size, color, 0.0f).rectTransform;
        }

        RectTransform ButtonShape(string text, RectTransform parent, Vector2 position, Vector2 size, Color color, Color lettering)
        {
            RectTransform button = Block(text, parent, position, size, color);
            // The button's object name is its own label text.
            Label("Label", button, text, 22, Vector2.zero, size, lettering);
            return button;
        }

        /// <summary>
        /// Text is centred in the given bounds and uses the font loaded in Awake, so Labels can
        /// only be made after Awake sets it.
        /// </summary>
        Text Label(string name, RectTransform parent, string value, int size, Vector2 position, Vector2 bounds, Color color)
        {
            RectTransform item = Layer(name, parent);
            item.anchoredPosition = position;
            item.sizeDelta = bounds;
            var text = item.gameObject.AddComponent<Text>();
            text.font = font;
            text.text = value;
            text.fontSize = size;
            text.alignment = TextAnchor.MiddleCenter;
            text.color = color;
            text.raycastTarget = false;
            // Only light text gets a drop shadow.
            if (color != Ink && color.r > 0.5f)
            {
                var shadow = item.gameObject.AddComponent<Shadow>();
                shadow.effectColor = new Color(0.02f, 0.03f, 0.07f, 0.85f);
                shadow.effectDistance = new Vector2(1.0f, -2.0f);
            }
            return text;
        }

        RectTransform Hotspot(string name, Vector2 position, Vector2 size)
        {
            // Hotspots are always children of foreground and have no graphic of their own; only
            // Hit and any child pictures use them.
            RectTransform item = Layer(name, foreground);
            item.anchoredPosition = position;
            item.sizeDelta = size;
            return item;
        }

        static RawImage Picture(string name, RectTransform parent, Vector2 position, Vector2 size, Texture2D texture)
        {
            RectTransform item = Layer(name, parent);
            item.anchoredPosition = position;
            item.sizeDelta = size;
            RawImage picture = item.gameObject.AddComponent<RawImage>();
            picture.texture = texture;
            picture.raycastTarget = false;
            return picture;
        }

        /// <summary>
        /// Builds a square radial glow: alpha falls as the square of the distance from the centre,
        /// which is 255 in the middle and 0 at the edges and corners. Apply with
        /// makeNoLongerReadable frees the CPU pixel copy.
        /// </summary>
        static Texture2D MakeLightFalloff()
        {
            var texture = new Texture2D(128, 128, TextureFormat.RGBA32, false);
            texture.name = "Firelight falloff";
            texture.wrapMode = TextureWrapMode.Clamp;
            var pixels = new Color32[128 * 128];
            for (int y = 0; y < 128; y++)
            {
                for (int x = 0; x < 128; x++)
                {
                    float distance = new Vector2(x / 63.5f - 1.0f, y / 63.5f - 1.0f).magnitude;
                    float glow = Mathf.Clamp01(1.0f - distance);
                    pixels[y * 128 + x] = new Color32(255, 255, 255, (byte)(glow * glow * 255.0f));
                }
            }
            texture.SetPixels32(pixels);
            texture.Apply(false, true);
            return texture;
        }

        static Texture2D MakePaperEdge(bool embers)
        {
            var texture = new Texture2D(320, 16, TextureFormat.RGBA32, false);
            texture.name = embers ? "Ember edge" : "Char edge";
            texture.wrapMode = TextureWrapMode.Clamp;
            var pixels = new Color32[320 * 16];
            for (int x = 0; x < 320; x++)
            {
                // Each column gets a wavy line at a height of 5 ± 3.1 pixels.
                float edge = 5.0f + Mathf.Sin(x * 0.18f) * 1.7f + Mathf.Sin(x * 0.64f) * 1.4f;
                for (int y = 0; y < 16; y++)
                {
                    float offset = y - edge;
                    // Embers form a band 2.4 pixels on each side of the line. Char fades in within
                    // 1 pixel below the line and out over 8 pixels above it, so offset 4 gives
                    // alpha 0.5 and offset -1 gives 0.
                    float alpha = embers
                        ? Mathf.Clamp01(1.0f - Mathf.Abs(offset) / 2.4f)
                        : Mathf.Clamp01(1.0f + offset) * Mathf.Clamp01(1.0f - offset / 8.0f);
                    pixels[y * 320 + x] = embers
                        ? new Color32(255, (byte)(103.0f + Mathf.Sin(x * 0.91f) * 30.0f), 32, (byte)(alpha * 255.0f))
                        : new Color32(57, 28, 25, (byte)(alpha * 255.0f));
                }
            }
            texture.SetPixels32(pixels);
            texture.Apply(false, true);
            return texture;
        }

        /// <summary>
        /// Mono 22050 Hz clips, so 0.9 s gives 19845 samples and 0.16 s gives 3528. Fixed seeds
        /// make the clips identical on every run.
        /// </summary>
        static AudioClip MakeSound(string name, float seconds, bool gust)
        {
            int sampleCount = Mathf.RoundToInt(22050.0f * seconds);
            float[] samples = new float[sampleCount];
            var noise = new System.Random(gust ? 25 : 41);
            float filtered = 0.0f;
            for (int i = 0; i < samples.Length; i++)
            {
                float time = i / 22050.0f;
                // Lerping toward fresh noise acts as a low-pass filter; 0.06 gives a smooth
                // whoosh, and 0.6 keeps a sharper click.
                filtered = Mathf.Lerp(filtered, (float)(noise.NextDouble() * 2.0 - 1.0), gust ? 0.06f : 0.6f);
                // The gust swells and fades over a half-sine envelope. The tap adds a tone of
                // about 302 Hz and decays at a rate of 36 per second.
                samples[i] = gust
                    ? filtered * Mathf.Sin(Mathf.PI * time / seconds) * 0.65f
                    : (filtered + Mathf.Sin(time * 1900.0f) * 0.3f) * Mathf.Exp(-time * 36.0f) * 0.35f;
            }

            AudioClip clip = AudioClip.Create(name, samples.Length, 1, 22050, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
