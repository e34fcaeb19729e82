// A stand-in for the Unity engine's objects, transforms and frame loop. It holds the members that the
// games in src/ and the host example call, and runs Awake, Update, OnDestroy and the mesh rebuild as the
// engine would. There is no renderer: meshes are kept, not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Object carries a name and a destroyed flag that its bool conversion reads. Building a
    /// GameObject registers it with EngineLoop and wires each component, and EngineLoop then drives
    /// every frame. Start and LateUpdate are never called, unlike in Unity.
    /// </summary>
    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;
        /// <summary>Takes effect at the end of the frame, as in the engine.</summary>
        public static void Destroy(Object obj) { if (obj is not null) EngineLoop.PendingDestroy.Add(obj); }
        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : class
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is { } found) return found;
            return null;
        }
        /// <summary>Runs once the component is on its object, before its Awake.</summary>
        internal virtual void Added() { }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
        internal bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy && !destroyed;
    }

    /// <summary>The engine finds Awake, Update and OnDestroy on the game's own classes by name.</summary>
    public class MonoBehaviour : Behaviour { }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new();
        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            EngineLoop.Objects.Add(this);
            foreach (Type type in components) if (type != typeof(RectTransform)) AddComponent(type);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            component.name = name;
            components.Add(component);
            component.Added();
            // Awake runs at once even on an inactive object; Unity waits until the object becomes
            // active.
            EngineLoop.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in components) if (component is T found) return found;
            return null;
        }

        internal List<Component> Components => components;
        /// <summary>
        /// Only flips the flag; Unity would also run OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new();
        internal Transform parent { get; private set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // worldPositionStays is ignored: local scale and rotation stay as they are, while
            // Unity with true changes them to keep the world placement.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
        internal void Detach() => SetParent(null, false);
        /// <summary>
        /// A root always reports 0, and SetSiblingIndex leaves roots alone, whereas Unity orders
        /// root objects in the scene.
        /// </summary>
        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Mathf.Clamp(index, 0, parent.children.Count), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>A plain transform sits at its parent's origin; a RectTransform places itself by its anchors.</summary>
        internal virtual Affine LocalMatrix => Affine.Of(Vector2.zero, localRotation, localScale);
        internal virtual Affine WorldMatrix => parent == null ? LocalMatrix : parent.WorldMatrix * LocalMatrix;
        public Vector3 TransformPoint(Vector3 position) => WorldMatrix.Apply(new Vector2(position.x, position.y));
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = Vector2.one * .5f;
        public Vector2 anchorMax { get; set; } = Vector2.one * .5f;
        public Vector2 pivot { get; set; } = Vector2.one * .5f;
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new(100, 100);

        /// <summary>Moves the lower-left corner and keeps the upper-right one.</summary>
        public Vector2 offsetMin
        {
            set
            {
                Vector2 max = anchoredPosition + Scale(sizeDelta, Vector2.one - pivot);
                sizeDelta = max - value;
                anchoredPosition = value + Scale(sizeDelta, pivot);
            }
        }
        /// <summary>Moves the upper-right corner and keeps the lower-left one.</summary>
        public Vector2 offsetMax
        {
            set
            {
                Vector2 min = anchoredPosition - Scale(sizeDelta, pivot);
                sizeDelta = value - min;
                anchoredPosition = min + Scale(sizeDelta, pivot);
            }
        }

        /// <summary>The rect in local space, around the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>An overlay canvas covers the screen, divided by its scaler's factor.</summary>
        private Canvas OverlayCanvas => GetComponent<Canvas>() is { renderMode: RenderMode.ScreenSpaceOverlay } canvas ? canvas : null;
        private Vector2 Size
        {
            get
            {
                if (OverlayCanvas != null) return new Vector2(Screen.width, Screen.height) * (1 / UI.CanvasScaler.FactorOf(gameObject));
                Vector2 parentSize = parent is RectTransform rt ? new Vector2(rt.rect.width, rt.rect.height) : Vector2.zero;
                return Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
            }
        }

        internal override Affine LocalMatrix
        {
            get
            {
                Rect area = parent is RectTransform rt ? rt.rect : default;
                Vector2 anchor = anchorMin + Scale(anchorMax - anchorMin, pivot);
                Vector2 position = new Vector2(area.x + area.width * anchor.x, area.y + area.height * anchor.y) + anchoredPosition;
                return Affine.Of(position, localRotation, localScale);
            }
        }

        internal override Affine WorldMatrix
        {
            get
            {
                if (OverlayCanvas == null) return base.WorldMatrix;
                float factor = UI.CanvasScaler.FactorOf(gameObject);
                return Affine.Of(new Vector2(Screen.width, Screen.height) * .5f, Quaternion.identity, new Vector3(factor, factor, 1));
            }
        }

        private static Vector2 Scale(Vector2 a, Vector2 b) => new(a.x * b.x, a.y * b.y);
    }

    /// <summary>A flat 2D transform: x' = a x + c y + tx, y' = b x + d y + ty.</summary>
    internal readonly struct Affine
    {
        private readonly float a, b, c, d, tx, ty;
        private Affine(float a, float b, float c, float d, float tx, float ty) { this.a = a; this.b = b; this.c = c; this.d = d; this.tx = tx; this.ty = ty; }
        internal static Affine Of(Vector2 position, Quaternion rotation, Vector3 scale)
        {
            float angle = rotation.ZRadians, cos = MathF.Cos(angle), sin = MathF.Sin(angle);
            return new Affine(cos * scale.x, sin * scale.x, -sin * scale.y, cos * scale.y, position.x, position.y);
        }
        public static Affine operator *(Affine p, Affine q) => new(
            p.a * q.a + p.c * q.b, p.b * q.a + p.d * q.b, p.a * q.c + p.c * q.d, p.b * q.c + p.d * q.d,
            p.a * q.tx + p.c * q.ty + p.tx, p.b * q.tx + p.d * q.ty + p.ty);
        internal Vector2 Apply(Vector2 v) => new(a * v.x + c * v.y + tx, b * v.x + d * v.y + ty);
        internal Vector2 Invert(Vector2 v)
        {
            float det = a * d - b * c, x = v.x - tx, y = v.y - ty;
            return det == 0 ? new Vector2(float.NaN, float.NaN) : new Vector2((d * x - c * y) / det, (a * y - b * x) / det);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
    }

    public sealed class CanvasRenderer : Component { }

    public sealed class Camera : Behaviour { }

    /// <summary>Overlay canvases only: world space is screen pixels, so the camera is always null.</summary>
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera camera, out Vector2 localPoint)
        {
            // The camera is ignored and the result is always true, even when the matrix cannot be
            // inverted and localPoint comes back NaN; Unity can return false.
            localPoint = rect.WorldMatrix.Invert(screenPoint);
            return true;
        }
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            rect.rect.Contains(rect.WorldMatrix.Invert(screenPoint));
        public static Vector2 WorldToScreenPoint(Camera camera, Vector3 worldPoint) => new(worldPoint.x, worldPoint.y);
    }

    /// <summary>
    /// The engine's part, for the host: RunFrame advances time, calls Update on every enabled behaviour
    /// of an active object, then ends the frame: pending destroys, then the mesh rebuild of every marked
    /// graphic.
    /// </summary>
    public static class EngineLoop
    {
        internal static readonly List<GameObject> Objects = new();
        internal static readonly List<Object> PendingDestroy = new();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new();

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            foreach (GameObject go in Objects.ToArray())
                foreach (Component component in go.Components.ToArray())
                    if (component is Behaviour { isActiveAndEnabled: true }) Call(component, "Update");
            EndFrame();
        }

        private static void EndFrame()
        {
            while (PendingDestroy.Count > 0)
            {
                Object obj = PendingDestroy[0];
                PendingDestroy.RemoveAt(0);
                if (obj.destroyed) continue;
                // A destroyed component stays in its object's list, so GetComponent still finds
                // it, and no OnDestroy runs for it; Unity removes it and calls OnDestroy.
                if (obj is GameObject go) { go.transform.Detach(); DestroyTree(go.transform); }
                else obj.destroyed = true;
            }
            UI.Graphic.RebuildMarked();
        }

        private static void DestroyTree(Transform transform)
        {
            GameObject go = transform.gameObject;
            go.destroyed = true;
            Objects.Remove(go);
            foreach (Component component in go.Components)
            {
                component.destroyed = true;
                Call(component, "OnDestroy");
            }
            foreach (Transform child in transform.children.ToArray()) DestroyTree(child);
        }

        /// <summary>Calls a parameterless method that the component's class declares, private or not.</summary>
        internal static void Call(Component component, string method)
        {
            Type type = component.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = info;
            }
            // Exceptions from Awake, Update or OnDestroy propagate and stop the frame; Unity logs
            // them and goes on with other scripts.
            info?.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
