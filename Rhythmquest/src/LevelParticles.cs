using UnityEngine;

/// <summary>
/// One layer of a level's particles.
/// </summary>
public class LevelParticles : MonoBehaviour
{
    /// <summary>
    /// In the menus a layer runs only while its menu is shown.
    /// </summary>
    public void SetActiveMenu(bool active)
    {
        gameObject.SetActive(active);
    }
}
