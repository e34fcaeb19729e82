/*
 * Runs a complete night-camp game inside a Unity UI canvas. Awake builds the canvas, the layered
 * scene, the labels and the audio sources, and then ResetRun sets up a fresh run. Each frame,
 * Update reads the keyboard and mouse and sends control to one mode: the menu, an ending, the
 * hunger cutaway, the open instructions or map, or free play. In free play the order is walking,
 * camera, interaction, throws, then the night simulation of heat, wind, fire attacks, map burning
 * and fuel respawn. Refresh then redraws the HUD and scene from the shared fields, which the
 * drawing helpers also read.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using System;

namespace QuaneVel
{
    /// <summary>The complete playable camp prototype.</summary>
    public sealed class NightCamp : MonoBehaviour
    {
        /// <summary>
        /// Clock counts up from lighting to Duration; when Heat first falls to WarningHeat or
        /// below, the duck alert plays.
        /// </summary>
        internal const float WarningHeat = 45f, Duration = 300f; // Five-minute night
        internal const int MapSize = 3; // Route map fragments
        /// <summary>
        /// Clock time at which each consumed fuel item reappears at its spot; 0 means nothing is
        /// scheduled for that index.
        /// </summary>
        private readonly float[] respawnAt = new float[Spots.Length];
        /// <summary>
        /// Each reveal rises from 0 to 1 once its passage opens, measured in TimePassed from the
        /// moment it was cleared.
        /// </summary>
        internal float WestReveal => Opening(Lit, westClearedAt);
        internal float ForestReveal => Opening(ForestCleared, forestClearedAt);
        internal float RiverReveal => Opening(RiverCleared, riverClearedAt);
        /// <summary>
        /// SmoothStep over PassageAnimationTime: 0.425 s after clearing gives SmoothStep(0, 1, 0.5)
        /// = 0.5, and after 0.85 s the reveal stays at 1.
        /// </summary>
        private float Opening(bool open, float start) => open ? Mathf.SmoothStep(0, 1, (TimePassed - start) / PassageAnimationTime) : 0;
        /// <summary>
        /// A firefly appears only after its passage has almost finished opening and its Clock time
        /// has come, and it hides once caught; HasForestLight stays true, so it never returns.
        /// </summary>
        internal bool ForestFireflyVisible => WestReveal >= .98f && Clock >= ForestLightTime && !HasForestLight;
        internal bool RiverFireflyVisible => ForestReveal >= .98f && Clock >= RiverLightTime && !HasRiverLight;
        /// <summary>
        /// Opening stages in order: 0 before lighting, 1 after lighting, 2 once the forest lantern
        /// is lit, 3 once the river lantern is lit.
        /// </summary>
        internal int Progress => RiverCleared ? 3 : ForestCleared ? 2 : Lit ? 1 : 0;
        internal float CameraX { get; private set; }
        internal int CurrentArea => AreaAt(Player.x);
        /// <summary>
        /// Splits the world into areas by x: below 235 is 1, up to 1000 is 0 (the camp), up to the
        /// bridge at 1640 is 2, beyond it is 3. For example, the branch spot at x -124 falls in
        /// area 1 and the spot at x 1780 in area 3.
        /// </summary>
        internal static int AreaAt(float x) => x < WestEdge ? 1 : x < EastEdge ? 0 : x < BridgeX ? 2 : 3;
        /// <summary>
        /// On the trail's stream stretch, these two bands of y (231±23 and 426±23) are the only
        /// places where the stream can be crossed.
        /// </summary>
        internal static bool TrailCrossing(float y) => Mathf.Abs(y - 231f) <= 23f ||
            Mathf.Abs(y - 426f) <= 23f;
        /// <summary>
        /// The camera x is clamped to WorldLeft..EastEdge, so the view can reach at most 1000 +
        /// ViewWidth = 2200, which matches WorldRight.
        /// </summary>
        internal const float WorldLeft = -680, WorldRight = 2200, BridgeX = 1640, ViewWidth = 1200;
        internal const float WestEdge = 235, EastEdge = 1000;
        /// <summary>
        /// The y of each passage; the bridge can only be crossed within BridgeGap of BridgePassY.
        /// </summary>
        internal const float WestPassY = 331, EastPassY = 292, BridgePassY = 339, BridgeGap = 43f;
        internal const float PassageAnimationTime = .85f, TrailStreamCenter = 705f;
        /// <summary>
        /// TimePassed values recorded when each passage opened, used by Opening for the reveal
        /// animation.
        /// </summary>
        private float westClearedAt, forestClearedAt, riverClearedAt;
        internal bool HasForestLight, ForestCleared, HasRiverLight, RiverCleared;

        /// <summary>
        /// Clock seconds at which each firefly may appear, and the spacing between the fire's
        /// reaches for the map.
        /// </summary>
        private const float ForestLightTime = 20, RiverLightTime = 80, AttackInterval = 10;
        private const float EarlyWindInterval = 15, LateWindInterval = 12; // Every 12 s from 2:30 to 5:00
        /// <summary>
        /// Heat above VulnerableHeat makes an attack short and weak; each gust takes WindHeatLoss
        /// off Heat.
        /// </summary>
        private const float OverfeedDuration = 1.2f, VulnerableHeat = 58f, WindHeatLoss = 15f;
        internal static readonly Vector2 Fire = new(585, 338), Map = new(720, 372), Tent = new(427, 396), Duck = new(478, 320);
        /// <summary>
        /// The index of each spot is its item id, and the same id indexes Names, Fuel, FuelRespawn,
        /// ItemPositions, Collected and respawnAt.
        /// </summary>
        internal static readonly Vector2[] Spots =
        {
            new(515, 264), new(450, 247), new(672, 262), new(467, 490), new(-124, 325),
            new(1250, 458), new(1450, 314), new(1780, 239), new(509, 390), new(745, 482),
            new(-447, 433), new(1914, 420), new(2015, 283)
        }; // 0 matches, 1 instructions, 2 wood chips, 3 paper, 4 branch, 5 pinecones, 6 dry wood
        /// <summary>
        /// Item ids with special handling: pinecones get the longest throw, and the mug bounces off
        /// the fire.
        /// </summary>
        internal const int Pinecones = 5, Mug = 8;
        private const int DryLogs = 6, HeavyLog = 11;
        /// <summary>
        /// Action ids are negative so they never collide with an item index in Nearby.
        /// </summary>
        private const int FireAction = -2, MapAction = -3, TrailAction = -4, ForestLightAction = -5, ForestLanternAction = -6;
        private const int RiverLightAction = -7, RiverLanternAction = -8, BackpackAction = -9;
        /// <summary>
        /// Setup steps in the order they must be done: take the instructions, then the backpack,
        /// then the matches, then light the fire.
        /// </summary>
        private string CampGoal => tookInstructions
            ? (HasBackpack ? (matches ? "Разожги костёр" : "Возьми спички") : "Надень рюкзак")
            : "Забери инструкцию";
        /// <summary>
        /// Player, thrown item (Flight) and throw landing point (Target), all in world coordinates.
        /// </summary>
        internal Vector2 Player, Flight, Target;
        /// <summary>
        /// Carried and FlightItem hold an item id or -1; Areas is a bit mask of visited areas,
        /// starting with bit 0 (the camp).
        /// </summary>
        internal int Carried, FlightItem, Nearby, Areas;
        internal bool Lit, Dawn, Moving, Reading;
        internal const int TrailStretches = 3;
        internal int Ending, MapParts; // 0 camp, 1 zero heat, 2 burned map, 3 home
        internal int TrailStage, TrailStretch; // -1 camp, otherwise the trail stage
        internal bool MapInHand, StudyingMap;
        /// <summary>
        /// Heat runs from 0 to 100, Reach from 0 to 1 for how far the fire's arm extends, and Flash
        /// is a short countdown started when a thrown item hits the fire.
        /// </summary>
        internal float Heat, Reach, Clock, TimePassed, Flash;

        /// <summary>
        /// +1 faces right and -1 faces left; it is set by walking input or by the throw aim.
        /// </summary>
        internal float Direction = 1f;
        float flightTime;
        internal float MapBurn;
        /// <summary>
        /// MapBurn is contact time with the map, and each BurnInterval of it destroys one fragment.
        /// </summary>
        internal const float BurnInterval = 2.5f;
        /// <summary>
        /// The arm takes 3.2 s to reach the map. A well-fed fire then stays in contact only 0.7 s
        /// and burns at 0.3 the normal rate.
        /// </summary>
        private const float AttackReachTime = 3.2f, FedContactTime = .7f, FedBurnRate = .3f;
        const float ThrowWindup = .09f;
        float releaseReach;
        float nextAttack, nextWind;
        float attackTime, overfeedTime;
        float noticeTime;
        internal float Wind { get; private set; }
        bool matches, warned, tookInstructions;
        string notice;
        /// <summary>
        /// Current world positions of items. They start as copies of Spots, but thrown items land
        /// elsewhere and respawned ones are nudged to free ground.
        /// </summary>
        internal readonly Vector2[] ItemPositions = new Vector2[Spots.Length];
        /// <summary>
        /// True while an item is gone from the ground: carried, in flight, or consumed by the fire.
        /// </summary>
        internal readonly bool[] Collected = new bool[Spots.Length];
        NightCampDrawing drawing, fog, hud;
        NightForestLayers forest;
        CampIllustrations illustrations;
        Text header, windLabel, feedback, page, route, progressLabel, mapTitle, areaLabel;
        RawImage hudMap, creekArt, windArt;
        RectTransform routeMap;
        readonly RawImage[] routeFragments = new RawImage[MapSize];
        float routeMapOpenedAt;
        const float PageTurnDuration = .34f;
        RectTransform frame, worldViewport, instructionCloseup, instructionLeaf;
        Text instructionHeading, instructionBody, instructionControls, prevPageArrow, nextPageArrow;
        Image pageShade;
        int instructionPage, nextInstructionPage, hoveredPageArrow;
        float pageTurnRemaining;
        AudioSource sound, dialogue, footsteps, overfeedVoice, ambience, menuMusic, duckVoice, uiHover;
        NightCampMenu menu;
        TrailWolf trailWolf;
        bool wolfEncounterTriggered;
        AudioClip duckLine, fireLine;
        const float FootstepVolume = .46f, AmbienceVolume = .24f, MenuMusicVolume = .22f;
        internal float DuckAlert { get; private set; }
        float shotZoom = 1;
        private float hungerCutaway;
        private const float QuackSilence = .13f, QuackVolume = .9f;
        AudioClip swallow, pageTurnSound, fireflyChime, windGust, itemPickup, stoneBounce, wolfGrowl;
        Font hudFont, hudBold, handwriting;
        Vector2 launch;
        internal bool MugBouncing { get; private set; }
        /// <summary>
        /// During the first ThrowWindup seconds of a throw the hand winds up; a bounce has no
        /// windup.
        /// </summary>
        internal bool WindingThrow => FlightItem >= 0 && !MugBouncing && flightTime < ThrowWindup;
        /// <summary>
        /// Arm pose: during windup it goes from 0 down to -1, then jumps to 1 and eases back to 0
        /// over 0.19 s; it is 0 when nothing is thrown.
        /// </summary>
        internal float ThrowPose => FlightItem < 0 || MugBouncing ? 0 : WindingThrow ? -Mathf.Clamp01(flightTime / ThrowWindup) : 1 - Mathf.Clamp01((flightTime - ThrowWindup) / .19f);
        /// <summary>
        /// A normal flight covers 0.33 s after the 0.09 s windup, so the item lands 0.42 s after
        /// release; a mug bounce covers BounceDuration with no windup.
        /// </summary>
        internal float FlightProgress => MugBouncing ? Mathf.Clamp01(flightTime / BounceDuration) : Mathf.Clamp01((flightTime - ThrowWindup) / .33f);
        /// <summary>
        /// Height of the arc, peaking halfway (42 for a throw, 25 for a bounce).
        /// </summary>
        internal float FlightLift => (MugBouncing ? 25f : 42f) * Mathf.Sin(Mathf.PI * FlightProgress);
        /// <summary>
        /// Holds the contact pose after a hit: Flash starts at 0.6, so the held reach stays full at
        /// first and fades to 0 as Flash goes from 0.6 to 0.28 (0.32 s).
        /// </summary>
        internal float ArmReach => Mathf.Max(Reach, releaseReach * Mathf.Clamp01((Flash - .28f) / .32f));
        /// <summary>
        /// The duck's cue lasts until the quack clip ends, less its silent lead-in, and never less
        /// than 0.55 s.
        /// </summary>
        private float DuckCueTime => Mathf.Max(.55f, duckVoice.clip ? duckVoice.clip.length - QuackSilence : 0);
        internal bool InTrail => TrailStage >= 0;
        internal bool ShowMinimap => !InTrail && Ending != 3;
        /// <summary>
        /// The fire's overfed swelling eases to full in the first 0.32 s of the overfeed.
        /// </summary>
        internal float OverfeedGrowth => overfeedTime > 0 ? Mathf.SmoothStep(0, 1, overfeedTime / .32f) : 0;
        /// <summary>
        /// Fuel value of what is carried; ids below 1 count as no fuel.
        /// </summary>
        internal float HeldFuel => Carried < 1 ? 0 : Fuel[Carried];
        /// <summary>
        /// For example, Heat 90 while holding dry wood (24) gives 114 &gt; 100, so throwing it
        /// would overfeed.
        /// </summary>
        internal bool WouldOverfeed => HeldFuel > 0 && Heat + HeldFuel > 100;
        /// <summary>
        /// True while lit night play continues and another gust falls before dawn.
        /// </summary>
        internal bool WindScheduled => Lit && !Dawn && Ending == 0 && nextWind < Duration;
        /// <summary>
        /// Rounded up, so 2.1 s until the gust shows as 3.
        /// </summary>
        internal int SecondsToWind => Mathf.Max(0, Mathf.CeilToInt(nextWind - Clock));
        /// <summary>
        /// The area whose fragment is at risk is MapParts, the one BurnMapPart removes next; -1
        /// when no attack or overfeed is running.
        /// </summary>
        internal int ThreatenedArea => Dawn || Ending != 0 || (attackTime <= 0 && overfeedTime <= 0) ? -1 : MapParts;
        internal static bool IsLog(int item) => item == DryLogs || item == HeavyLog;
        internal bool CarryingLog => IsLog(Carried);

        // Cutaway timeline: the duck's cue and line, then the fire's line, then the camera
        // returns to the player.
        internal static readonly Vector2 TrailStart = new(1480, 174);
        internal static readonly Vector2 ForestLight = new(-235, 356), ForestLantern = new(976, 292);
        internal static readonly Vector2 RiverLight = new(1320, 374), RiverLantern = new(1599, 339);
        /// <summary>
        /// Cutaway timeline: the duck's cue, then the duck line (at least 0.95 s), then the fire
        /// line (at least 1 s), then a 0.45 s return to the player.
        /// </summary>
        private float DuckShotTime => DuckCueTime + Mathf.Max(.95f, duckLine ? duckLine.length : 0);
        private float FireShotEnd => DuckShotTime + Mathf.Max(1, fireLine ? fireLine.length : 0);
        private float CutawayEnd => FireShotEnd + .45f;
        internal bool HungerCutawayActive => hungerCutaway > 0 && Ending == 0 && !Dawn;
        /// <summary>
        /// Phases are tested in order: while hungerCutaway is below DuckShotTime it is the duck
        /// shot, then the fire shot until FireShotEnd.
        /// </summary>
        private bool DuckShot => hungerCutaway < DuckShotTime;
        private bool FireShot => hungerCutaway < FireShotEnd;
        internal float DuckHudCloseup { get; private set; }
        internal Vector2 HungerFocus { get; private set; }
        internal bool HasBackpack { get; private set; }

        private static readonly string[] Names = { "Взять спички", "Читать инструкцию", "Взять щепки", "Взять бумагу", "Взять ветку", "Взять шишки", "Взять сухие дрова", "Взять кору", "Взять кружку", "Взять пустую банку", "Взять сучья", "Взять полено", "Взять смолистую ветку" };
        const float FeedRadius = 82;
        /// <summary>
        /// Heat added per item id when it lands in the fire; ids with 0 (mug, can) give no heat but
        /// still push the arm away.
        /// </summary>
        static readonly float[] Fuel = { 0, 12, 14, 9, 20, 14, 24, 15, 0, 0, 17, 26, 21 };
        /// <summary>
        /// Seconds after burning before the item reappears at its spot; 0 means a burned item is
        /// gone for the run.
        /// </summary>
        static readonly float[] FuelRespawn = { 0, 0, 24, 0, 25, 28, 32, 25, 0, 0, 30, 36, 31 };
        internal static readonly string[] AreaNames = { "Лагерь", "Опушка", "Берег ручья", "За ручьём" };
        internal static readonly Vector2 HomeDoor = new(1092, 385);
        /// <summary>
        /// The y of the correct exit on the last stretch of each of the three trail stages.
        /// </summary>
        internal static readonly float[] TrailTurns = { 420, 224, 398 };
        internal static readonly string[] MapHints = { "У расколотого камня — верхняя тропа.", "У ручья — нижняя тропа.", "За сосной иди к тёплому окну." };
        /// <summary>
        /// Pages of the instruction sheet, each a heading and a body; they are shown in the
        /// close-up or, without its art, as plain page text.
        /// </summary>
        private static readonly (string, string)[] Instructions =
        {
            ("ДОЖИВИ ДО РАССВЕТА", "Привет, странник! Если нашёл эту записку, оставайся у костра до утра. Сбереги огонь и карту: без неё домой не вернуться.\n\nЗабери этот лист, надень рюкзак с уточкой и подбери спички. Потом подойди к костру и разожги его. С этого момента до рассвета ровно пять минут."),
            ("ЧЕМ КОРМИТЬ ОГОНЬ", "WASD или стрелки — идти, Shift — бежать. Клавиша E — взять предмет или взаимодействовать. Левой кнопкой мыши можно бросить предмет, а возле костра его можно кинуть на E.\n\nВетки, шишки и поленья возвращают жар. Топливо со временем появляется снова. Уточка крякнет, когда жар упадёт до 45%. Если огонь погаснет, ты проиграешь."),
            ("БЕРЕГИ КАРТУ", "Каждые 10 секунд костёр тянется к карте. Даже сытый оставит подпалину, а голодный жжёт быстрее. Попади предметом в огонь, чтобы он отпустил лист. Подпалины остаются.\n\nСгорит фрагмент — в этой зоне пропадёт топливо. Сгорит вся карта — ты проиграешь."),
            ("ОПАСАЙСЯ ПЕРЕКОРМА", "Если бросок поднимет жар выше 100%, костёр вырастет и сожжёт один фрагмент. Отбить руку во время перекорма нельзя. Мигающий конец шкалы предупреждает о переборе.\n\nВетер отнимает 15 единиц жара. В первую половину ночи порывы идут каждые 15 секунд, а после 2:30 — каждые 12 секунд до рассвета."),
            ("СВЕТЛЯЧКИ И ДОРОГА ДОМОЙ", "После розжига откроется опушка слева. Поймай там светлячка и отнеси к фонарю справа от лагеря. Второго ищи у ручья и неси к фонарю у моста. Так рассеется туман.\n\nНа рассвете забери карту у костра и ищи тропу домой. Нажимай F на развилках, чтобы сверяться с уцелевшими подсказками. Доберись до двери дома.")
        };
        /// <summary>
        /// Lighting needs all three setup steps from CampGoal.
        /// </summary>
        private bool ReadyToLight => matches && HasBackpack && tookInstructions;
        /// <summary>
        /// Builds the whole UI tree in code, loads optional art and audio (each missing resource
        /// disables its feature), then starts a run and creates the menu that calls back into this
        /// class.
        /// </summary>
        private void Awake()
        {
            // A fixed 16:9 playfield stays readable on every screen instead of revealing hidden UI.
            Canvas canvas = new GameObject("Prototype Canvas", typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler)).GetComponent<Canvas>();
            canvas.transform.SetParent(transform, false);
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            CanvasScaler scaler = canvas.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            scaler.referenceResolution = new Vector2(ViewWidth, 675);
            // Every position here uses frame coordinates: origin at the bottom-left, 1200 by 675,
            // with Rect converting them to offsets from the centre.
            frame = Rect("Game", (RectTransform)canvas.transform, new Vector2(600, 337.5f), new Vector2(ViewWidth, 675));
            frame.gameObject.AddComponent<RectMask2D>();
            // The world layers are children of this viewport, so the cutaway zoom scales and pans
            // them together while the HUD stays fixed.
            worldViewport = Rect("World camera", frame, frame.sizeDelta * .5f, frame.sizeDelta);
            // Regular UI copy uses Nunito, while handwritten notes and short titles use Neucha.
            var builtInFont = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            hudFont = Resources.Load<Font>("NightCampArt/Nunito-Regular") ?? builtInFont;
            hudBold = Resources.Load<Font>("NightCampArt/Nunito-Bold") ?? hudFont;
            handwriting = Resources.Load<Font>("NightCampArt/Neucha-Regular") ?? hudFont;
            // Creation order is drawing order.
            forest = new NightForestLayers(worldViewport);
            creekArt = SceneArt("Illustrated creek", "CreekArt", worldViewport, new Vector2(154, 710));
            drawing = MakeDrawing("Procedural scene", false, worldViewport);
            trailWolf = new TrailWolf(worldViewport);
            illustrations = new CampIllustrations(worldViewport, drawing);
            forest.AddForeground(worldViewport);
            fog = MakeDrawing("Fog curtains", false, worldViewport); fog.FogOnly = true;
            windArt = SceneArt("Wind gust artwork", "WindArt", frame, new Vector2(1180, 635));
            // The parchment minimap only exists when its texture loads; Refresh then checks hudMap
            // before toggling it.
            if (Resources.Load<Texture2D>("NightCampArt/HudMap") is { } hudMapTexture)
            {
                hudMap = Rect("Parchment minimap", frame, new Vector2(1057, 570), new(244, 183)).gameObject.AddComponent<RawImage>();
                hudMap.texture = hudMapTexture; hudMap.raycastTarget = false;
            }
            hud = MakeDrawing("HUD shapes", true);
            illustrations.PlaceBackpackHud(frame, hud.transform);
            header = Label("Dawn timer", new Vector2(400, 634), new Vector2(101, 42), 22); header.font = hudBold;
            windLabel = Label("Wind timer", new Vector2(743, 634), new Vector2(69, 37), 19); windLabel.font = hudBold;
            mapTitle = Label("Map title", new Vector2(1057, 471), new Vector2(200, 19), 12); mapTitle.font = hudBold; mapTitle.color = new Color32(242, 177, 118, 255);
            feedback = Label("Event", new Vector2(600, 537), new Vector2(640, 78), 28);
            page = Label("Instructions", new Vector2(600, 340), new Vector2(590, 310), 26);
            route = Label("Route", new Vector2(600, 98), new Vector2(850, 48), 20);
            areaLabel = Label("Current region", new Vector2(1057, 450), new Vector2(220, 28), 23); areaLabel.font = handwriting;
            progressLabel = Label("Exploration goal", new Vector2(1057, 416), new Vector2(221, 36), 14); progressLabel.font = hudBold; progressLabel.color = new Color32(227, 208, 230, 255); progressLabel.lineSpacing = 1f;
            page.fontSize = 23;
            BuildInstructionCloseup();
            BuildRouteMap();
            // The general one-shot source for pickups, gusts, swallows, bounces, page turns and
            // growls.
            sound = gameObject.AddComponent<AudioSource>();
            swallow = Resources.Load<AudioClip>("NightCampArt/FireSwallow");
            pageTurnSound = Resources.Load<AudioClip>("NightCampArt/PageTurn");
            fireflyChime = Resources.Load<AudioClip>("NightCampArt/FireflyChime");
            windGust = Resources.Load<AudioClip>("NightCampArt/WindGust");
            itemPickup = Resources.Load<AudioClip>("NightCampArt/ItemPickup");
            stoneBounce = Resources.Load<AudioClip>("NightCampArt/StoneBounce");
            wolfGrowl = Resources.Load<AudioClip>("NightCampArt/WolfGrowl");
            duckVoice = gameObject.AddComponent<AudioSource>();
            duckVoice.playOnAwake = false; duckVoice.priority = 64;
            duckVoice.clip = Resources.Load<AudioClip>("NightCampArt/DuckQuack");
            overfeedVoice = gameObject.AddComponent<AudioSource>();
            overfeedVoice.playOnAwake = false; overfeedVoice.clip = Resources.Load<AudioClip>("NightCampArt/OverfeedRoar"); overfeedVoice.volume = .65f;
            dialogue = gameObject.AddComponent<AudioSource>();
            dialogue.playOnAwake = false;
            duckLine = Resources.Load<AudioClip>("NightCampArt/DuckLine");
            fireLine = Resources.Load<AudioClip>("NightCampArt/FireLine");
            ambience = CreateLoop("NightCampArt/Forest_Audio", AmbienceVolume);
            menuMusic = CreateLoop("NightCampArt/MenuMusic", MenuMusicVolume);
            footsteps = CreateLoop("NightCampArt/GrassFootsteps", FootstepVolume);
            uiHover = gameObject.AddComponent<AudioSource>(); uiHover.playOnAwake = false;
            uiHover.clip = Resources.Load<AudioClip>("NightCampArt/MenuHover");
            // ResetRun runs before the menu exists, so the first run is already prepared when the
            // menu takes over.
            ResetRun();
            // The menu gets ResetRun for restarts, plus hooks for pausing audio, applying volumes,
            // switching background music and playing hover sounds.
            menu = new(frame, handwriting, hudBold, ResetRun, PauseRunAudio, ApplyMenuVolumes, SwitchBackgroundAudio, PlayHoverSound);
        }
        private void OnDestroy() => menu?.Dispose();
        /// <summary>
        /// The one-shot sources are paused so they resume mid-clip. The footstep loop is stopped
        /// instead, and Refresh starts it again once the player walks.
        /// </summary>
        private void PauseRunAudio(bool paused)
        {
            if (paused)
            {
                if (footsteps) footsteps.Stop(); // Looping source, not a one-shot
                sound.Pause(); duckVoice.Pause(); dialogue.Pause(); overfeedVoice.Pause();
            }
            else { sound.UnPause(); duckVoice.UnPause(); dialogue.UnPause(); overfeedVoice.UnPause(); }
        }
        private void PlayHoverSound() { if (uiHover.clip) uiHover.Play(); }
        private void SwitchBackgroundAudio(bool mainMenu)
        {
            // Forest ambience and menu music are never layered.
            var start = mainMenu ? menuMusic : ambience;
            var stop = mainMenu ? ambience : menuMusic;
            if (stop && stop.isPlaying) stop.Stop();
            if (start && !start.isPlaying) start.Play();
        }
        /// <summary>
        /// Each slider value in 0..1 scales that source's base volume, so at 0.5 effects the
        /// footsteps play at 0.23.
        /// </summary>
        private void ApplyMenuVolumes(float background, float effects)
        {
            if (ambience) ambience.volume = AmbienceVolume * background;
            if (menuMusic) menuMusic.volume = MenuMusicVolume * background;
            if (footsteps) footsteps.volume = FootstepVolume * effects;
            sound.volume = dialogue.volume = effects; duckVoice.volume = QuackVolume * effects;
            uiHover.volume = .4f * effects; overfeedVoice.volume = .65f * effects;
        }
        /// <summary>
        /// Returns null when the texture is missing; callers check the field before using it. The
        /// image is centred in the frame at the given size.
        /// </summary>
        private RawImage SceneArt(string name, string resource, RectTransform parent, Vector2 size)
        {
            if (Resources.Load<Texture2D>("NightCampArt/" + resource) is not { } texture) return null;
            var image = Rect(name, parent, frame.sizeDelta * .5f, size).gameObject.AddComponent<RawImage>();
            image.texture = texture;
            image.raycastTarget = false;
            return image;
        }
        /// <summary>
        /// Returns a looping source that has not started, or null if the clip is missing; every
        /// later use checks for null.
        /// </summary>
        private AudioSource CreateLoop(string resourcePath, float volume)
        {
            if (Resources.Load<AudioClip>(resourcePath) is not { } clip) return null;
            var source = gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false; source.clip = clip; source.loop = true; source.volume = volume;
            return source;
        }
        /// <summary>
        /// Creates a full-frame procedural drawing. Without a parent it goes onto the HUD layer of
        /// the frame, not the zoomed world viewport.
        /// </summary>
        private NightCampDrawing MakeDrawing(string objectName, bool hudOnly, RectTransform parent = null)
        {
            GameObject go = Rect(objectName, parent ?? frame, new Vector2(600, 337.5f), frame.sizeDelta).gameObject;
            go.AddComponent<CanvasRenderer>();
            NightCampDrawing graphic = go.AddComponent<NightCampDrawing>();
            graphic.Game = this;
            graphic.HudOnly = hudOnly;
            graphic.raycastTarget = false;
            return graphic;
        }
        internal bool HasPaintedGround => forest.HasGround;
        internal bool HasCampIllustrations => illustrations.Available;
        /// <summary>
        /// Restores the start of a run: player at the tent area, nothing carried, all fragments, no
        /// night progress, timers at their first intervals, and items back at their spots.
        /// </summary>
        private void ResetRun()
        {
            Player = new Vector2(490, 210); CameraX = 0;
            HasBackpack = false; dialogue.Stop(); sound.Stop();
            duckVoice.Stop(); overfeedVoice.Stop(); DuckAlert = hungerCutaway = 0; tookInstructions = false;
            Carried = FlightItem = Nearby = -1; MugBouncing = false; Areas = 1;
            HasForestLight = ForestCleared = HasRiverLight = RiverCleared = false; Ending = 0; MapParts = MapSize;
            trailWolf.Reset(); wolfEncounterTriggered = false;
            // TrailStage -1 marks camp play rather than the trail.
            TrailStage = -1; TrailStretch = 0; MapInHand = StudyingMap = false; MapBurn = attackTime = overfeedTime = Wind = flightTime = releaseReach = 0;
            // An all-zero respawnAt means no fuel respawn is pending.
            nextAttack = AttackInterval; nextWind = EarlyWindInterval; Array.Clear(respawnAt, 0, respawnAt.Length); Direction = 1;
            Lit = Dawn = Moving = Reading = matches = warned = false;
            Heat = Reach = Clock = Flash = noticeTime = 0; Array.Clear(Collected, 0, Collected.Length);
            Array.Copy(Spots, ItemPositions, Spots.Length);
            // Camp-area spots are moved to the nearest free ground in case they overlap a blocking
            // footprint.
            for (int i = 0; i < ItemPositions.Length; i++) if (AreaAt(ItemPositions[i].x) == 0) ItemPositions[i] = ReachableLanding(ItemPositions[i]);
            Say(CampGoal, 3); Refresh();
        }
        /// <summary>
        /// Each frame runs at most one mode and returns early for the others. Unscaled delta time
        /// keeps the game running whatever Time.timeScale is.
        /// </summary>
        private void Update()
        {
            var keys = Keyboard.current;
            bool retryKey = keys?.rKey.wasPressedThisFrame == true;
            bool escape = keys?.escapeKey.wasPressedThisFrame == true;
            // While the menu is open, only Escape and the retry key reach it and the game is
            // frozen.
            if (menu.BlocksGame)
            {
                if (escape) menu.Escape();
                else if (retryKey) menu.RetryDefeat();
                return;
            }
            // Pause opens only in free play, because Escape already closes the open sheet or skips
            // the cutaway.
            if (escape && !Reading && !StudyingMap && !HungerCutawayActive && Ending == 0)
            {
                menu.OpenPause(); return;
            }
            float dt = Time.unscaledDeltaTime; TimePassed += dt;
            bool use = Keyboard.current?.eKey.wasPressedThisFrame == true;
            // A lost run (heat gone or map burned) hands over to the defeat menu, and no game
            // update happens.
            if (Ending == 1 || Ending == 2) { menu.OpenDefeat(Ending == 1); return; }
            if (Ending == 3)
            {
                if (Keyboard.current?.rKey.wasPressedThisFrame == true) ResetRun();
                return;
            }
            // During the cutaway, E or Escape skips it and walking and the night are frozen.
            if (HungerCutawayActive)
            {
                UpdateHungerCutaway(dt, escape || use);
                Refresh(); return;
            }
            // While a sheet is open the night clock does not advance. Escape closes either sheet,
            // E closes the instructions, and F closes the map.
            if (Reading || StudyingMap)
            {
                if (Reading) UpdateInstructionPage(dt);
                if (escape || (Reading && use) || (StudyingMap && keys?.fKey.wasPressedThisFrame == true))
                {
                    // Taking the instructions closes the sheet and shows the next camp goal
                    if (Reading && use && Carried < 0 && ItemAvailable(1)) { PickUp(1); Say(CampGoal, 3); }
                    Reading = StudyingMap = false;
                }
                Refresh(); return;
            }
            DuckAlert = Mathf.Max(0, DuckAlert - dt);
            noticeTime -= dt; Flash = Mathf.Max(0, Flash - dt);
            // The step is capped at 0.05 s, so a long frame moves the player at most 14.5 units at
            // run speed.
            Walk(Keyboard.current, Mathf.Min(dt, .05f));
            // The player stays at screen x 600 until the clamp stops the camera at WorldLeft or
            // EastEdge.
            float cameraTarget = Mathf.Clamp(Player.x - 600, WorldLeft, EastEdge);
            // 1 - exp(-8·dt) gives the same follow speed at any frame rate; on the trail the
            // camera stays fixed.
            CameraX = InTrail ? 0 : Mathf.Lerp(CameraX, cameraTarget, 1 - Mathf.Exp(-8 * dt));
            Nearby = FindNearby();
            if (use)
            {
                Interact();
            }
            // F reopens the map on the trail too, since MapInHand is kept after leaving camp.
            if (MapInHand && !Reading && Keyboard.current?.fKey.wasPressedThisFrame == true) OpenRouteMap();
            if (!Reading && !StudyingMap && !InTrail)
            {
                var mouse = Mouse.current;
                // The click is first converted to the frame's centred local space, and only clicks
                // inside the frame count.
                if (mouse != null && mouse.leftButton.wasPressedThisFrame &&
                    RectTransformUtility.ScreenPointToLocalPointInRectangle(frame, mouse.position.ReadValue(), null, out Vector2 local) &&
                    frame.rect.Contains(local))
                {
                    // Aim-pointer: where the player clicked in the world
                    Throw(local + frame.sizeDelta * .5f + Vector2.right * CameraX);
                }
                // Throws, the night and Nearby are updated only in camp; Nearby is found again
                // because landings and respawns may have changed what is in reach.
                UpdateThrow(dt);
                if (Lit && !Dawn) UpdateNight(dt);
                Nearby = FindNearby();
            }
            Refresh();
        }
        /// <summary>
        /// Moves the cutaway forward and fires each voice line once, on the frame its phase
        /// boundary is crossed.
        /// </summary>
        private void UpdateHungerCutaway(float dt, bool skip)
        {
            float before = hungerCutaway; hungerCutaway += dt;
            DuckAlert = Mathf.Max(0, DuckAlert - dt);
            // Skipping or finishing snaps the camera straight back to the follow position rather
            // than easing.
            if (skip || hungerCutaway >= CutawayEnd)
            { dialogue.Stop(); duckVoice.Stop(); hungerCutaway = 0; CameraX = Mathf.Clamp(Player.x - 600, WorldLeft, EastEdge); return; }
            // The fire line starts on crossing DuckShotTime and the duck line on crossing
            // DuckCueTime.
            if (before < DuckShotTime && !DuckShot) PlayDialogue(fireLine);
            else if (before < DuckCueTime && hungerCutaway >= DuckCueTime) PlayDialogue(duckLine);
            if (DuckShot && HasBackpack) return; // The backpack HUD arc is the close-up, the duck stays still
            // The camera eases toward the duck, then the fire, then the player, faster (rate 14)
            // than in normal play.
            float target = Mathf.Clamp((DuckShot ? Duck.x : FireShot ? Fire.x : Player.x) - 600, WorldLeft, EastEdge);
            CameraX = Mathf.Lerp(CameraX, target, 1 - Mathf.Exp(-14 * dt));
        }
        private void PlayDialogue(AudioClip line) { if (line) { dialogue.clip = line; dialogue.Play(); } }
        /// <summary>
        /// Reads WASD or arrows into a direction that is normalised, so diagonals are not faster.
        /// It then clamps, slides around obstacles, records newly visited areas, and on the trail
        /// hands over to AdvanceTrail.
        /// </summary>
        private void Walk(Keyboard keys, float dt)
        {
            Vector2 input = Vector2.zero;
            if (keys != null)
            {
                input.x = (keys.dKey.isPressed || keys.rightArrowKey.isPressed ? 1 : 0) -
                          (keys.aKey.isPressed || keys.leftArrowKey.isPressed ? 1 : 0);
                input.y = (keys.wKey.isPressed || keys.upArrowKey.isPressed ? 1 : 0) -
                          (keys.sKey.isPressed || keys.downArrowKey.isPressed ? 1 : 0);
            }
            // Walking 205, running 290, both times 0.68 while carrying a log, so a log walk is
            // 139.4 units per second.
            float speed = (keys?.leftShiftKey.isPressed == true ? 290 : 205) * (CarryingLog ? .68f : 1);
            Vector2 next = Player + input.normalized * speed * dt;
            if (InTrail)
            {
                next.x = Mathf.Clamp(next.x, 44, 1145); next.y = Mathf.Clamp(next.y, 130, 510);
            }
            else next = ClampCamp(next);
            next = SlideAroundObjects(next);
            Moving = (next - Player).sqrMagnitude > .01f;
            // Facing is not changed by walking while the throwing arm is posed, so the throw keeps
            // its direction.
            if (Moving && input.x != 0 && ThrowPose == 0) Direction = Mathf.Sign(input.x);
            Player = next;
            if (InTrail) { AdvanceTrail(dt); return; }
            // Each area's bit is set once on first entry; the announcement is shown only at dawn
            // or when the fire is comfortably hot.
            int area = CurrentArea, bit = 1 << area;
            if ((Areas & bit) == 0) { Areas |= bit; if (Dawn || Heat > WarningHeat) Say("На карте: " + AreaNames[area], 2.2f); }
        }
        /// <summary>
        /// The x bounds grow as passages open: 247..987 at first, to -632 once the west is
        /// revealed, to 1600 with the forest cleared, and to 2152 with the river cleared. The y
        /// bounds are always 98..513.
        /// </summary>
        private Vector2 ClampCamp(Vector2 position) => new(Mathf.Clamp(position.x,
            WestReveal >= .98f ? WorldLeft + 48 : 247, RiverReveal >= .98f ? WorldRight - 48 : ForestReveal >= .98f ? 1600 : 987),
            Mathf.Clamp(position.y, 98, 513));
        /// <summary>
        /// When the full step is blocked, the player slides along one axis, trying x first and then
        /// y, and otherwise stays put.
        /// </summary>
        private Vector2 SlideAroundObjects(Vector2 next)
        {
            if (!Blocked(next)) return next;
            var horizontal = new Vector2(next.x, Player.y);
            var vertical = new Vector2(Player.x, next.y);
            if (!Blocked(horizontal)) return horizontal;
            return Blocked(vertical) ? Player : vertical;
        }
        /// <summary>
        /// Plants block everywhere. Other obstacles depend on place: on the trail only the last
        /// stretch of each stage has one, and in camp there are the tent, fire, rocks, log,
        /// backpack and map (until taken) and the creek beside the bridge.
        /// </summary>
        private bool Blocked(Vector2 point)
        {
            if (illustrations.PlantsBlock(this, point)) return true;
            if (InTrail)
            {
                // Stage 0 blocks at the fork rock, stage 1 along the stream except at the two
                // crossings, and stage 2 at the house.
                if (TrailStretch != TrailStretches - 1) return false;
                if (TrailStage == 0) return CampIllustrations.Footprint(point, CampIllustrations.ForkRock + Vector2.up * 12, 48, 25);
                if (TrailStage == 1) return Mathf.Abs(point.x - TrailStreamCenter) < 32 && !TrailCrossing(point.y);
                return CampIllustrations.Footprint(point, HomeDoor + new Vector2(12, 22f), 65, 20);
            }
            // The bridge test blocks the band within 43 of BridgeX except where y is within 43 of
            // BridgePassY, so the creek can only be crossed at y 296..382.
            return CampIllustrations.Footprint(point, CampIllustrations.TentBase + Vector2.up * 24, 79, 34) ||
                   CampIllustrations.Footprint(point, CampIllustrations.FireBase, 62, 32) ||
                   (!HasBackpack && CampIllustrations.Footprint(point, CampIllustrations.BackpackBase + Vector2.up * 14, 42, 25)) ||
                   (!MapInHand && CampIllustrations.Footprint(point, Map - Vector2.up * 4, 49, 24)) ||
                   CampIllustrations.Footprint(point, CampIllustrations.Log + new Vector2(0, 16), 111, 27) ||
                   CampIllustrations.Footprint(point, CampIllustrations.Rock + Vector2.up * 6, 39, 22) ||
                   (Mathf.Abs(point.x - BridgeX) < BridgeGap && Mathf.Abs(point.y - BridgePassY) > BridgeGap);
        }
        /// <summary>
        /// Searches six rings of 18 to 108 units, with 12 points each 30° apart, for the first free
        /// spot inside the camp bounds, and falls back to the player's position.
        /// </summary>
        private Vector2 ReachableLanding(Vector2 target)
        {
            if (!Blocked(target)) return target;
            for (int radius = 18; radius <= 108; radius += 18)
                for (int sample = 0; sample < 12; sample++)
                {
                    float angle = sample * Mathf.PI / 6;
                    Vector2 candidate = ClampCamp(target + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius);
                    if (!Blocked(candidate)) return candidate;
                }
            return Player;
        }
        private int FindNearby()
        {
            if (InTrail) return -1;
            // Interaction radius is 58 units.
            int best = -1; float bestDistance = 58;
            // Keeps the closest candidate within the radius. Ties keep the earlier one, so the
            // check order below decides equal distances.
            void Candidate(int id, Vector2 pos) { float d = Vector2.Distance(Player, pos); if (d < bestDistance) { bestDistance = d; best = id; } }
            if (!HasBackpack) Candidate(BackpackAction, CampIllustrations.BackpackBase + Vector2.up * 14);
            if (ForestFireflyVisible) Candidate(ForestLightAction, ForestLight);
            if (Lit && !ForestCleared) Candidate(ForestLanternAction, ForestLantern);
            if (RiverFireflyVisible) Candidate(RiverLightAction, RiverLight);
            if (ForestCleared && !RiverCleared) Candidate(RiverLanternAction, RiverLantern);
            // At dawn only the map, then the trail start, can be used, on top of any firefly or
            // lantern candidates added above.
            if (Dawn) { if (!MapInHand) Candidate(MapAction, Map); else Candidate(TrailAction, TrailStart); return best; }
            // Before lighting the fire is always a candidate; after lighting only when holding a
            // throwable item and nothing is already in flight.
            if (!Lit || (Lit && Carried >= 1 && FlightItem < 0)) Candidate(FireAction, Fire);
            // Matches and instructions can always be reached. Other items can be picked up only
            // after lighting and with empty hands.
            for (int i = 0; i < Spots.Length; i++) if (ItemAvailable(i) && (i == 0 || i == 1 || (Lit && Carried < 0))) Candidate(i, ItemPositions[i]);
            return best;
        }
        /// <summary>
        /// An item is available if it is on the ground, its area's fragment has not burned, and its
        /// area's passage has opened (area ≤ Progress).
        /// </summary>
        internal bool ItemAvailable(int item)
        {
            int area = AreaAt(ItemPositions[item].x);
            return !Collected[item] && !AreaBurned(area) && area <= Progress;
        }
        /// <summary>
        /// With MapParts 2, only area 3 counts as burned; at 0 all areas but the camp do, and camp
        /// fuel is never lost.
        /// </summary>
        internal bool AreaBurned(int area) => area > MapParts;
        /// <summary>
        /// Acts on Nearby, checking ids in a fixed order. The instructions open as a sheet, matches
        /// and the backpack become flags, and the fire lights or is fed. Fireflies and lanterns
        /// move the passages on, the map opens the route, the trail start leaves camp, and any
        /// other item goes into an empty hand.
        /// </summary>
        private void Interact()
        {
            if (Nearby == 1) { instructionPage = 0; hoveredPageArrow = 0; pageTurnRemaining = 0; Reading = true; return; }
            if (Nearby == 0) { matches = Collected[0] = true; PlayPickupSound(); Say("Спички в кармане. " + CampGoal + ".", 3); return; }
            if (Nearby == BackpackAction) { HasBackpack = true; PlayPickupSound(); Say(Lit ? "Уточка теперь с тобой!" : "Рюкзак надет. " + CampGoal + ".", 3); return; }
            if (Nearby == FireAction && !Lit)
            {
                // Lighting stamps westClearedAt, which starts the west reveal, and the fire starts
                // at 78 heat.
                if (!ReadyToLight) { Say(CampGoal + ", чтобы начать ночь.", 3); return; }
                Lit = true; westClearedAt = TimePassed; Heat = 78; Say("Наступает ночь. Открылась опушка слева!", 4); return;
            }
            if (Nearby == FireAction) { Throw(Fire); return; }
            if (Nearby == ForestLightAction) { HasForestLight = true; PlayPickupSound(); if (fireflyChime) sound.PlayOneShot(fireflyChime, .75f); Say("Светлячок пойман. Отнеси его к фонарю справа от лагеря.", 4); return; }
            if (Nearby == ForestLanternAction) { if (HasForestLight) { ForestCleared = true; forestClearedAt = TimePassed; Say("Туман рассеялся. Открылась тропа к ручью!", 4); } else Say("Фонарю нужен светлячок. Поищи на опушке слева.", 3); return; }
            if (Nearby == RiverLightAction) { HasRiverLight = true; PlayPickupSound(); if (fireflyChime) sound.PlayOneShot(fireflyChime, .75f); Say("Второй светлячок! Отнеси его к фонарю у ручья.", 4); return; }
            if (Nearby == RiverLanternAction) { if (HasRiverLight) { RiverCleared = true; riverClearedAt = TimePassed; Say("Последний туман рассеялся. Открылся дальний берег!", 4); } else Say("Поймай светлячка на ближнем берегу.", 3); return; }
            if (Nearby == MapAction)
            {
                MapInHand = true;
                PlayPickupSound();
                OpenRouteMap();
                Say("Сверяйся с уцелевшей картой на F.", 5);
                return;
            }
            if (Nearby == TrailAction)
            {
                // Entering the trail drops anything carried and starts stage 0, stretch 0 at the
                // left edge.
                Carried = FlightItem = -1; TrailStage = 0; CameraX = 0; Player = new Vector2(75, 315);
                Say("У расколотого камня тропа раздваивается.", 4); return;
            }
            // Only items that FindNearby offered can arrive here. Matches (0) and instructions (1)
            // were handled above, so this picks up fuel and throwables.
            if (Nearby >= 1 && Carried < 0) PickUp(Nearby);
        }
        private void PickUp(int item) { if (item == 1) tookInstructions = true; Carried = item; Collected[item] = true; PlayPickupSound(); }
        private void PlayPickupSound() { if (itemPickup) sound.PlayOneShot(itemPickup, .55f); }
        private const float ThrowDuration = .42f, BounceDuration = .38f;
        /// <summary>
        /// Starts a throw. The item leaves the hand and Throw takes the aim distance, caps it by
        /// item range and clamps it to the camp bounds; UpdateThrow then moves it each frame.
        /// </summary>
        private void Throw(Vector2 aim)
        {
            // Needs a carried item other than the matches and no item already flying.
            if (Carried < 1 || FlightItem >= 0) return;
            FlightItem = Carried; Carried = -1; launch = Flight = Player;
            // Heavy logs fly 235, pinecones 490 and everything else 340. From (490,300) aiming at
            // (1200,300), an ordinary item lands at (830,300).
            float range = FlightItem == HeavyLog ? 235 : FlightItem == Pinecones ? 490 : 340;
            Target = ClampCamp(launch + Vector2.ClampMagnitude(aim - launch, range)); MugBouncing = false;
            // The aim, not the walking input, decides which way the throwing arm points
            if (Mathf.Abs(Target.x - Player.x) > 5) Direction = Mathf.Sign(Target.x - Player.x);
            flightTime = 0;
        }

        /// <summary>
        /// Moves the flying item along its arc, and on landing either drops it on the ground or
        /// feeds the fire, which adds heat, may overfeed, and knocks back any reaching arm.
        /// </summary>
        private void UpdateThrow(float dt)
        {
            if (FlightItem < 0) return;
            bool windingUp = WindingThrow;
            flightTime += dt;
            // At the end of the windup the start point moves to the hand's release point, 40 units
            // ahead and 34 up.
            if (windingUp && !WindingThrow) launch = Player + new Vector2(40 * Direction, 34); // Wind-up hand moves to the release point
            Flight = Vector2.Lerp(launch, Target, FlightProgress);
            // Landing: a bounce just lands. A miss (fire unlit, dawn, or more than FeedRadius from
            // the fire) drops the item, as does a throw during an overfeed.
            if (FlightProgress >= 1)
            {
                if (MugBouncing) { LandThrownItem(); return; }
                if (!Lit || Dawn || Vector2.Distance(Target, Fire) > FeedRadius) { LandThrownItem(); Say("Мимо! Предмет упал на землю.", 2); return; }
                if (overfeedTime > 0) { LandThrownItem(); return; } // Growing fire keeps repelling until the roar resolves
                // Heat is capped at 100 while the overfeed is judged on the uncapped sum, e.g. 90
                // + 24 = 114 caps to 100 and overfeeds.
                float newHeat = Heat + Fuel[FlightItem];
                bool overfeed = Fuel[FlightItem] > 0 && newHeat > 100;
                Heat = Mathf.Min(100, newHeat);
                bool roaring = attackTime > 0;
                // The arm's current reach is saved before Reach resets, so ArmReach can fade the
                // contact pose out.
                releaseReach = ArmReach; // The contact pose stays until its reaction has been read
                // Any item that lands in the fire, fuel or not, cancels the current attack.
                Reach = attackTime = 0; Flash = .6f;
                if (FlightItem == Mug)
                {
                    BounceMug(); Say(roaring ? "Дзынь! Кружка отбила руку." : "Дзынь! Кружка отскочила от камней.", 2); return;
                }
                if (swallow) sound.PlayOneShot(swallow, .43f);
                if (overfeed)
                {
                    // Starting overfeedTime above 0 marks the overfeed as active; UpdateNight then
                    // counts it forward.
                    overfeedTime = .001f;
                    // Skip the roar's quiet lead-in so it lands with the burst
                    if (overfeedVoice.clip) { overfeedVoice.timeSamples = Mathf.Min(overfeedVoice.clip.samples - 1, Mathf.RoundToInt(overfeedVoice.clip.frequency * .275f)); overfeedVoice.Play(); }
                    Say("Перекорм! Костёр схватил карту!", 2);
                }
                else if (roaring) Say("Костёр отпустил карту!", 2);
                else if (Fuel[FlightItem] == 0) Say("Отвлёк! Теперь нужно топливо.", 2);
                // Only fuel with a respawn delay is rescheduled. The item stays marked collected
                // until RespawnFuel puts it back.
                if (FuelRespawn[FlightItem] > 0) respawnAt[FlightItem] = Clock + FuelRespawn[FlightItem];
                FlightItem = -1;
            }
        }

        /// <summary>
        /// Turns the mug's landing into a second flight away from the fire, along the side it came
        /// from.
        /// </summary>
        private void BounceMug()
        {
            // The fire never keeps the mug: it clatters off the stones and lands away from the flames.
            if (stoneBounce) sound.PlayOneShot(stoneBounce, .65f);
            var incoming = launch - Fire;
            // A throw from the fire's exact position has no direction, so the mug bounces straight
            // down.
            Vector2 direction = incoming.sqrMagnitude > .01f ? incoming.normalized : Vector2.down;
            Vector2 landing = ClampCamp(Fire + direction * 130);
            // If the bounce point is blocked or closer than 95 to the fire (clamped back by the
            // camp bounds), the mug goes 130 below the fire instead.
            if (Blocked(landing) || Vector2.Distance(landing, Fire) < 95) landing = Fire + Vector2.down * 130;
            launch = Flight = Fire + direction * 32; Target = landing; MugBouncing = true; flightTime = 0;
        }
        /// <summary>
        /// Puts the thrown item on free ground at its target and makes it available again.
        /// </summary>
        private void LandThrownItem()
        {
            ItemPositions[FlightItem] = ReachableLanding(Target); Collected[FlightItem] = false;
            FlightItem = -1; MugBouncing = false;
        }
        /// <summary>
        /// One step of the night. It ages the clock and heat, fires scheduled gusts and attacks,
        /// runs overfeed or attack contact, respawns fuel, then checks for defeat and dawn.
        /// </summary>
        private void UpdateNight(float dt)
        {
            // Clock stops at Duration, so the dawn check below passes even when an overfeed is
            // still finishing.
            Clock = Mathf.Min(Duration, Clock + dt);
            // The fire cools a little faster as the night goes on.
            Heat = Mathf.Max(0, Heat - Mathf.Lerp(.39f, .49f, Clock / Duration) * dt);
            // Wind is the 1.3 s visual timer of the latest gust.
            Wind = Mathf.Max(0, Wind - dt);
            // Two wind intervals: every 15 s through 2:30, then every 12 s to the finish
            if (Clock >= nextWind && Clock < Duration)
            {
                // Gusts fall at 15, 30 … 150, then 162, 174 … 294; the interval switches once the
                // scheduled time reaches 150.
                nextWind += nextWind >= 150 ? LateWindInterval : EarlyWindInterval;
                Heat = Mathf.Max(0, Heat - WindHeatLoss); Wind = 1.3f;
                if (windGust) sound.PlayOneShot(windGust, .55f);
            }
            // Fires once per cooldown. The flag is cleared only after Heat climbs back to 52, so
            // hovering around 45 does not repeat the alert.
            if (Heat > 0 && Heat <= WarningHeat && !warned)
            {
                warned = true; DuckAlert = 1.4f;
                // Playback starts past the clip's QuackSilence lead-in, clamped to the clip's last
                // sample.
                if (duckVoice.clip) { duckVoice.timeSamples = Mathf.Min(duckVoice.clip.samples - 1, Mathf.RoundToInt(duckVoice.clip.frequency * QuackSilence)); duckVoice.Play(); }
                // Roughly three of four alerts play the cutaway.
                if (Clock < Duration && UnityEngine.Random.value < .75f)
                { hungerCutaway = .001f; Moving = false; }
                Say("Кря! Костёр проголодался!", 2.5f);
            }
            if (Heat >= 52) warned = false;
            // Every 10 s a new attack starts unless an overfeed is running; that attack is
            // skipped, but the schedule still moves on.
            if (Clock >= nextAttack && Clock < Duration) { nextAttack += AttackInterval; if (overfeedTime <= 0) attackTime = .001f; }
            // Overfed fire: one fast lean-in that burns the map.
            if (overfeedTime > 0)
            {
                // The overfed arm reaches full in 0.32 s, burn fills from 0.32 s to 1.2 s, then
                // heat drops to 75 and one fragment burns.
                overfeedTime += dt; Reach = Mathf.Clamp01(overfeedTime / .32f);
                MapBurn = Mathf.Max(MapBurn, BurnInterval * Mathf.Clamp01((overfeedTime - .32f) / .88f));
                if (overfeedTime >= OverfeedDuration) { overfeedTime = 0; Heat = 75; BurnMapPart(); }
            }
            else if (attackTime > 0)
            {
                // Reach fills over 3.2 s, and burn counts only for the part of this frame that
                // falls between full reach and contactEnd.
                float oldAttack = attackTime; attackTime += dt;
                Reach = Mathf.Clamp01(attackTime / AttackReachTime);
                if (Reach >= 1)
                {
                    // Vulnerability is checked each frame. A hot fire touches for 0.7 s at rate
                    // 0.3 (0.21 burn) and then pulls back. A hungry fire keeps contact at rate 1,
                    // so one attack burns a fragment 3.2 + 2.5 = 5.7 s after it starts unless hit.
                    bool vulnerable = Heat > VulnerableHeat;
                    float contactEnd = vulnerable ? AttackReachTime + FedContactTime : float.PositiveInfinity;
                    float measuredTime = Mathf.Max(0, Mathf.Min(attackTime, contactEnd) - Mathf.Max(oldAttack, AttackReachTime));
                    MapBurn += measuredTime * (vulnerable ? FedBurnRate : 1);
                    if (attackTime >= contactEnd) attackTime = 0;
                }
                // MapBurn carries over between attacks, so twelve fed contacts (12 × 0.21 = 2.52)
                // also burn a fragment.
                if (MapBurn >= BurnInterval) BurnMapPart();
            }
            else Reach = Mathf.MoveTowards(Reach, 0, dt * 2.2f);
            RespawnFuel();
            // Heat is checked before the map, so when both fail on one frame the heat loss is
            // reported.
            if (Heat <= 0) { Ending = 1; return; }
            if (MapParts <= 0) { Ending = 2; return; }
            // Dawn waits for an overfeed to finish, so its fragment loss still counts.
            if (Clock >= Duration && overfeedTime <= 0)
            {
                Dawn = true; Reach = attackTime = Wind = 0;
                Say("Рассвет! Забери карту и ищи тропу домой.", 7);
            }
        }
        
        private void BurnMapPart()
        {
            // The post-decrement takes the area being lost: 3 → 2 names area 3 and from then on
            // marks it burned. An attack in progress is cancelled.
            int lost = MapParts--; attackTime = MapBurn = 0;
            Say(AreaNames[lost] + ": фрагмент сгорел. Топлива там больше нет!", 3);
        }

        /// <summary>
        /// Restores fuel whose time has come, unless its area burned meanwhile; in that case the
        /// schedule is cleared and the item stays gone.
        /// </summary>
        private void RespawnFuel()
        {
            for (int i = 0; i < respawnAt.Length; i++)
            {
                if (respawnAt[i] <= 0 || Clock < respawnAt[i]) continue;
                respawnAt[i] = 0;
                if (AreaBurned(AreaAt(Spots[i].x))) continue;
                // The item goes back to its original spot, nudged to free ground, not to where it
                // was last dropped.
                ItemPositions[i] = ReachableLanding(Spots[i]); Collected[i] = false;
            }
        }
        /// <summary>
        /// Runs the trail: a wolf chase, the home door, wolf triggers on the wrong exit, then
        /// stretch and stage exits at the right edge.
        /// </summary>
        private void AdvanceTrail(float dt)
        {
            if (trailWolf.Active)
            {
                var result = trailWolf.Update(dt, Player);
                if (result == TrailWolf.Result.Escaped) Say("Ты ушёл от волка. Попробуй другую тропу.", 2.5f);
                else if (result == TrailWolf.Result.Caught)
                { Player = new Vector2(530, 318); Moving = false; Say("Волк прогнал тебя обратно к развилке.", 3); }
                return;
            }
            if (Player.x < 980) wolfEncounterTriggered = false; // A caught player may meet it again
            bool lastStretch = TrailStretch == TrailStretches - 1;
            // The last stretch of the final stage holds the house, so it returns before the wolf
            // check, which would otherwise index TrailTurns with 1 - 2 = -1.
            if (lastStretch && TrailStage == TrailTurns.Length - 1)
            {
                if (Vector2.Distance(Player, HomeDoor) <= 27)
                    Ending = 3;
                return;
            }
            // Approaching the other stage's exit y on a last stretch sets off the wolf. In stage 0
            // that is 224 while the right way is 420, and stage 1 is the reverse.
            if (lastStretch && Player.x >= 1060 && Mathf.Abs(Player.y - TrailTurns[1 - TrailStage]) < 42)
            {
                if (!wolfEncounterTriggered)
                {
                    wolfEncounterTriggered = true;
                    trailWolf.Begin(TrailTurns[1 - TrailStage]);
                    if (wolfGrowl) sound.PlayOneShot(wolfGrowl, .72f);
                    Say("В кустах что-то шевельнулось…", 1.25f);
                }
                return;
            }
            // x 1090 is the exit edge of every trail stretch.
            if (Player.x < 1090) return;
            // Reaching the right edge of a middle stretch moves on to the next stretch at the left
            // edge.
            if (!lastStretch)
            {
                TrailStretch++; Player = new Vector2(75, 315); return;
            }

            // On a last stretch, leaving within 33 of the correct y moves on to the next stage;
            // otherwise the player is pushed back to x 965.
            if (Mathf.Abs(Player.y - TrailTurns[TrailStage]) < 33)
            {
                TrailStage++; TrailStretch = 0; wolfEncounterTriggered = false; Player = new Vector2(75, 315);
                Say(TrailStage == 1 ? "Впереди ручей." : "Среди деревьев видно тёплое окно.", 3);
            }
            else { Player = new Vector2(965, Player.y); Say("Тропа обрывается. Поищи другой проход.", 2.5f); }
        }
        /// <summary>
        /// Shows a message for the given seconds; Refresh displays it while noticeTime stays above
        /// 0.
        /// </summary>
        private void Say(string value, float seconds) { notice = value; noticeTime = seconds; }
        /// <summary>
        /// Sets the world viewport's scale and pan for the cutaway, and records HungerFocus, the
        /// screen point where the cutaway's speech appears.
        /// </summary>
        private void UpdateCutawayZoom()
        {
            Vector2 size = frame.sizeDelta * .5f;
            bool active = HungerCutawayActive;
            // Time since the current shot began; the fire and return shots count from
            // DuckShotTime.
            float shotTime = DuckShot ? hungerCutaway : hungerCutaway - DuckShotTime;
            float focus = Mathf.SmoothStep(0, 1, shotTime / .28f);
            // With the backpack on, the duck shot is a HUD close-up and the world is not zoomed.
            DuckHudCloseup = active && DuckShot && HasBackpack ? focus : 0;
            if (!active || DuckHudCloseup > 0) shotZoom = 1;
            else if (FireShot) shotZoom = Mathf.Lerp(1, DuckShot ? 1.9f : 1.75f, focus);
            else shotZoom = Mathf.Lerp(1.75f, 1, Mathf.SmoothStep(0, 1, (hungerCutaway - FireShotEnd) / (CutawayEnd - FireShotEnd)));
            // The focal point is the duck, fire or player raised a little, in frame coordinates
            // after removing the camera offset.
            Vector2 focal = (DuckShot ? Duck + Vector2.up * 22 : FireShot ? Fire + Vector2.up * 28 : Player + Vector2.up * 27) - Vector2.right * CameraX;
            var max = size * (shotZoom - 1);
            // Keeps the focal point fixed on screen while scaling. With zoom 1.75, camera 0 and
            // fire focal (585,366), pan = (15,-28.5) × 0.75 ≈ (11,-21); the clamp to
            // ±size×(zoom-1) is ±(450,253).
            var pan = (size - focal) * (shotZoom - 1);
            pan = new Vector2(Mathf.Clamp(pan.x, -max.x, max.x), Mathf.Clamp(pan.y, -max.y, max.y)); // No atlas edge ever enters the viewport
            worldViewport.localScale = new Vector3(shotZoom, shotZoom, 1);
            worldViewport.anchoredPosition = pan;
            // Where the focal point lands on screen after scale and pan, or during the close-up a
            // point moving from the backpack HUD toward (375,315).
            HungerFocus = DuckHudCloseup > 0 ? Vector2.Lerp(CampIllustrations.BackpackHudBase + Vector2.up * 55, new Vector2(375, 315), DuckHudCloseup) : size + (focal - size) * shotZoom + pan;
        }
        /// <summary>
        /// Rebuilds every visible element from current state once per frame: audio loop, zoom, art
        /// layers, drawings, timers, labels, sheets and the feedback line.
        /// </summary>
        private void Refresh()
        {
            if (footsteps)
            {
                // Footsteps play only during free movement and never behind a sheet, cutaway or
                // ending.
                bool walking = Moving && !Reading && !StudyingMap && !HungerCutawayActive && Ending == 0;
                if (walking && !footsteps.isPlaying) footsteps.Play();
                else if (!walking && footsteps.isPlaying) footsteps.Stop();
            }
            UpdateCutawayZoom();
            if (creekArt)
            {
                // Positioned against the camera in camp and at a fixed x on the trail, where it is
                // narrower.
                creekArt.enabled = !InTrail || (TrailStage == 1 && TrailStretch == TrailStretches - 1); // On the trail the creek shows only at the stream crossing
                creekArt.rectTransform.anchoredPosition = new Vector2((InTrail ? TrailStreamCenter : BridgeX - CameraX) - 600, 0);
                creekArt.rectTransform.sizeDelta = new Vector2(InTrail ? 134 : 154, 710);
            }
            if (windArt)
            {
                // Over the 1.3 s gust the art slides from -370 to 370, with alpha peaking at 0.78
                // halfway.
                float age = 1 - Mathf.Clamp01(Wind / 1.3f);
                windArt.enabled = Wind > 0 && Ending == 0;
                windArt.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(-370, 370, age), 0);
                windArt.color = new Color(1, 1, 1, Mathf.Sin(age * Mathf.PI) * .78f);
            }
            // Trail scenes are numbered stage × 4 + stretch (0–2, 4–6, 8–10), and -1 is the camp.
            forest.Update(CameraX, Dawn, InTrail ? (TrailStage * TrailStretches) + TrailStretch + TrailStage : -1);
            trailWolf.Draw();
            illustrations.Update(this);
            drawing.SetVerticesDirty(); fog.SetVerticesDirty(); hud.SetVerticesDirty();
            // Rounded up, so Clock 123.4 leaves 177 s and the header reads 2:57.
            int remaining = Mathf.CeilToInt(Duration - Clock);
            bool dialog = Reading || StudyingMap || Ending != 0;
            if (hudMap) hudMap.enabled = ShowMinimap;
            header.text = dialog ? "" : Dawn ? "Рассвет" : Lit ? $"{remaining / 60}:{remaining % 60:00}" : "Лагерь";
            windLabel.text = dialog ? "" : Wind > 0 ? "Порыв" : WindScheduled ? $"{SecondsToWind} с" : "";
            // The wind label brightens during a gust and in the last 3 s before one.
            windLabel.color = Wind > 0 || SecondsToWind <= 3 ? new Color32(195, 239, 255, 255) : new Color32(142, 202, 218, 255);
            mapTitle.text = !ShowMinimap ? "" : $"Фрагменты карты  {MapParts}/{MapSize}";
            areaLabel.text = !ShowMinimap ? "" : AreaNames[CurrentArea] + (AreaBurned(CurrentArea) ? " · без топлива" : "");
            progressLabel.text = !ShowMinimap ? "" : Progress switch
            {
                0 => CampGoal,
                1 => HasForestLight ? "Зажги фонарь →" : FireflyGoal(ForestLightTime, ForestFireflyVisible, "←"),
                2 => HasRiverLight ? "Зажги фонарь у ручья →" : FireflyGoal(RiverLightTime, RiverFireflyVisible, "→"),
                _ => "Проходы открыты"
            };
            bool panel = Reading || StudyingMap;
            // The plain text page stands in only when the matching artwork failed to load.
            page.gameObject.SetActive((StudyingMap && !HasRouteArt) || (Reading && !HasInstructionArt));
            if (routeMap)
            {
                routeMap.gameObject.SetActive(StudyingMap);
                if (StudyingMap)
                {
                    routeMap.localScale = new Vector3(RouteMapUnfold, 1, 1);
                    // Fragment i stays visible while i < MapParts, so the right third vanishes
                    // first, matching areas burning from the highest number down.
                    for (int i = 0; i < routeFragments.Length; i++)
                        routeFragments[i].enabled = i < MapParts;
                }
            }
            if (HasInstructionArt)
            {
                if (instructionCloseup.gameObject.activeSelf != Reading) instructionCloseup.gameObject.SetActive(Reading);
                if (Reading)
                {
                    instructionHeading.text = Instructions[instructionPage].Item1;
                    instructionBody.text = Instructions[instructionPage].Item2;
                    instructionControls.text = InstructionFooter();
                    DrawInstructionPage();
                }
            }
            route.text = Ending == 3 ? "R — начать заново" : InTrail && !panel && Ending == 0 ? "F · Посмотреть карту" : "";
            if (Reading && !HasInstructionArt) { var instruction = Instructions[instructionPage]; page.text = instruction.Item1 + "\n\n" + instruction.Item2 + "\n\n" + InstructionFooter(); }
            else if (StudyingMap && !HasRouteArt)
            {
                string target = "ДОРОГА ДОМОЙ\n\n";
                for (int i = 0; i < MapSize; i++) target += (i < MapParts ? MapHints[i] : "…… обгоревший край ……") + "\n\n";
                page.text = target + "F / Esc — свернуть";
            }
            feedback.font = HungerCutawayActive ? handwriting : hudBold;
            feedback.text = Ending switch
            {
                1 => "",
                2 => "",
                3 => "ТЫ НАШЁЛ ДОРОГУ ДОМОЙ",
                _ => HungerCutawayActive
                    ? (DuckShot
                        ? (hungerCutaway < DuckCueTime ? "Кря! Костёр проголодался…" : "Бать, тебе нормально?")
                        : FireShot ? "Нормаааальнооо!" : "")
                    : dialog ? "" : noticeTime > 0 ? notice : Wind > 0 ? "Порыв ветра!" : ""
            };
        }

        /// <summary>
        /// Counts down to the firefly's time, then shows a waiting line until the reveal allows it
        /// to appear, then asks the player to catch it.
        /// </summary>
        private string FireflyGoal(float spawnTime, bool visible, string direction)
        {
            int seconds = Mathf.CeilToInt(spawnTime - Clock);
            if (seconds > 0) return $"Светлячок {direction}\nЧерез {seconds} с";
            if (!visible) return "Туман отступает…";
            return "Поймай светлячка " + direction;
        }
        /// <summary>
        /// Advances a page turn in progress, or reads hover and clicks on the arrows; only one page
        /// turn runs at a time.
        /// </summary>
        private void UpdateInstructionPage(float dt)
        {
            if (pageTurnRemaining > 0)
            {
                pageTurnRemaining = Mathf.Max(0, pageTurnRemaining - dt);
                // The text switches at the midpoint of the 0.34 s turn, when the leaf is
                // narrowest.
                if (pageTurnRemaining <= .17f) instructionPage = nextInstructionPage;
                return;
            }
            var mouse = Mouse.current;
            if (!HasInstructionArt || mouse == null) return;
            Vector2 point = mouse.position.ReadValue();
            // Arrows count only where a page exists in that direction, so a click at either end or
            // off the arrows changes nothing.
            int hovered = 0;
            if (instructionPage > 0 && RectTransformUtility.RectangleContainsScreenPoint(prevPageArrow.rectTransform, point)) hovered = -1;
            else if (instructionPage < Instructions.Length - 1 && RectTransformUtility.RectangleContainsScreenPoint(nextPageArrow.rectTransform, point)) hovered = 1;
            if (hoveredPageArrow != hovered)
            {
                hoveredPageArrow = hovered;
                if (hovered != 0) PlayHoverSound();
            }
            if (!mouse.leftButton.wasPressedThisFrame) return;
            int target = Mathf.Clamp(instructionPage + hovered, 0, Instructions.Length - 1);
            if (target == instructionPage) return;
            nextInstructionPage = target;
            pageTurnRemaining = PageTurnDuration;
            if (pageTurnSound) sound.PlayOneShot(pageTurnSound, .45f);
        }
        /// <summary>
        /// Animates the turning leaf from pageTurnRemaining. With no turn running, age is 1, which
        /// gives full width, no offset and no shade.
        /// </summary>
        private void DrawInstructionPage()
        {
            float age = 1 - pageTurnRemaining / PageTurnDuration;
            float arc = Mathf.Sin(age * Mathf.PI);
            // |cos| narrows the leaf to its 0.08 minimum at the midpoint and widens it again.
            float curl = Mathf.Max(.08f, Mathf.Abs(Mathf.Cos(age * Mathf.PI)));
            instructionLeaf.localScale = new Vector3(curl, 1, 1);
            // The leaf shifts up to 32 left in the first half of the turn and right in the second.
            instructionLeaf.anchoredPosition = Vector2.right * (arc * (age < .5f ? -1 : 1) * 32f);
            pageShade.color = new Color(.57f, .29f, .12f, arc * .38f);
            prevPageArrow.color = new Color32(72, 41, 37, (byte)(instructionPage > 0 ? 255 : 100));
            nextPageArrow.color = new Color32(72, 41, 37, (byte)(instructionPage < Instructions.Length - 1 ? 255 : 100));
        }
        /// <summary>
        /// The take option appears only while the instructions can still be picked up and the hands
        /// are empty.
        /// </summary>
        private string InstructionFooter()
        {
            string take = Carried < 0 && ItemAvailable(1) ? "E — забрать · Esc — закрыть" : "Esc — закрыть";
            return $"Страница {instructionPage + 1}/{Instructions.Length}     {take}";
        }
        private void OpenRouteMap() { StudyingMap = true; routeMapOpenedAt = TimePassed; }
        internal bool HasRouteArt => routeMap;
        /// <summary>
        /// The map unfolds horizontally from 0.15 to full width over 0.32 s after opening.
        /// </summary>
        internal float RouteMapUnfold => Mathf.SmoothStep(.15f, 1, (TimePassed - routeMapOpenedAt) / .32f);
        internal bool HasCreekArt => creekArt;
        internal bool HasWindArt => windArt;
        internal bool HasInstructionArt { get; private set; }
        internal TrailWolf Wolf => trailWolf;
        /// <summary>
        /// Builds the route map only if its texture loads; otherwise routeMap stays null and the
        /// plain text page is used.
        /// </summary>
        private void BuildRouteMap()
        {
            if (Resources.Load<Texture2D>("NightCampArt/RouteMap") is not { } texture) return;
            routeMap = Rect("Route map", frame, frame.sizeDelta * .5f, frame.sizeDelta);
            // Three thirds of the sheet are hidden one by one as fragments burn.
            for (int i = 0; i < routeFragments.Length; i++)
            {
                var fragment = Rect("Route fragment " + (i + 1), routeMap, new Vector2(300 + i * 300, 341), new Vector2(300, 490)).gameObject.AddComponent<RawImage>();
                // Each fragment shows one third of the same texture by uvRect, side by side across
                // 900 units.
                fragment.texture = texture; fragment.uvRect = new Rect(i / 3f, 0, 1f / 3, 1); fragment.raycastTarget = false;
                routeFragments[i] = fragment;
            }
            var heading = Label("Route map heading", new Vector2(600, 605), new Vector2(500, 55), 34, routeMap);
            heading.font = handwriting; heading.text = "ДОРОГА ДОМОЙ";
            var close = Label("Close route map", new Vector2(600, 72), new Vector2(480, 44), 22, routeMap);
            close.text = "F / Esc — свернуть";
        }
        /// <summary>
        /// Builds the hands-and-paper close-up if its texture loads. The image fills the frame
        /// width plus 12 and keeps the texture's aspect, and the heading, body, shade and arrows
        /// are placed on top.
        /// </summary>
        private void BuildInstructionCloseup()
        {
            if (Resources.Load<Texture2D>("NightCampArt/InstructionCloseup") is not { } texture) return;
            HasInstructionArt = true;
            instructionCloseup = Rect("Instruction close-up", frame, new Vector2(600, 337.5f), frame.sizeDelta);
            var bounds = frame.sizeDelta; float width = bounds.x + 12;
            float height = width * texture.height / texture.width;
            var image = Rect("Hands holding paper", instructionCloseup, bounds * .5f + Vector2.up * 12, new Vector2(width, height)).gameObject.AddComponent<RawImage>();
            image.texture = texture; image.raycastTarget = false;
            var ink = new Color32(72, 41, 37, 255);
            // Heading, body and shade sit on this leaf so the page-turn squash moves them
            // together; the arrows and footer stay put.
            instructionLeaf = Rect("Turning page", instructionCloseup, bounds * .5f, bounds);
            pageShade = Rect("Page fold shadow", instructionLeaf, new Vector2(600, 356), new Vector2(645, 330)).gameObject.AddComponent<Image>();
            pageShade.raycastTarget = false;
            prevPageArrow = MakePageArrow("Previous page", "‹", new Vector2(303, 201), ink);
            nextPageArrow = MakePageArrow("Next page", "›", new Vector2(897, 201), ink);
            instructionHeading = Label("Instruction heading", new Vector2(600, 496), new Vector2(565, 50), 37, instructionLeaf);
            instructionHeading.font = handwriting; instructionHeading.color = ink;
            instructionBody = Label("Instruction body", new Vector2(600, 355), new Vector2(620, 240), 24, instructionLeaf);
            instructionBody.font = handwriting; instructionBody.color = ink; instructionBody.alignment = TextAnchor.MiddleLeft; instructionBody.lineSpacing = 1.15f;
            instructionControls = Label("Instruction controls", new Vector2(600, 201), new Vector2(510, 44), 19, instructionCloseup);
            instructionControls.color = ink; instructionControls.font = hudBold;
        }
        /// <summary>
        /// A tinted backing box behind a larger glyph label, both children of the close-up.
        /// </summary>
        private Text MakePageArrow(string name, string glyph, Vector2 position, Color ink)
        {
            var back = Rect(name + " background", instructionCloseup, position, new Vector2(54, 44)).gameObject.AddComponent<Image>();
            back.color = new Color32(217, 164, 96, 225); back.raycastTarget = false;
            var arrow = Label(name, position, new Vector2(62, 54), 36, instructionCloseup);
            arrow.text = glyph; arrow.font = hudBold; arrow.color = ink;
            return arrow;
        }
        /// <summary>
        /// Every label starts with the HUD font, centred, in the warm cream colour, and ignores
        /// clicks.
        /// </summary>
        private Text Label(string name, Vector2 pos, Vector2 size, int fontSize, RectTransform parent = null)
        {
            GameObject obj = Rect(name, parent ?? frame, pos, size).gameObject;
            Text text = obj.AddComponent<Text>();
            text.font = hudFont; text.fontSize = fontSize; text.alignment = TextAnchor.MiddleCenter;
            text.color = new Color32(255, 231, 197, 255); text.raycastTarget = false;
            return text;
        }
        /// <summary>
        /// Places a centre-anchored rect. The position is given in frame coordinates from the
        /// bottom-left, so 600,337.5 is subtracted; every parent used here is full-frame size,
        /// which keeps that offset correct.
        /// </summary>
        private static RectTransform Rect(string name, RectTransform parent, Vector2 position, Vector2 size)
        {
            RectTransform rect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchorMin = rect.anchorMax = rect.pivot = Vector2.one * .5f;
            rect.anchoredPosition = position - new Vector2(600, 337.5f); rect.sizeDelta = size;
            return rect;
        }
    }
}
