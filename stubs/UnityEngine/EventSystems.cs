// Stand-in for UnityEngine.EventSystems: the event system sends the stand-in device's UI actions (navigate, submit, point, click) to the selected object and to the UI under the pointer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.InputSystem;

namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped; Unity's BaseEventData keeps it, and reads its
        /// selected object through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    /// <summary>
    /// Reads the actions named Navigate, Submit, Point and Click. The UI under the pointer is the
    /// last object in hierarchy order whose RectTransform holds the point (UI positions are screen
    /// pixels) and that takes pointer events, with every enclosing CanvasGroup blocking raycasts.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private readonly InputAction _navigate = new InputAction("Navigate");
        private readonly InputAction _submit = new InputAction("Submit");
        private readonly InputAction _point = new InputAction("Point");
        private readonly InputAction _click = new InputAction("Click");
        private GameObject _hovered;
        private GameObject _pressed;
        private Vector2 _pressPoint;

        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only the hovered object counts, and Raycast hits only objects that carry an enabled
        /// event handler; Unity's check is true over any UI element that is a raycast target.
        /// </summary>
        public bool IsPointerOverGameObject() => _hovered != null;

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
            {
                return;
            }
            var data = new BaseEventData(this);
            Send<IDeselectHandler>(currentSelectedGameObject, h => h.OnDeselect(data));
            currentSelectedGameObject = selected;
            Send<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        protected virtual void OnEnable()
        {
            current = this;
            foreach (var action in new[] { _navigate, _submit, _point, _click })
            {
                action.Enable();
            }
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        protected virtual void Update()
        {
            if (_navigate.triggered)
            {
                var v = _navigate.ReadValue<Vector2>();
                var dir = Mathf.Abs(v.x) > Mathf.Abs(v.y) ? (v.x < 0 ? MoveDirection.Left : MoveDirection.Right) : (v.y < 0 ? MoveDirection.Down : MoveDirection.Up);
                var data = new AxisEventData(this) { moveVector = v, moveDir = dir };
                Send<IMoveHandler>(currentSelectedGameObject, h => h.OnMove(data));
            }
            if (_submit.triggered)
            {
                var data = new BaseEventData(this);
                Send<ISubmitHandler>(currentSelectedGameObject, h => h.OnSubmit(data));
            }

            var pointer = new PointerEventData(this) { position = _point.ReadValue<Vector2>() };
            var hit = Raycast(pointer.position);
            if (hit != _hovered)
            {
                Send<IPointerExitHandler>(_hovered, h => h.OnPointerExit(pointer));
                _hovered = hit;
                Send<IPointerEnterHandler>(hit, h => h.OnPointerEnter(pointer));
            }
            if (_click.triggered)
            {
                _pressed = hit;
                _pressPoint = pointer.position;
                Send<IPointerDownHandler>(hit, h => h.OnPointerDown(pointer));
            }
            else if (_pressed != null && _click.ReadValue<float>() <= 0.5f)
            {
                var pressed = _pressed;
                _pressed = null;
                Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(pointer));
                if (hit == pressed)
                {
                    Send<IPointerClickHandler>(pressed, h => h.OnPointerClick(pointer));
                }
            }
            else if (_pressed != null && pointer.position != _pressPoint)
            {
                // Any change of pointer position while pressed is a drag, with no distance
                // threshold and none of the begin-drag or end-drag calls that Unity's input module
                // makes.
                _pressPoint = pointer.position;
                Send<IDragHandler>(_pressed, h => h.OnDrag(pointer));
            }
        }

        private static void Send<T>(GameObject target, Action<T> send)
        {
            if (target == null)
            {
                return;
            }
            foreach (var handler in target.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.isActiveAndEnabled)
                {
                    send(handler);
                }
            }
        }

        private static GameObject Raycast(Vector2 point)
        {
            GameObject hit = null;
            foreach (var root in UnityStandIn.Host.AllGameObjects().Where(g => g.transform.parent == null))
            {
                Visit(root.transform, point, ref hit);
            }
            return hit;
        }

        private static void Visit(Transform t, Vector2 point, ref GameObject hit)
        {
            var go = t.gameObject;
            var group = go.GetComponent<CanvasGroup>();
            if (!go.activeSelf || (group != null && !group.blocksRaycasts))
            {
                return;
            }
            // Events go to the hit object alone; Unity hits raycast-target graphics and passes
            // pointer events up to the nearest parent that has a handler.
            if (t is RectTransform rect && go.GetComponents<IEventSystemHandler>().Any(h => !(h is Behaviour b) || b.isActiveAndEnabled))
            {
                var local = rect.InverseTransformPoint(point);
                if (rect.rect.Contains(local))
                {
                    hit = go;
                }
            }
            foreach (Transform child in t)
            {
                Visit(child, point, ref hit);
            }
        }
    }
}
