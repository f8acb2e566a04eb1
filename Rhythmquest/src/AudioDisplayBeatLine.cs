/*
 * Drives one draggable beat marker in the audio display. It fades in and out, flashes on demand,
 * and is tinted by its beat kind and by pointer state. Pointer presses set Dragging and forward
 * PointerDown and PointerUp to the owner's callbacks. Drag motion is not taken from Unity's drag
 * events: LateUpdate polls the mouse and invokes Drag. It does so first once the pointer has moved
 * more than one pixel from the press point, and then every frame until release. Two alphas are
 * kept apart: _alpha fades the colour, while the CanvasGroup alpha, set by Show and Hide, gates
 * input.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class AudioDisplayBeatLine : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private RawImage _flash;

    private RawImage _image;
    [SerializeField] private RawImage _handle;

    public Action PointerDown;
    public Action PointerUp;
    public Action<PointerEventData> Drag;
    [NonSerialized] public bool FadingIn = true;
    [NonSerialized] public bool ShowHandle = true;

    [NonSerialized] public bool FirstBeat;

    [NonSerialized] public bool MeasureBeat;
    private bool _hovering;
    private float _alpha = 1;
    private CanvasGroup _canvas;
    [NonSerialized] public bool Dragging;
    private Vector2? _dragStartPos;

    public Color Color
    {
        set => _image.color = value;
    }

    /// <summary>
    /// Sets the overlay fully opaque; LateUpdate then fades it out at 3 per second, taking about a
    /// third of a second.
    /// </summary>
    public void Flash()
    {
        var col = _flash.color;
        col.a = 1f;
        _flash.color = col;
    }

    public void Hide()
    {
        var col = _flash.color;
        col.a = 0;
        _flash.color = col;
        _hovering = false;
        _canvas.alpha = 0;
        // A line hidden mid-drag keeps taking input so the drag can finish; OnPointerUp
        // re-evaluates this on release.
        _canvas.interactable = Dragging;
        _canvas.blocksRaycasts = Dragging;
        FadingIn = false;
    }

    public void Show(float x)
    {
        transform.SetPositionX(x);
        _canvas.alpha = 1;
        _canvas.interactable = true;
        _canvas.blocksRaycasts = true;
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
        // Input is restored only if the line is visibly shown and still fading in.
        _canvas.interactable = _canvas.alpha > 0.5f && FadingIn;
        _canvas.blocksRaycasts = _canvas.alpha > 0.5f && FadingIn;
    }

    public void OnDrag(PointerEventData eventData)
    {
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
        _image = GetComponent<RawImage>();
        _canvas = GetComponent<CanvasGroup>();
    }

    protected virtual void Start()
    {
        Hide();
    }

    protected virtual void LateUpdate()
    {
        var target = FadingIn ? 1 : 0;
        // Moves 3 per second, so a full fade between 0 and 1 takes about 0.33 s.
        _alpha = Mathf.MoveTowards(_alpha, target, Time.deltaTime * 3);
        _canvas.interactable = _canvas.alpha > 0.5f && FadingIn;
        _canvas.blocksRaycasts = _canvas.alpha > 0.5f && FadingIn;

        _image.color = GetColor();
        _handle.color = GetColor();
        _handle.gameObject.SetActive(ShowHandle);

        var col = _flash.color;
        col.a = Mathf.Clamp01(col.a - Time.deltaTime * 3);
        _flash.color = col;

        if (Dragging)
        {
            // Presses that stay within one pixel (squared distance ≤ 1) report no drag; once
            // exceeded, the start point is cleared and Drag fires every frame.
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
        // Priority runs dragging, then hover, then idle; the first beat uses red shades.
        if (FirstBeat)
        {
            if (Dragging)
                return new Color(0, 1, 1, _alpha);

            if (_hovering)
                return new Color(1, 0, 1, _alpha);

            return new Color(1, 0, 0, _alpha);
        }

        if (MeasureBeat)
        {
            if (Dragging)
                return new Color(1, 0, 1, _alpha);

            if (_hovering)
                return new Color(1, 1, 0, _alpha);

            return new Color(1, 1, 1, _alpha);
        }

        if (Dragging)
            return new Color(1, 0, 1, _alpha);

        if (_hovering)
            return new Color(1, 1, 0, _alpha);

        // Ordinary idle beats are dimmer; for example, _alpha 0.5 gives 0.3.
        return new Color(1, 1, 1, 0.6f * _alpha);
    }
}
