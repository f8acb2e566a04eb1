/*
 * Pans and zooms the level editor camera. The static entry points act on the single instance
 * stored in Awake, so they only work once that instance exists. A mouse drag records the world
 * point under the cursor when it starts, and each pointer move shifts the camera so that point
 * stays under the cursor. When no drag is active, Update scrolls the camera by the right-stick
 * vector and by virtual-cursor edge scrolling. Zoom eases toward a stepped target chosen by scroll
 * input, and it only reaches the pixel-perfect camera while edit mode is on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TorvaLix;
using UnityEngine.InputSystem;

public class EditorCameraController : MonoBehaviour
{
    /// <summary>
    /// Update multiplies this by the current zoom level, so zoom changes faster when zoomed in
    /// further.
    /// </summary>
    private const float kZoomSpeed = 3f;
    #pragma warning disable
    /// <summary>
    /// Horizontal margin in world units that ClampPosition allows before the start and past the end
    /// of the level.
    /// </summary>
    private const float kCameraXRange = 100;
    /// <summary>
    /// Half-height of the vertical band that ClampPosition allows around the camera-Y curve at the
    /// clamped x.
    /// </summary>
    private const float kCameraYRange = 250;
    #pragma warning enable
    /// <summary>
    /// World units per second added for each screen edge the virtual cursor touches, scaled by
    /// Time.deltaTime in Update.
    /// </summary>
    private const float kEdgeScrollSpeed = 500;
    /// <summary>
    /// Scales InputSchemeManager.EditorScrollVector into world units per second.
    /// </summary>
    private const float kRightStickScrollSpeed = 1000;
    /// <summary>
    /// The virtual cursor must be within this many canvas pixels of an edge to trigger edge
    /// scrolling.
    /// </summary>
    private const float kScrollMargin = 4;
    
    /// <summary>
    /// Assigned in Awake and dereferenced by every static method.
    /// </summary>
    private static EditorCameraController _instance;
    
    /// <summary>
    /// World point grabbed at the start of a drag, or null when no drag is active; while it is set,
    /// Update does no scrolling.
    /// </summary>
    private Vector3? _cameraWorldDragPoint;
    
    #region Zoom
        /// <summary>
        /// Ascending zoom steps. Index 4 (0.7) is the default that Reset applies, and MouseScroll
        /// clamps the index to 0..13.
        /// </summary>
        private List<float> _zoomLevels = new List<float>
        {
            0.3f,
            0.4f,
            0.5f,
            0.6f,
            0.7f,
            0.8f,
            0.9f,
            1,
            1.1f,
            1.25f,
            1.5f,
            1.75f,
            2f,
            3f,
        };
        /// <summary>
        /// Step index chosen by scroll input; _currentZoomLevel eases toward the value at this
        /// index.
        /// </summary>
        private int _targetZoomIndex;
        private float _currentZoomLevel;
        #pragma warning disable
        /// <summary>
        /// Id of the running warp tween, so a new warp or a drag can cancel it.
        /// </summary>
        private int _tweenId = -1;
        #pragma warning enable
    #endregion
    
    private PixelPerfectCamera _pixelPerfectCamera;
    private Camera _camera;
    [SerializeField] private PixelPerfectCanvasScaler _scaler;
    
    #region Input Callbacks
        
        public static void StartDrag()
        {
            var pos = (Vector3)InputSchemeManager.InputActions.UI.Point.ReadValue<Vector2>();
            // Uses the same z as MouseMove, so the world points produced at drag start and during
            // the drag are comparable.
            pos.z = 1;
            _instance._cameraWorldDragPoint = _instance._camera.ScreenToWorldPoint(pos);
            EditorSceneController.OnScrollStart();
        }

        public static void StopDrag()
        {
            _instance._cameraWorldDragPoint = null;
        }
        
    #endregion

    #region Public Static
        public static void WarpToCheckpoint(int index, bool center = false)
        {
            // A negative index selects the last checkpoint; for example, -1 with 5 checkpoints
            // becomes 4.
            if (index < 0)
            {
                index = EditorSceneController.State.EditingChart.Checkpoints.Count - 1;
            }
            
            if (index >= EditorSceneController.State.EditingChart.Checkpoints.Count)
            {
                // The notification shows the 1-based checkpoint number.
                EditorNotificationController.ShowNotification(GlobalAutoLoad.Translate("editor_invalid_checkpoint", index + 1), 1.5f);
                return;
            }

            float xPos = LevelController.Stats.BeatToX(EditorSceneController.State.EditingChart.Checkpoints[index].Beat);

            // Centering aims between this checkpoint and the next one, or the level end for the
            // last checkpoint; for example, x 100 and 300 give 200.
            if (center)
            {
                float nextCheckpointPos = LevelController.Stats.BeatToX(LevelController.EndBeat);

                if (index + 1 < EditorSceneController.State.EditingChart.Checkpoints.Count)
                {
                    nextCheckpointPos = LevelController.Stats.BeatToX(EditorSceneController.State.EditingChart.Checkpoints[(index + 1)].Beat);
                }

                xPos = (xPos + nextCheckpointPos) * 0.5f;
            }

            // Height comes from the ground curve at the chosen x, so the camera follows the
            // terrain.
            float yPos = LevelController.Stats.XToGroundY.Get(xPos);
            
            float xSize = _instance._pixelPerfectCamera.cameraSize.x;
            float ySize = _instance._pixelPerfectCamera.cameraSize.y;
            
            if (!center)
            {
                // Moves the camera 40% of the view width to the right, leaving the checkpoint 10%
                // in from the left edge; for example, width 400 puts the camera at x+160 with its
                // left edge at x-40.
                xPos += xSize * 0.4f;
            }
            
            // Raises the view by 20% of its height so the ground sits below the center.
            yPos += ySize * 0.2f;

            Vector3 position = ClampPosition(new Vector3(xPos, yPos, 0));
            
            // Cancels any previous warp first, so that two tweens never fight over the position.
            LeanTween.cancel(_instance._tweenId);
            _instance._tweenId = LeanTween.move(_instance._camera.gameObject, position, 0.4f)
                .setEaseOutQuad()
                .uniqueId;
        }

        public static void Reset()
        {
            // Index 4 is 0.7. Setting the current level directly skips the easing.
            _instance._targetZoomIndex = 4;

            _instance._currentZoomLevel = _instance._zoomLevels[_instance._targetZoomIndex];
            
            float xSize = _instance._pixelPerfectCamera.cameraSize.x;
            float ySize = _instance._pixelPerfectCamera.cameraSize.y;
            
            // Uses the same 40% and 20% offsets as WarpToCheckpoint, measured from the origin.
            _instance._camera.transform.position = new Vector3(xSize * 0.4f, ySize * 0.2f, 0);

            // Runs Update immediately so the zoom ratio, FOV and clamped position apply now rather
            // than on the next frame.
            _instance.Update();
        }

    #endregion
    
    #region Unity

        protected virtual void Awake()
        {
            _instance = this;
            
            _pixelPerfectCamera = GetComponent<PixelPerfectCamera>();
            _camera = GetComponent<Camera>();
        }

        protected virtual IEnumerator Start()
        {
            InputSchemeManager.InputActions.UI.Point.performed += MouseMove;
            InputSchemeManager.OnNormalizedScroll += MouseScroll;

            Reset();

            // Reset runs again after the first frame ends, so the position is recomputed from the
            // camera size at that point.
            yield return new WaitForEndOfFrame();
            
            Reset();
        }

        protected virtual void OnDestroy()
        {
            InputSchemeManager.InputActions.UI.Point.performed -= MouseMove;
            InputSchemeManager.OnNormalizedScroll -= MouseScroll;

            // Restores the value that Update uses outside edit mode.
            _pixelPerfectCamera.editorZoomRatio = -1;
        }
        
        protected virtual void Update()
        {
            // The step grows with the current zoom; for example, 0.7 at 0.016 s per frame moves
            // 0.016 × 3 × 0.7 ≈ 0.034 toward the target.
            _currentZoomLevel = Mathf.MoveTowards(_currentZoomLevel, _zoomLevels[_targetZoomIndex], Time.unscaledDeltaTime * kZoomSpeed * _currentZoomLevel);

            if (EditorSceneController.EditMode)
            {
                _pixelPerfectCamera.editorZoomRatio = _currentZoomLevel;
            }
            else
            {
                _pixelPerfectCamera.editorZoomRatio = -1;
            }
            
            // Called every frame after the ratio is set, so zoom changes take effect.
            _pixelPerfectCamera.adjustCameraFOV();
            
            // Scrolling is skipped during a drag so it doesn't override the position that
            // MouseMove sets.
            if (_cameraWorldDragPoint == null)
            {
                Vector3 scrollVector = (Vector3)(InputSchemeManager.EditorScrollVector * kRightStickScrollSpeed);
                
                if (EditorVirtualCursorController.Enabled)
                {
                    Vector2 cursorPos = EditorVirtualCursorController.Position;
                     
                    Canvas canvas = _scaler.GetComponent<Canvas>();
                     
                    // Each edge zone is 4 pixels wide, measured against the canvas pixel rect,
                    // where y 0 is the bottom. A cursor in a corner scrolls on both axes.
                    if (cursorPos.x >= 0 && cursorPos.x <= kScrollMargin)
                    {
                        scrollVector += Vector3.left * kEdgeScrollSpeed;
                    }
                     
                    if (cursorPos.x <= canvas.pixelRect.xMax && cursorPos.x >= canvas.pixelRect.xMax - kScrollMargin)
                    {
                        scrollVector += Vector3.right * kEdgeScrollSpeed;
                    }
                     
                    if (cursorPos.y >= 0 && cursorPos.y <= kScrollMargin)
                    {
                        scrollVector += Vector3.down * kEdgeScrollSpeed;
                    }
                     
                    if (cursorPos.y <= canvas.pixelRect.yMax && cursorPos.y >= canvas.pixelRect.yMax - kScrollMargin)
                    {
                        scrollVector += Vector3.up * kEdgeScrollSpeed;
                    }
                }
                
                // Scrolling uses scaled Time.deltaTime, while zoom uses unscaled time.
                _camera.transform.position = ClampPosition(_camera.transform.position + (scrollVector * Time.deltaTime));
            }
        }
        
    #endregion
    
    #region Callbacks

        private void MouseMove(InputAction.CallbackContext context)
        {
            if (InputSchemeManager.InputDisabled)
            {
                return;
            }
            
            if (!EditorSceneController.CanDoMainActions)
            {
                return;
            }
            
            // Moves the camera by (grab point − current world point), so the grabbed point returns
            // under the cursor; for example, grabbed x 10 with the cursor now at world x 12 moves
            // the camera −2.
            if (_cameraWorldDragPoint != null)
            {
                // Stops any warp tween so it doesn't pull the camera away from the drag.
                LeanTween.cancel(_tweenId);
                
                var mousePos = (Vector3)InputSchemeManager.InputActions.UI.Point.ReadValue<Vector2>();
                mousePos.z = 1;
                
                var worldPos = _camera.ScreenToWorldPoint(mousePos);
                _camera.transform.position = ClampPosition((_camera.transform.position - worldPos) + _cameraWorldDragPoint.Value);
            }
        }

        private void MouseScroll(int amount)
        {
            if (InputSchemeManager.InputDisabled)
            {
                return;
            }
            
            if (!EditorSceneController.CanDoMainActions)
            {
                return;
            }
            
            // Adds the scroll steps and clamps the result; for example, index 13 plus 1 stays at
            // 13.
            _targetZoomIndex += amount;
            
            _targetZoomIndex = Mathf.Clamp(_targetZoomIndex, 0, _zoomLevels.Count - 1);
        }
        
    #endregion

    private static Vector3 ClampPosition(Vector3 position)
    {
        // With no level or stats there are no bounds, so the position is returned unchanged,
        // including its z.
        if (!LevelController.Exists || LevelController.Stats == null)
        {
            return position;
        }
        
        float xPos = position.x;
        
        float xMin = -kCameraXRange;
        // X may run from 100 units before the origin to 100 units past the x of the end beat plus
        // 16 beats.
        float xMax = LevelController.Stats.BeatToX(LevelController.EndBeat + 16) + kCameraXRange;
        
        xPos = Mathf.Clamp(xPos, xMin, xMax);
        
        float yPos = position.y;

        // The Y band is taken at the already clamped x, so it stays on the level's camera curve.
        float cameraYValue = LevelController.Stats.XToCameraY.Get(xPos);
        
        float yMin = cameraYValue - kCameraYRange;
        float yMax = cameraYValue + kCameraYRange;
        
        yPos = Mathf.Clamp(yPos, yMin, yMax);

        // Z is forced to 0 on the clamped path.
        return new Vector3(xPos, yPos, 0);
    }
}
