using UnityEngine;

namespace TorvaLix {
	/// <summary>
	/// Sizes its camera so that each art pixel covers a whole number of screen pixels, showing at
	/// least the reference height.
	/// </summary>
	[RequireComponent (typeof (Camera))]
	public class PixelPerfectCamera : MonoBehaviour {
		[SerializeField] private float _pixelsPerUnit = 1;
		[SerializeField] private float _referenceHeight = 600;

		/// <summary>Half-extents of the view in world units.</summary>
		public Vector2 cameraSize;
		/// <summary>Screen pixels per world unit.</summary>
		public float ratioUsed = 1;
		/// <summary>View height over the reference height.</summary>
		public float ratioScale = 1;
		/// <summary>Screen pixels per art pixel while the editor zooms; -1 is off.</summary>
		public float editorZoomRatio = -1;

		private Camera _camera;

		public void adjustCameraFOV () {
			float fit = Screen.height / (_referenceHeight * _pixelsPerUnit);
			float ratio = editorZoomRatio > 0 ? editorZoomRatio : Mathf.Max (1, Mathf.Floor (fit));
			ratioUsed = ratio * _pixelsPerUnit;
			ratioScale = fit / ratio;
			cameraSize = new Vector2 (Screen.width, Screen.height) / (2 * ratioUsed);
			_camera.orthographicSize = cameraSize.y;
		}

		protected virtual void Awake () {
			_camera = this.GetRequiredComponent<Camera> ();
			adjustCameraFOV ();
		}

		protected virtual void LateUpdate () {
			adjustCameraFOV ();
		}
	}
}
