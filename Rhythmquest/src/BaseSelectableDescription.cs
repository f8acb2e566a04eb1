using UnityEngine;

/// <summary>
/// The description a control shows while it is selected: a translation key and the values for its
/// placeholders (null for none).
/// </summary>
public abstract class BaseSelectableDescription : MonoBehaviour
{
    public abstract string DescriptionKey { get; }

    public abstract string[] DescriptionValues { get; }

    public string Description => GlobalAutoLoad.Translate(DescriptionKey, DescriptionValues ?? new string[0]);
}
