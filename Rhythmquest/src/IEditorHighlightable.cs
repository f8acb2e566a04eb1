using UnityEngine;

/// <summary>
/// A level object the editor can highlight: through one renderer, or several.
/// </summary>
public interface IEditorHighlightable
{
    Renderer Renderer => null;

    Renderer[] Renderers => Renderer != null ? new[] { Renderer } : null;
}
