using UnityEngine;

/// <summary>
/// The custom level scene's controller.
/// </summary>
public class CustomLevelController : MonoBehaviour
{
    /// <summary>
    /// The level file the scene plays, set by the browser before it loads the scene.
    /// </summary>
    public static string PathToLoad { get; set; }
}
