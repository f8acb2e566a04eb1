using TorvaLix;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The medal a level was cleared with, shown as its sprite.
/// </summary>
public class MedalIcon : MonoBehaviour
{
    public enum MedalType
    {
        None,
        Bronze,
        Silver,
        Gold,
        Perfect,
    }

    public MedalType Type { get; private set; }

    /// <summary>
    /// The sprite and the translation key of the medal, e.g. "medal_gold".
    /// </summary>
    private string Name => "medal_" + Type.ToString().ToLowerInvariant();

    public void Switch(MedalType type)
    {
        Type = type;
        this.GetRequiredComponent<Image>().sprite = Resources.Load<Sprite>("Sprites/" + Name);
    }

    public string GetUapString()
    {
        return GlobalAutoLoad.Translate(Name);
    }
}
