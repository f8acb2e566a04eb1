using TorvaLix;
using UnityEngine;

/// <summary>
/// The run's camera: it keeps the player in the left part of the view at the level's camera height,
/// and each frame updates the interactables in view.
/// </summary>
public class CameraController : MonoBehaviour
{
    private static CameraController _instance;

    private PixelPerfectCamera _camera;

    /// <summary>
    /// Whether x is within the view's half-width times the scale, plus the margin when asked.
    /// </summary>
    public static bool InCameraXView(float x, float viewScale, bool withMargin, float margin)
    {
        float halfWidth = _instance._camera.cameraSize.x * viewScale + (withMargin ? margin : 0);
        return Mathf.Abs(x - _instance.transform.position.x) <= halfWidth;
    }

    protected virtual void Awake()
    {
        _instance = this;
        _camera = GetComponent<PixelPerfectCamera>();
    }

    protected virtual void LateUpdate()
    {
        if (Player.Instance == null || LevelController.Stats == null)
        {
            return;
        }

        // While the editor edits, its own camera controller moves the camera.
        if (!EditorSceneController.EditMode)
        {
            float x = Player.Instance.transform.position.x + _camera.cameraSize.x * 0.4f;
            transform.position = new Vector3(x, LevelController.Stats.XToCameraY.Get(x), transform.position.z);
        }
        foreach (Interactable interactable in Interactable.All)
        {
            if (interactable.isActiveAndEnabled && InCameraXView(interactable.transform.position.x, 1, true, 100))
            {
                interactable.CameraViewUpdate();
            }
        }
    }
}
