// Stand-in for uGUI (UnityEngine.UI) and TextMeshPro: graphics hold colour, text and enabled state; nothing is drawn.
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public struct Navigation
    {
        /// <summary>
        /// Only None and Automatic are defined in this stub, with Unity's numbers; Unity's
        /// Navigation.Mode also has Horizontal, Vertical and Explicit.
        /// </summary>
        public enum Mode { None = 0, Automatic = 3 }

        public Mode mode { get; set; }
    }

    /// <summary>
    /// Interactable unless it or an enclosing CanvasGroup says otherwise, up to a group that ignores
    /// its parent groups. Automatic navigation moves to the nearest interactable selectable in the
    /// direction, as Unity scores them.
    /// </summary>
    public class Selectable : MonoBehaviour, IMoveHandler, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        private bool _hovered;

        public bool interactable { get; set; } = true;
        public Navigation navigation { get; set; } = new Navigation { mode = Navigation.Mode.Automatic };

        protected virtual void Awake() { }

        public bool IsActive() => isActiveAndEnabled;

        public virtual bool IsInteractable()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                {
                    return false;
                }
                if (group != null && group.ignoreParentGroups)
                {
                    break;
                }
            }
            return interactable;
        }

        protected bool IsHighlighted() => _hovered && IsInteractable();

        public virtual void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);

        public virtual void OnMove(AxisEventData eventData)
        {
            var dir = eventData.moveDir == MoveDirection.Left ? Vector3.left : eventData.moveDir == MoveDirection.Right ? Vector3.right
                : eventData.moveDir == MoveDirection.Up ? Vector3.up : Vector3.down;
            Selectable best = null;
            float bestScore = 0;
            foreach (var other in UnityStandIn.Host.FindAll<Selectable>())
            {
                var d = other.transform.position - transform.position;
                float dot = d.x * dir.x + d.y * dir.y;
                if (other == this || dot <= 0 || !other.isActiveAndEnabled || !other.IsInteractable() || other.navigation.mode == Navigation.Mode.None)
                {
                    continue;
                }
                if (dot / d.sqrMagnitude > bestScore)
                {
                    bestScore = dot / d.sqrMagnitude;
                    best = other;
                }
            }
            if (navigation.mode != Navigation.Mode.None && best != null)
            {
                best.Select();
            }
        }

        /// <summary>
        /// Empty here; Unity's Selectable updates its selection state and colour transition on
        /// select and on deselect.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { }

        public virtual void OnDeselect(BaseEventData eventData) { }

        /// <summary>
        /// Any pointer button selects here, whereas Unity's Selectable returns early unless the
        /// left button was pressed.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable() && navigation.mode != Navigation.Mode.None)
            {
                Select();
            }
        }

        public virtual void OnPointerUp(PointerEventData eventData) { }

        public virtual void OnPointerEnter(PointerEventData eventData) => _hovered = true;

        public virtual void OnPointerExit(PointerEventData eventData) => _hovered = false;
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        /// <summary>
        /// Any pointer button invokes onClick in this stub; Unity's Button ignores clicks that are
        /// not from the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                onClick.Invoke();
            }
        }

        /// <summary>Listeners added at run time are not copied by Instantiate.</summary>
        internal override Object CloneObject()
        {
            var copy = (Button)base.CloneObject();
            copy.onClick = new ButtonClickedEvent();
            return copy;
        }
    }
}

namespace UnityEngine
{
    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    /// <summary>The stand-in font is monospaced: every character shown (a sprite counts as one) is 18 units wide.</summary>
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        private const float kCharacterWidth = 18;

        public string text { get; set; } = "";
        public TMP_FontAsset font { get; set; }

        /// <summary>As of the last mesh update.</summary>
        public float renderedWidth { get; private set; }

        /// <summary>The width the text needs, from the text as it is now.</summary>
        public float preferredWidth => Regex.Replace(Regex.Replace(text, "<sprite[^>]*>", "#"), "<[^>]*>", "").Length * kCharacterWidth;

        /// <summary>An inactive text's mesh is rebuilt only when ignoreActiveState is set.</summary>
        public void ForceMeshUpdate(bool ignoreActiveState = false)
        {
            if (ignoreActiveState || isActiveAndEnabled)
            {
                renderedWidth = preferredWidth;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
