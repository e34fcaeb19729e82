// A stand-in for the Unity engine's UI module (UnityEngine.UI) and the events it uses: graphics whose
// meshes are rebuilt at the end of a frame, selectables that take the pointer, and the canvas scaler.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners run in the order added, over a copy, so one added during a call first runs at the
    /// next Invoke. A Graphic marks itself when added and gets a mesh at the first frame end where
    /// it is shown. Selectable subclasses turn a press and release into events.
    /// </summary>
    public class UnityEvent
    {
        private readonly List<System.Action> listeners = new();
        public void AddListener(System.Action call) => listeners.Add(call);
        internal void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T>
    {
        private readonly List<System.Action<T>> listeners = new();
        public void AddListener(System.Action<T> call) => listeners.Add(call);
        internal void Invoke(T value) { foreach (var call in listeners.ToArray()) call(value); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    /// <summary>Keeps the vertices and triangles a graphic gives it; nothing draws them.</summary>
    public sealed class VertexHelper
    {
        internal readonly List<Vector3> Positions = new();
        internal readonly List<int> Triangles = new();
        public int currentVertCount => Positions.Count;
        public void Clear() { Positions.Clear(); Triangles.Clear(); }
        /// <summary>
        /// Colour and uv are dropped and only positions kept, unlike Unity, which stores both.
        /// </summary>
        public void AddVert(Vector3 position, Color color, Vector2 uv) => Positions.Add(position);
        public void AddTriangle(int a, int b, int c) { Triangles.Add(a); Triangles.Add(b); Triangles.Add(c); }
    }

    public class Graphic : MonoBehaviour
    {
        private static readonly HashSet<Graphic> marked = new();
        /// <summary>
        /// Setting the colour does not mark the mesh dirty here, while Unity's Graphic does.
        /// </summary>
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform => (RectTransform)transform;
        /// <summary>The mesh of the last rebuild.</summary>
        internal VertexHelper Mesh { get; private set; }

        internal override void Added() => SetVerticesDirty();
        public void SetVerticesDirty() => marked.Add(this);
        public Rect GetPixelAdjustedRect() => rectTransform.rect;
        /// <summary>A plain quad over the rect in the graphic's colour.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            Rect r = GetPixelAdjustedRect();
            vh.AddVert(new Vector2(r.xMin, r.yMin), color, Vector2.zero);
            vh.AddVert(new Vector2(r.xMin, r.yMax), color, Vector2.up);
            vh.AddVert(new Vector2(r.xMax, r.yMax), color, Vector2.one);
            vh.AddVert(new Vector2(r.xMax, r.yMin), color, Vector2.right);
            vh.AddTriangle(0, 1, 2); vh.AddTriangle(2, 3, 0);
        }

        /// <summary>End of frame: every marked graphic that is shown gets a new mesh; hidden ones wait.</summary>
        internal static void RebuildMarked()
        {
            foreach (Graphic graphic in new List<Graphic>(marked))
            {
                if (graphic.destroyed) { marked.Remove(graphic); continue; }
                if (!graphic.isActiveAndEnabled) continue;
                marked.Remove(graphic);
                var mesh = new VertexHelper();
                graphic.OnPopulateMesh(mesh);
                graphic.Mesh = mesh;
            }
        }
    }

    public class MaskableGraphic : Graphic { }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public Rect uvRect { get; set; } = new(0, 0, 1, 1);
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Sliced }
        public Sprite sprite { get; set; }
        public Type type { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public float lineSpacing { get; set; } = 1;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor { get; set; }
        public Vector2 effectDistance { get; set; }
    }

    public class Outline : Shadow { }

    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public float fadeDuration { get; set; }
    }

    /// <summary>Takes the pointer from the UI input module: Highlighted while it is inside, Pressed while held on it.</summary>
    public class Selectable : MonoBehaviour
    {
        protected enum SelectionState { Normal, Highlighted, Pressed, Selected }
        private bool pointerInside, pointerDown;
        public Graphic targetGraphic { get; set; }
        public ColorBlock colors { get; set; }
        /// <summary>
        /// Always true: no interactable flag or canvas group is checked, as Unity does.
        /// </summary>
        public bool IsInteractable() => true;
        public bool IsActive() => isActiveAndEnabled;

        public virtual void OnPointerEnter(PointerEventData eventData) { pointerInside = true; Transition(); }
        internal void PointerExit() { pointerInside = false; Transition(); }
        internal virtual void PointerDown(Vector2 screenPoint) { pointerDown = true; Transition(); }
        internal virtual void PointerDrag(Vector2 screenPoint) { }
        /// <summary>A release over the same selectable that was pressed is a click.</summary>
        internal virtual void PointerUp(bool click) { pointerDown = false; Transition(); }

        private void Transition() => DoStateTransition(
            pointerInside && pointerDown ? SelectionState.Pressed : pointerInside ? SelectionState.Highlighted : SelectionState.Normal, false);
        /// <summary>
        /// Empty here, so the colours are never applied to targetGraphic; Unity tints it by state.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant) { }
    }

    public class Button : Selectable
    {
        public UnityEvent onClick { get; } = new();
        internal override void PointerUp(bool click) { base.PointerUp(click); if (click) onClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        private bool isOn;
        public UnityEvent<bool> onValueChanged { get; } = new();
        public void SetIsOnWithoutNotify(bool value) => isOn = value;
        internal override void PointerUp(bool click)
        {
            base.PointerUp(click);
            if (click) { isOn = !isOn; onValueChanged.Invoke(isOn); }
        }
    }

    /// <summary>A 0..1 slider: a press or drag puts the value where the pointer is across its rect.</summary>
    public class Slider : Selectable
    {
        private float value;
        public RectTransform fillRect { get; set; }
        public RectTransform handleRect { get; set; }
        public UnityEvent<float> onValueChanged { get; } = new();
        public void SetValueWithoutNotify(float input) => value = Mathf.Clamp01(input);
        internal override void PointerDown(Vector2 screenPoint) { base.PointerDown(screenPoint); PointerDrag(screenPoint); }
        /// <summary>
        /// fillRect and handleRect are never moved, and the pointer is measured against the
        /// slider's own rect; Unity's Slider resizes them and measures against their parent's rect.
        /// </summary>
        internal override void PointerDrag(Vector2 screenPoint)
        {
            RectTransform area = (RectTransform)transform;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(area, screenPoint, null, out Vector2 local);
            float next = Mathf.Clamp01((local.x - area.rect.xMin) / area.rect.width);
            if (next == value) return;
            value = next;
            onValueChanged.Invoke(value);
        }
    }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode { ScaleWithScreenSize }
        public enum ScreenMatchMode { Expand }
        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; }

        /// <summary>Expand fits the whole reference area on the screen: the smaller of the two ratios.</summary>
        internal static float FactorOf(GameObject canvas)
        {
            var scaler = canvas.GetComponent<CanvasScaler>();
            if (scaler == null || scaler.referenceResolution.x <= 0 || scaler.referenceResolution.y <= 0) return 1;
            return Mathf.Min(Screen.width / scaler.referenceResolution.x, Screen.height / scaler.referenceResolution.y);
        }
    }

    public class GraphicRaycaster : MonoBehaviour { }

    public class RectMask2D : MonoBehaviour
    {
        public Vector4 padding { get; set; }
    }
}
