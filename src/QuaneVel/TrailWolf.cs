/*
 * Runs one timed wolf encounter in a UI lane. Begin places the wolf at a fixed entrance; each
 * Update advances a timer through warning, approach, crouch, pounce and retreat phases and reports
 * whether the player escaped or was caught. Draw, called after Update, picks a sprite-sheet frame
 * for the current phase and shows the wolf with its lift and fade. Reset hides it and ends the
 * encounter.
 */
using UnityEngine;
using UnityEngine.UI;

namespace QuaneVel
{
    internal sealed class TrailWolf
    {
        /// <summary>
        /// Phase end times after Begin, in the same units as the dt passed to Update.
        /// </summary>
        const float WarningTime = .48f, ApproachEnd = 1.06f, CrouchEnd = 1.52f, PounceEnd = 1.94f, RetreatEnd = 2.65f;
        internal bool Active { get; private set; }
        /// <summary>
        /// True only during the first WarningTime after Begin, while Draw keeps the sprite hidden.
        /// </summary>
        internal bool EyesOnly { get { return Active && elapsed < WarningTime; } }
        internal Vector2 Position { get; private set; }
        internal float Lift { get; private set; }
        /// <summary>
        /// SmoothStep clamps its input, so Fade stays 1 until PounceEnd and reaches 0 at
        /// RetreatEnd; midway, at about 2.295, it is 0.5.
        /// </summary>
        internal float Fade { get { return Mathf.SmoothStep(1f, 0f, (elapsed - PounceEnd) / (RetreatEnd - PounceEnd)); } }
        internal enum Result { None, Escaped, Caught }
        readonly RawImage sprite;
        readonly Texture2D walk, attack;
        float elapsed;
        Vector2 entrance, crouchPoint, leapTarget;

        internal TrailWolf(RectTransform parent)
        {
            var go = new GameObject("Trail wolf", typeof(RectTransform), typeof(CanvasRenderer));
            go.transform.SetParent(parent, false);
            sprite = go.AddComponent<RawImage>();
            sprite.raycastTarget = false;
            var rect = sprite.rectTransform;
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.pivot = new Vector2(.5f, .23f);
            walk = Resources.Load<Texture2D>("NightCampArt/WolfWalk");
            attack = Resources.Load<Texture2D>("NightCampArt/WolfAttack");
            Reset();
        }

        internal void Begin(float lane)
        {
            elapsed = Lift = 0f;
            // The lane is the y coordinate; the wolf enters at x 1178 and creeps to x 1100.
            entrance = new Vector2(1178f, lane);
            crouchPoint = new Vector2(1100f, lane);
            Position = entrance; Active = true;
        }

        internal void Reset() { Active = false; sprite.enabled = false; }

        internal Result Update(float dt, Vector2 player)
        {
            if (!Active) return Result.None;
            // The earlier time is kept to detect the frame that first crosses CrouchEnd.
            float previous = elapsed; elapsed += dt;
            // Escape wins over everything else, including mid-pounce, once time runs out or the
            // player is left of x 845.
            if (elapsed >= RetreatEnd || player.x < 845f) { Reset(); return Result.Escaped; }
            if (elapsed < CrouchEnd)
            {
                // Before WarningTime the clamped step keeps the wolf at the entrance; after
                // ApproachEnd it holds at the crouch point.
                Position = Vector2.Lerp(entrance, crouchPoint, Mathf.SmoothStep(0f, 1f, (elapsed - WarningTime) / (ApproachEnd - WarningTime)));
                return Result.None;
            }
            // The leap target is fixed once, clamped to x 886..1115 and within 48 of the lane. A
            // dt large enough to skip past PounceEnd still sets it, so the retreat always has a
            // start point.
            if (previous < CrouchEnd)
                leapTarget = new Vector2(Mathf.Clamp(player.x, 886f, 1115f),
                    Mathf.Clamp(player.y, crouchPoint.y - 48f, crouchPoint.y + 48f));
            if (elapsed > PounceEnd)
            {
                Position = Vector2.Lerp(leapTarget, entrance, Mathf.SmoothStep(0f, 1f, (elapsed - PounceEnd) / (RetreatEnd - PounceEnd)));
                Lift = 0f; return Result.None;
            }
            // The pounce spans 0.42; lift peaks at 28 at phase 0.5.
            float phase = Mathf.Clamp01((elapsed - CrouchEnd) / (PounceEnd - CrouchEnd));
            Position = Vector2.Lerp(crouchPoint, leapTarget, Mathf.SmoothStep(0f, 1f, phase));
            Lift = Mathf.Sin(phase * Mathf.PI) * 28f;
            Vector2 distance = player - Position;
            // A catch is possible only from phase 0.65, about elapsed 1.793, in a 49 by 31 box
            // around Position, ignoring lift.
            if (phase >= .65f && Mathf.Abs(distance.x) < 49f && Mathf.Abs(distance.y) < 31f)
            {
                Reset();
                return Result.Caught;
            }
            return Result.None;
        }

        internal void Draw()
        {
            // Hidden during the warning window and when neither sheet loaded.
            sprite.enabled = Active && !EyesOnly && (walk != null || attack != null);
            if (!sprite.enabled) return;
            int column, row, columns; bool retreating = elapsed > PounceEnd;
            if ((elapsed < ApproachEnd || retreating) && walk != null)
            {
                // The walk sheet is a 4x2 grid at 14 frames per unit; elapsed 0.8 gives
                // floor(4.48) = 4, so column 0 of row 1.
                int frame = Mathf.FloorToInt((elapsed - WarningTime) * 14f) % 8;
                column = frame % 4; row = frame / 4; columns = 4; sprite.texture = walk;
            }
            else if (attack != null)
            {
                // Attack sheet, 3x2: frame 0 while approaching without walk art, 1-2 during the
                // crouch, 3-5 during the pounce; elapsed 1.7 gives 3 + 1 = frame 4.
                int frame = elapsed < ApproachEnd ? 0
                    : (elapsed < CrouchEnd ? 1 + Mathf.Min(1, Mathf.FloorToInt((elapsed - ApproachEnd) / .23f))
                        : 3 + Mathf.Clamp(Mathf.FloorToInt((elapsed - CrouchEnd) / .14f), 0, 2));
                column = frame % 3; row = frame / 3; columns = 3; sprite.texture = attack;
            }
            else { column = elapsed < CrouchEnd ? 2 : 0; row = 0; columns = 4; sprite.texture = walk; }
            // Row 0 is the top half of the sheet. For example, walk frame 5 gives uv (0.25, 0,
            // 0.25, 0.5).
            sprite.uvRect = new Rect(column / (float)columns, .5f - row * .5f, 1f / columns, .5f);
            var rect = sprite.rectTransform;
            float height = columns == 4 ? 139f : 119f;
            rect.sizeDelta = new Vector2(154f, height);
            // Position is drawn at this pivot, so changing it shifts where the wolf appears
            // relative to its catch box.
            rect.pivot = new Vector2(.5f, columns == 4 ? (row == 0 ? .202f : .289f) : .23f);
            rect.anchoredPosition = Position + Vector2.up * Lift;
            // Mirrored while approaching and pouncing, unmirrored while retreating.
            rect.localScale = new Vector3(retreating ? 1f : -1f, 1f, 1f);
            sprite.color = new Color(1f, 1f, 1f, Fade);
        }
    }
}
