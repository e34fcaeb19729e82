/*
 * Builds and animates the sprite layer of a scrolling night camp scene in Unity UI, and adds two
 * small UI widgets. CampIllustrations loads art from Resources, creates RawImage sprites and
 * NightCampDrawing layers once in its constructor, then each Update reads the NightCamp state to
 * position, tint, animate and depth-sort them. World positions are turned into screen positions by
 * subtracting the camera X. When the atlas fails to load, the constructor and every instance
 * method return early, so no objects are created. CampMenuButton eases a surface's scale and
 * offset toward its selection state, and ForestPlate draws an image whose left sixth can fade in
 * from transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace QuaneVel {
internal sealed class CampIllustrations {
    /// <summary>
    /// Base points are set relative to NightCamp's anchor positions, so moving an anchor moves the
    /// art with it.
    /// </summary>
    internal static readonly Vector2 TentBase = NightCamp.Tent + new Vector2(-7f, -12f);
    /// <summary>
    /// Resting anchored position of the backpack badge in the frame; Update lifts it while the duck
    /// alerts and lerps it toward the close-up spot.
    /// </summary>
    internal static readonly Vector2 BackpackHudBase = new Vector2(144f, 24f);
    internal static readonly Vector2 BackpackBase = NightCamp.Duck + new Vector2(-16f, -10f);
    internal static readonly Vector2 FireBase = NightCamp.Fire + Vector2.down * 12f;
    internal static readonly Vector2 Log = new Vector2(1290f, 407f), Rock = new Vector2(-312f, 367f), ForkRock = new Vector2(622f, 350f);
    /// <summary>
    /// Source pixel rectangles in the forest sheet, picked by PlantKind.
    /// </summary>
    static readonly RectInt[] PlantRegions = new RectInt[]{
        new RectInt(1020, 240, 454, 216), new RectInt(72, 628, 440, 279), new RectInt(634, 674, 256, 201), new RectInt(1023, 609, 453, 299)};
    static readonly Vector2[] PlantPositions = new Vector2[]{
        new Vector2(-613f,164f), new Vector2(-543f,435f), new Vector2(-345f,450f), new Vector2(-122f,149f), new Vector2(36f,480f), new Vector2(124f,210f), new Vector2(286f,525f), new Vector2(306f,123f), new Vector2(358f,398f), new Vector2(527f,506f), new Vector2(655f,148f), new Vector2(747f,538f), new Vector2(842f,434f), new Vector2(890f,130f), new Vector2(1096f,189f), new Vector2(1184f,485f), new Vector2(1370f,497f), new Vector2(1450f,137f), new Vector2(1554f,438f), new Vector2(1766f,150f), new Vector2(1825f,501f), new Vector2(1984f,424f), new Vector2(2104f,176f), new Vector2(2180f,505f)
    };
    /// <summary>
    /// For i = 3k + r this is (4k + r) % 4 = r, so kinds cycle 0, 1, 2 with the index.
    /// </summary>
    static int PlantKind(int i) { return (i + i / 3) % 4; }
    /// <summary>
    /// Kind 2 is narrow at 36..53; other kinds are 65..130. For example i = 3 gives 65 + 57 % 66 =
    /// 122 and i = 1 gives 84.
    /// </summary>
    static float PlantWidth(int i) { return PlantKind(i) == 2 ? 36f + (i * 7 % 18) : 65f + (i * 19 % 66); }
    /// <summary>
    /// On the trail each plant is re-laid out: x wraps into [0, 1200) and drifts with TrailStretch
    /// and TrailStage; even indices sit in a low band at y 131..195 and odd ones in a high band at
    /// y 458..522.
    /// </summary>
    static Vector2 PlantPosition(NightCamp game, int i) {
        Vector2 value = PlantPositions[i];
        if (!game.InTrail) return value;
        return new Vector2(Mathf.Repeat(value.x + 170f * game.TrailStretch + 73f * game.TrailStage, 1200f),
            i % 2 == 0 ? 131f + i * 17 % 65 : 458f + i * 23 % 65);
    }
    /// <summary>
    /// Point-in-ellipse test with half-axes width and height; the strict &lt; 1 leaves points
    /// exactly on the rim outside.
    /// </summary>
    internal static bool Footprint(Vector2 point, Vector2 center, float width, float height) {
        Vector2 offset = point - center;
        return offset.x * offset.x / (width * width) + offset.y * offset.y / (height * height) < 1f;
    }
    /// <summary>
    /// Only wide non-kind-2 plants block. For i = 3 (width 122) the blocking ellipse is 42.7 by
    /// 18.5, centred 9 px right of and 11 px above the plant's base. For i = 1 (width 84) the plant
    /// is skipped.
    /// </summary>
    internal bool PlantsBlock(NightCamp game, Vector2 point) {
        if (!Available) return false;
        for (int i = 0; i < PlantPositions.Length; i++) {
            if (PlantKind(i) == 2 || PlantWidth(i) < 86f) continue;
            float width = PlantWidth(i);
            Vector2 trunk = PlantPosition(game, i) + new Vector2(i % 2 == 0 ? 9f : -9f, 11f);
            if (Footprint(point, trunk, width * 0.35f, 13f + width * 0.045f)) return true;
        }
        return false;
    }
    readonly Texture2D atlas = Resources.Load<Texture2D>("NightCampArt/CampSprites");
    readonly Texture2D vegetation = Resources.Load<Texture2D>("NightCampArt/ForestSprites");
    /// <summary>
    /// Gates every method, because the constructor leaves all sprite fields null when the atlas is
    /// missing.
    /// </summary>
    internal bool Available => atlas != null;
    readonly RawImage tent, backpack, backpackHud, pit, boy, idleBoy, nearLeg, farLeg, flame;
    readonly Text duckCall;
    readonly RawImage[] plants;
    readonly RectTransform sorted, fireGroup, heroGroup;
    readonly NightCampDrawing fireDetails, heroDetails, heldItem, mapDetails, logDetails, rockDetails, trailDetails;
    /// <summary>
    /// Reused every frame as the list of sorted layer children and their depth keys, so it is
    /// cleared before refilling.
    /// </summary>
    readonly List<(Transform transform, float depth)> depth = new List<(Transform, float)>(34);
    internal CampIllustrations(RectTransform frame, NightCampDrawing worldDrawing) {
        // Returning here leaves all sprites and drawings unset; Update and PlaceBackpackHud rely
        // on the same check.
        if (!Available) return;
        // The sorted layer sits directly above the world drawing, so all sprites draw over the
        // base scene.
        sorted = Layer(frame, "World depth order"); sorted.SetSiblingIndex(worldDrawing.transform.GetSiblingIndex() + 1);
        fireGroup = Layer(sorted, "Campfire depth group"); heroGroup = Layer(sorted, "Hero depth group");
        fireDetails = MakeDetails(fireGroup, worldDrawing.Game, NightCampDrawing.DepthPart.Fire);
        heroDetails = MakeDetails(heroGroup, worldDrawing.Game, NightCampDrawing.DepthPart.Hero);
        mapDetails = MakeDetails(sorted, worldDrawing.Game, NightCampDrawing.DepthPart.Map);
        logDetails = MakeDetails(sorted, worldDrawing.Game, NightCampDrawing.DepthPart.Log);
        rockDetails = MakeDetails(sorted, worldDrawing.Game, NightCampDrawing.DepthPart.Rock);
        trailDetails = MakeDetails(sorted, worldDrawing.Game, NightCampDrawing.DepthPart.Trail);
        plants = new RawImage[PlantPositions.Length];
        for (int i = 0; i < plants.Length; i++) {
            float width = PlantWidth(i); var region = PlantRegions[PlantKind(i)];
            // Without the forest sheet, every plant falls back to the same region of the main
            // atlas.
            plants[i] = vegetation != null ? Sprite(sorted, "Understory " + (i + 1), region.x, region.y, region.width, region.height, width, vegetation)
                : Sprite(sorted, "Understory " + (i + 1), 1061, 623, 423, 290, width);
            if (i % 2 == 1) Flip(plants[i], true);
            // Red steps through 0.73, 0.80 and 0.87 by index, varying the plants' cool tint.
            plants[i].color = new Color(0.73f + (i % 3) * 0.07f, 0.73f, 0.84f);
        }
        tent = Sprite(sorted, "Canvas tent", 46, 67, 448, 383, 185f);
        backpack = Sprite(sorted, "Backpack and duck", 591, 106, 346, 320, 89f);
        // This badge is parented to the frame, not the world layer, so it does not scroll with the
        // camera.
        backpackHud = Sprite(frame, "Backpack HUD", 591, 106, 346, 320, 177f);
        backpackHud.transform.SetAsLastSibling();
        var callObject = new GameObject("Duck call", typeof(RectTransform), typeof(CanvasRenderer), typeof(Text));
        callObject.transform.SetParent(backpackHud.transform, false);
        var callRect = (RectTransform)callObject.transform;
        callRect.anchorMin = callRect.anchorMax = new Vector2(1f, 1f); callRect.anchoredPosition = new Vector2(12f, -6f); callRect.sizeDelta = new Vector2(90f, 32f);
        duckCall = callObject.GetComponent<Text>();
        duckCall.font = Resources.Load<Font>("NightCampArt/Neucha-Regular") ?? Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
        duckCall.fontSize = 23; duckCall.alignment = TextAnchor.MiddleCenter; duckCall.color = new Color32(255, 209, 93, 255);
        duckCall.raycastTarget = false; duckCall.text = "КРЯ!";
        pit = Sprite(fireGroup, "Stone ring and logs", 1055, 171, 435, 240, 132f);
        // Kept first in the fire group so the flame and the fire drawing render on top of it.
        pit.transform.SetAsFirstSibling();
        flame = Sprite(fireGroup, "Living flame", 602, 551, 326, 402, 104f);
        // Boot widths use the body's scale (86 px per 368 source px), so the parts match. The
        // top-centre pivot set below lets the boots rotate about the hip.
        farLeg = Sprite(heroGroup, "Far boot", 288, 887, 100, 80, 86f / 368f * 100f);
        nearLeg = Sprite(heroGroup, "Near boot", 175, 887, 113, 80, 86f / 368f * 113f);
        farLeg.rectTransform.pivot = nearLeg.rectTransform.pivot = new Vector2(0.5f, 1f);
        boy = Sprite(heroGroup, "Scarf boy", 72, 551, 368, 340, 86f);
        var idle = Resources.Load<Texture2D>("NightCampArt/HeroIdle");
        // The size gives a height of 97 px. The uv rect is reset to full because Sprite computes
        // it for the 1536×1024 atlas.
        if (idle != null) { idleBoy = Sprite(heroGroup, "Idle with lowered scarf", 0, 0, idle.width, idle.height, 97f * idle.width / idle.height, idle); idleBoy.uvRect = new Rect(0, 0, 1, 1); }
        heldItem = MakeDetails(heroGroup, worldDrawing.Game, NightCampDrawing.DepthPart.HeldItem);
    }
    /// <summary>
    /// Moves the badge into the HUD's current sibling slot, so its draw order follows the HUD's
    /// place in the frame.
    /// </summary>
    internal void PlaceBackpackHud(RectTransform frame, Transform hud) { // After HUD exists.
        if (!Available) return;
        backpackHud.transform.SetParent(frame, false); backpackHud.transform.SetSiblingIndex(hud.GetSiblingIndex());
    }
    internal void Update(NightCamp game) {
        if (!Available) return;
        float cam = game.CameraX; var fire = NightCamp.Fire;
        depth.Clear();
        for (int i = 0; i < plants.Length; i++) { var at = PlantPosition(game, i); Place(plants[i], at, cam); depth.Add((plants[i].transform, at.y + 11f)); }
        // Light falls off linearly to zero at 285 units from the fire; at 114 units it is 0.6.
        float light = Mathf.Clamp01(1f - Vector2.Distance(game.Player, fire) / 285f);
        // Heat is 0 when the fire is out or Ending is 1, fixed at 0.35 at dawn, and otherwise Heat
        // / 78 clamped to 0..1.
        bool burning = game.Lit && game.Ending != 1; float heat = burning ? (game.Dawn ? 0.35f : Mathf.Clamp01(game.Heat / 78f)) : 0f;
        tent.enabled = pit.enabled = !game.InTrail;
        backpack.enabled = !game.InTrail && !game.HasBackpack;
        backpackHud.gameObject.SetActive(game.HasBackpack);
        // The bob envelope ramps in over the first 0.5 of DuckAlert, then follows
        // |sin(16·DuckAlert)|. Zoom blends the badge toward the close-up position and scale.
        float alert = Mathf.Abs(Mathf.Sin(game.DuckAlert * 16f)) * Mathf.Clamp01(game.DuckAlert * 2f), zoom = game.DuckHudCloseup;
        backpackHud.rectTransform.anchoredPosition = Vector2.Lerp(BackpackHudBase + Vector2.up * (alert * 14f), new Vector2(375f, 253f), zoom);
        backpackHud.transform.localScale = Vector3.one * Mathf.Lerp(1.375f, 2.35f, zoom);
        backpackHud.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(game.DuckAlert * 16f) * alert * 9f);
        duckCall.enabled = game.DuckAlert > 0f;
        Place(tent, TentBase, cam); Place(backpack, BackpackBase, cam); Place(pit, fire + new Vector2(0f, -31f), cam);
        tent.color = Color.Lerp(new Color(0.81f, 0.79f, 0.92f), Color.white, heat * .64f);
        pit.color = Color.Lerp(new Color(0.63f, 0.6f, 0.79f), Color.white, heat);
        flame.enabled = burning && !game.InTrail; Place(flame, fire + new Vector2(0f, 3f), cam);
        // Pulse is subtracted from x and added to y, so the flame squashes and stretches. At heat
        // 1 with no flash or overfeed the base scale is 0.9.
        float pulse = Mathf.Sin(game.TimePassed * 14f) * .045f, scale = .36f + heat * .54f + game.Flash * .19f + game.OverfeedGrowth * 1.35f;
        flame.transform.localScale = new Vector3(scale - pulse, scale + pulse, 1f);
        flame.transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Sin(game.TimePassed * 8f) * 3f);
        // Walking pose is used only during free movement; reading, map study, the hunger cutaway
        // or any ending freeze the legs.
        bool walking = game.Moving && !game.Reading && !game.StudyingMap && !game.HungerCutawayActive && game.Ending == 0;
        // The single idle image replaces the three-part boy only when it loaded and the hero is
        // neither walking nor throwing.
        bool framedIdle = idleBoy != null && !walking && game.ThrowPose == 0f;
        boy.enabled = nearLeg.enabled = farLeg.enabled = !framedIdle;
        // Carrying a log slows the stride from 22 to 16 rad/s. Bounce peaks at 3.5 when the legs
        // pass each other (swing 0), and when not walking it becomes a 0.65 breathing sway.
        float phase = game.TimePassed * (game.CarryingLog ? 16f : 22f), swing = walking ? Mathf.Sin(phase) : 0f;
        float bounce = walking ? 3.5f * (1f - Mathf.Abs(swing)) : Mathf.Sin(game.TimePassed * 3f) * .65f;
        float facing = game.Direction, throwArm = game.ThrowPose * 13f;
        var hips = game.Player + new Vector2(-7f * facing, 19f + bounce);
        Color tint = Color.Lerp(new Color(0.81f, 0.82f, 0.98f), Color.white, game.Dawn ? 1f : light * heat);
        // A positive stride lifts the boot by up to 3.5 and tilts it up to 39°, mirrored by
        // facing; the far leg gets -swing so the legs alternate.
        void PoseLeg(RawImage leg, float offset, float stride) {
            Place(leg, hips + new Vector2(offset * facing, Mathf.Max(0f, stride) * 3.5f), cam); Flip(leg, facing < 0f);
            leg.rectTransform.localRotation = Quaternion.Euler(0f, 0f, stride * 39f * facing); leg.color = tint;
        }
        PoseLeg(farLeg, 10.7f, -swing); PoseLeg(nearLeg, -5.7f, swing);
        Place(boy, hips - Vector2.up * .9f, cam); Flip(boy, facing < 0f);
        // The body leans with the stride, tips back by ThrowPose·13° and tips a further 9° when
        // walking with a log. Multiplying by facing mirrors the lean for left-facing.
        boy.rectTransform.localRotation = Quaternion.Euler(0f, 0f, (swing * 4f - throwArm - (walking && game.CarryingLog ? 9f : 0f)) * facing);
        boy.color = tint;
        if (idleBoy != null) {
            idleBoy.enabled = framedIdle;
            Place(idleBoy, game.Player - Vector2.right * (5f * facing), cam);
            // Scale x is set to Direction directly instead of calling Flip, and y adds a 0.9 %
            // breathing stretch.
            idleBoy.transform.localScale = new Vector3(facing, 1f + Mathf.Sin(game.TimePassed * 3f) * .009f, 1f);
            idleBoy.color = tint;
        }
        // The held item lives in the hero group and is redrawn after posing so it tracks the hero.
        heldItem.SetVerticesDirty();
        depth.Add((tent.transform, TentBase.y + 24f)); depth.Add((backpack.transform, BackpackBase.y + 14f));
        depth.Add((fireGroup, FireBase.y)); depth.Add((heroGroup, game.Player.y)); depth.Add((mapDetails.transform, NightCamp.Map.y - 4f));
        depth.Add((logDetails.transform, Log.y + 16f)); depth.Add((rockDetails.transform, Rock.y + 6f));
        // Trail details sort by the fork rock (depth 362) at stage 0 and at a fixed 398
        // afterwards.
        depth.Add((trailDetails.transform, game.TrailStage == 0 ? ForkRock.y + 12f : 398f));
        // Descending y puts the farthest-back (highest) items at low sibling indices, so lower
        // objects draw in front. Every child of the sorted layer is in this list, so indices
        // 0..n-1 cover them all.
        depth.Sort((left, right) => right.depth.CompareTo(left.depth));
        // Indices are only set when they differ, to avoid needless hierarchy changes.
        for (int i = 0; i < depth.Count; i++) if (depth[i].transform.GetSiblingIndex() != i) depth[i].transform.SetSiblingIndex(i);
        fireDetails.SetVerticesDirty(); heroDetails.SetVerticesDirty(); mapDetails.SetVerticesDirty(); logDetails.SetVerticesDirty();
        rockDetails.SetVerticesDirty(); trailDetails.SetVerticesDirty();
    }
    static NightCampDrawing MakeDetails(RectTransform parent, NightCamp game, NightCampDrawing.DepthPart part) {
        // Each drawing gets a full-stretch child layer so its mesh shares the parent's coordinate
        // space.
        var detail = Layer(parent, part.ToString() + " drawing").gameObject;
        detail.AddComponent<CanvasRenderer>(); var drawing = detail.AddComponent<NightCampDrawing>();
        drawing.Game = game; drawing.Part = part; drawing.raycastTarget = false; return drawing;
    }
    static RectTransform Layer(RectTransform parent, string name) {
        var layer = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
        layer.SetParent(parent, false); layer.anchorMin = Vector2.zero; layer.anchorMax = Vector2.one; layer.offsetMin = layer.offsetMax = Vector2.zero;
        return layer;
    }
    /// <summary>
    /// The pivot is at the bottom centre, so placed positions are the sprite's base. Height keeps
    /// the source aspect: the tent is 185 × 383 / 448 ≈ 158 px.
    /// </summary>
    RawImage Sprite(RectTransform layer, string name, int x, int y, int w, int h, float width, Texture2D texture = null) {
        var obj = new GameObject(name, typeof(RectTransform), typeof(CanvasRenderer));
        var rect = obj.GetComponent<RectTransform>(); rect.SetParent(layer, false);
        rect.anchorMin = rect.anchorMax = Vector2.zero; rect.pivot = new Vector2(.5f, 0f);
        rect.sizeDelta = new Vector2(width, width * h / w);
        var image = obj.AddComponent<RawImage>(); image.texture = texture ?? atlas;
        // Atlas pixel rows count from the top, so v is flipped: the tent's y 67, h 383 gives v = 1
        // − 450/1024 ≈ 0.56.
        image.uvRect = new Rect(x / 1536f, 1f - (y + h) / 1024f, w / 1536f, h / 1024f);
        image.raycastTarget = false; return image;
    }
    /// <summary>
    /// Anchors are at the layer's bottom-left, so world x minus camera x scrolls sprites
    /// horizontally.
    /// </summary>
    static void Place(RawImage image, Vector2 position, float cameraX) { image.rectTransform.anchoredPosition = position - Vector2.right * cameraX; }
    static void Flip(RawImage image, bool flipped) { image.transform.localScale = new Vector3(flipped ? -1f : 1f, 1f, 1f); }
}

internal sealed class CampMenuButton : Button {
    internal RectTransform Surface;
    internal System.Action HoverSound;
    /// <summary>
    /// Targets are set on state changes and approached gradually in Update.
    /// </summary>
    float targetScale = 1f, targetOffset;
    public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {
        base.OnPointerEnter(eventData);
        if (IsActive() && IsInteractable()) HoverSound?.Invoke();
    }
    protected override void DoStateTransition(SelectionState state, bool instant) {
        base.DoStateTransition(state, instant);
        // Highlighted or selected grows 3.5 % and rises 3 px; pressed shrinks 4 % and sinks 3 px.
        targetScale = state == SelectionState.Highlighted || state == SelectionState.Selected ? 1.035f : state == SelectionState.Pressed ? .96f : 1f;
        targetOffset = state == SelectionState.Highlighted || state == SelectionState.Selected ? 3f : state == SelectionState.Pressed ? -3f : 0f;
        // Instant transitions snap straight to the target instead of easing.
        if (instant && Surface != null) ApplyPose(1f);
    }
    /// <summary>
    /// The blend is frame-rate independent and uses unscaled time, so it still animates when
    /// timeScale is 0. At 60 fps each frame covers about 36 % of the remaining gap.
    /// </summary>
    void Update() { if (Surface != null) ApplyPose(1f - Mathf.Exp(-27f * Time.unscaledDeltaTime)); }
    void ApplyPose(float blend) {
        float scale = Mathf.Lerp(Surface.localScale.x, targetScale, blend);
        Surface.localScale = new Vector3(scale, scale, 1f);
        Surface.anchoredPosition = Vector2.Lerp(Surface.anchoredPosition, Vector2.up * targetOffset, blend);
    }
}

internal sealed class ForestPlate : RawImage {
    internal bool BlendLeft;
    /// <summary>
    /// Two quads are built over three vertex columns at 0, 1/6 and 1 of the width, with u equal to
    /// the fraction so the texture is not distorted.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper mesh) {
        mesh.Clear(); var rect = GetPixelAdjustedRect();
        for (int column = 0; column < 3; column++) {
            float fraction = column == 0 ? 0 : column == 1 ? 1f / 6f : 1f, x = Mathf.Lerp(rect.xMin, rect.xMax, fraction);
            // With BlendLeft, only the left edge is transparent, so alpha ramps in across the
            // first sixth.
            Color color = this.color; if (BlendLeft && column == 0) color.a = 0f;
            mesh.AddVert(new Vector2(x, rect.yMin), color, new Vector2(fraction, 0f));
            mesh.AddVert(new Vector2(x, rect.yMax), color, new Vector2(fraction, 1f));
            // Each column after the first joins the previous pair: column 1 makes (0,1,3) and
            // (3,2,0).
            if (column != 0) { int pair = column * 2; mesh.AddTriangle(pair - 2, pair - 1, pair + 1); mesh.AddTriangle(pair + 1, pair, pair - 2); }
        }
    }
}
}
