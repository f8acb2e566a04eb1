/*
 * Handles a draggable vertical marker in the audio display with the same press-and-poll drag
 * scheme as the beat lines, but without fading or flashing. Show and Hide set the CanvasGroup
 * alpha, and LateUpdate then allows input only while that alpha is above 0.5. Colour is fully
 * opaque: magenta while dragging, green on hover, white otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AudioDisplayLine : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler
{
    [NonSerialized] public bool Dragging;
    public Action PointerDown;
    public Action PointerUp;
    public Action<PointerEventData> Drag;
    private Vector2? _dragStartPos;
    private CanvasGroup _canvas;
    private bool _hovering;
    private RawImage _image;
    [SerializeField] private RawImage _handle;

    public void Show(float x)
    {
        transform.SetPositionX(x);
        _canvas.alpha = 1;
        _canvas.interactable = true;
        _canvas.blocksRaycasts = true;
    }

    public void Hide()
    {
        _canvas.alpha = 0;
        // A line hidden mid-drag keeps taking input until LateUpdate sees alpha 0 on the next
        // frame.
        _canvas.interactable = Dragging;
        _canvas.blocksRaycasts = Dragging;
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _dragStartPos = eventData.position;
        PointerDown?.Invoke();
        Dragging = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        PointerUp?.Invoke();
        Dragging = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _hovering = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _hovering = false;
    }

    protected virtual void Awake()
    {
        _image = this.GetRequiredComponent<RawImage>();
        _canvas = this.GetRequiredComponent<CanvasGroup>();
    }

    protected virtual void LateUpdate()
    {
        _canvas.interactable = _canvas.alpha > 0.5f;
        _canvas.blocksRaycasts = _canvas.alpha > 0.5f;

        _image.color = GetColor();
        _handle.color = GetColor();

        if (Dragging)
        {
            // Motion of at most one pixel since the press is ignored; after that, Drag fires every
            // frame until release.
            if (_dragStartPos is { } startPos)
                if (Vector2.SqrMagnitude(Input.mousePosition.xy() - startPos) <= 1f)
                    return;

            _dragStartPos = null;
            var pointerEventData = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            Drag?.Invoke(pointerEventData);
        }
    }

    private Color GetColor()
    {
        if (Dragging)
            return new Color(1, 0, 1);

        if (_hovering)
            return new Color(0, 1, 0);

        return new Color(1, 1, 1);
    }
}
