// A stand-in for the Unity Input System package: Keyboard and Mouse whose state the host sets each
// frame, and the UI input module that hands the mouse to the canvas's buttons, toggles and sliders.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.InputSystem
{
    public sealed class ButtonControl
    {
        private int pressedFrame = -1;
        public bool isPressed { get; private set; }
        /// <summary>True only in the frame the button went down.</summary>
        public bool wasPressedThisFrame => isPressed && pressedFrame == Time.frameCount;
        /// <summary>The host's part: the state for the frames it runs next.</summary>
        public void Set(bool pressed)
        {
            if (pressed && !isPressed) pressedFrame = Time.frameCount + 1;
            isPressed = pressed;
        }
    }

    public sealed class Vector2Control
    {
        private Vector2 value;
        public Vector2 ReadValue() => value;
        public void Set(Vector2 position) => value = position;
    }

    public sealed class Keyboard
    {
        public static Keyboard current { get; set; }
        public readonly ButtonControl wKey = new(), aKey = new(), sKey = new(), dKey = new();
        public readonly ButtonControl upArrowKey = new(), downArrowKey = new(), leftArrowKey = new(), rightArrowKey = new();
        public readonly ButtonControl leftShiftKey = new(), eKey = new(), fKey = new(), rKey = new();
        public readonly ButtonControl spaceKey = new(), escapeKey = new();
    }

    /// <summary>Screen pixels, origin bottom-left.</summary>
    public sealed class Mouse
    {
        public static Mouse current { get; set; }
        public readonly ButtonControl leftButton = new();
        public readonly Vector2Control position = new();
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>
    /// Each frame: the topmost raycast target under the mouse, on a canvas with a GraphicRaycaster, leads to
    /// the first Selectable or EventTrigger on it or its parents. That object gets enter and exit; a press on
    /// it, and a release on the same object, make a click; a held press drags a slider.
    /// </summary>
    public class InputSystemUIInputModule : MonoBehaviour
    {
        private GameObject hovered, pressed;

        private void Update()
        {
            Mouse mouse = Mouse.current;
            if (mouse == null) return;
            Vector2 point = mouse.position.ReadValue();
            GameObject target = Target(point);
            if (target != hovered)
            {
                if (hovered) foreach (var c in hovered.Components) if (c is Selectable s) s.PointerExit();
                hovered = target;
                if (hovered)
                {
                    var data = new PointerEventData();
                    foreach (var c in hovered.Components.ToArray())
                    {
                        if (c is Selectable s) s.OnPointerEnter(data);
                        else if (c is EventTrigger trigger) trigger.Raise(EventTriggerType.PointerEnter, data);
                    }
                }
            }
            if (mouse.leftButton.wasPressedThisFrame)
            {
                pressed = target;
                if (pressed) foreach (var c in pressed.Components) if (c is Selectable s) s.PointerDown(point);
            }
            else if (pressed && mouse.leftButton.isPressed)
                foreach (var c in pressed.Components) if (c is Selectable s) s.PointerDrag(point);
            if (pressed && !mouse.leftButton.isPressed)
            {
                GameObject released = pressed;
                pressed = null;
                foreach (var c in released.Components.ToArray()) if (c is Selectable s) s.PointerUp(released == target);
            }
        }

        private static GameObject Target(Vector2 point)
        {
            Graphic top = null;
            foreach (GameObject go in EngineLoop.Objects.ToArray())
                if (go.GetComponent<GraphicRaycaster>() is { } raycaster && raycaster.isActiveAndEnabled) top = Topmost(go.transform, point) ?? top;
            for (Transform t = top ? top.transform : null; t != null; t = t.parent)
                if (t.GetComponent<Selectable>() != null || t.GetComponent<EventTrigger>() != null) return t.gameObject;
            return null;
        }

        /// <summary>Later in the hierarchy draws on top, so the last hit wins.</summary>
        private static Graphic Topmost(Transform root, Vector2 point)
        {
            if (!root.gameObject.activeSelf) return null;
            Graphic top = root.GetComponent<Graphic>() is { enabled: true, raycastTarget: true } graphic &&
                RectTransformUtility.RectangleContainsScreenPoint(graphic.rectTransform, point) ? graphic : null;
            foreach (Transform child in root.children) top = Topmost(child, point) ?? top;
            return top;
        }
    }
}
