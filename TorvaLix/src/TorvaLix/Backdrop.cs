/*
 * Draws a parallax background that follows the render camera. In any draw mode other than Simple
 * it fills the view by stretching one quad and scrolling its UVs. Awake caches the renderer,
 * property block and main camera; the render camera falls back to the main camera if none is set
 * by then. Start copies the sprite, stores its UV rectangle in TexCoord1 and TexCoord2, and
 * switches it to Simple mode. UpdateTiling then rewrites the quad's position, scale and TexCoord0
 * each LateUpdate while SelfUpdate is set, or when a caller drives it with opaque limits.
 */
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.U2D;

namespace TorvaLix {
	[RequireComponent (typeof (SpriteRenderer))]
	public class Backdrop : MonoBehaviour {
		/// <summary>
		/// Scratch buffer shared by all instances, filled in the corner order top-left, top-right,
		/// bottom-left, bottom-right, then copied into the instance's native array.
		/// </summary>
		private static Vector2[] _tempArray = new Vector2[4];

		[SerializeField] private bool _wrapX = true;
		[SerializeField] private bool _wrapY = false;
		/// <summary>
		/// Pulse period in seconds; zero or less turns pulsing off.
		/// </summary>
		[SerializeField] private float _pulseDuration = -1;
		[SerializeField] private float _pulseMin = 1;
		[SerializeField] private float _pulseMax = 1;
		[SerializeField] private float _pulseOffset = 0;
		/// <summary>
		/// With a rate of 1 the backdrop stays fixed in the world at Offset; with 0.5 it moves half
		/// as fast as the camera.
		/// </summary>
		[SerializeField] private Vector2 _cameraScrollRate = Vector2.one;
		public Vector2 Offset;
		public Vector2 NonScaledOffset;
		public bool IsTutorialFloor;
		public bool PixelClamping;

		/// <summary>
		/// Set by UpdateTiling, in the same camera-relative Y space as the parallax offset.
		/// </summary>
		public float OpaqueAbove { get; private set; }
		public float OpaqueBelow { get; private set; }

		private Vector2 _spriteSize;
		private SpriteRenderer _renderer;
		private MaterialPropertyBlock _propertyBlock;
		private Vector2 _spriteUvMin;
		private Vector2 _spriteUvMax;
		/// <summary>
		/// True when the sprite was already in Simple mode at Start; only its position is then
		/// updated.
		/// </summary>
		private bool _simpleRender;
		private BackdropMetadata.Entry _metadata;
		private NativeArray<Vector2> _nativeArray;
		/// <summary>
		/// Keeps OnDestroy from disposing an array that Start never allocated.
		/// </summary>
		private bool _nativeArrayInitialized;

		private Camera _camera;
		private PixelPerfectCamera _pixelPerfectCamera;

		private Camera _renderCamera;

		public SpriteRenderer Renderer {
			get {
				return _renderer;
			}
		}

		public bool SelfUpdate { get; set; }

		public void SetRenderCamera (Camera camera) {
			_renderCamera = camera;
		}

		protected void ConstructBackdrop () {
			_renderer = this.GetRequiredComponent<SpriteRenderer> ();
			_propertyBlock = new MaterialPropertyBlock ();
			_renderer.GetPropertyBlock (_propertyBlock);

			SelfUpdate = true;
			_camera = Camera.main;
			_pixelPerfectCamera = _camera.GetComponent<PixelPerfectCamera> ();

			if (_renderCamera == null) {
				_renderCamera = _camera;
			}
		}

		protected virtual void Awake () {
			ConstructBackdrop ();
		}

		protected virtual void Start () {
			// Persistent because it lives across frames until OnDestroy.
			_nativeArray = new NativeArray<Vector2> (4, Allocator.Persistent);
			_nativeArrayInitialized = true;

			_spriteSize = _renderer.sprite.bounds.size;
			// Looked up before Instantiate, because the copy gets a different name.
			_metadata = BackdropMetadata.Data[_renderer.sprite.name];

			// Works on a copy so the vertex attribute writes below leave the shared sprite asset
			// unchanged.
			_renderer.sprite = Instantiate (_renderer.sprite);

			if (_renderer.sortingOrder < 2) {
				gameObject.layer = LayerMask.NameToLayer ("MenuBackdropsBack");
			}

			if (!IsTutorialFloor) {
				_propertyBlock.SetFloat ("_IsBackground", 1.0f);
				_renderer.SetPropertyBlock (_propertyBlock);
			}

			// Draw modes support is currently unimplemented
			if (_renderer.drawMode == SpriteDrawMode.Simple) {
				_simpleRender = true;
				return;
			}

			// Update the original sprite to only render the relevant 1x1 pixel. This saves some overdraw.
			_renderer.drawMode = SpriteDrawMode.Simple;

			// Min X comes from vertex 0, min Y from vertex 2, max X from vertex 1 and max Y from
			// vertex 0, which matches the corner order of _tempArray.
			Vector2[] spriteUvs = _renderer.sprite.uv;
			_spriteUvMin = new Vector2 (spriteUvs [0].x, spriteUvs [2].y);
			_spriteUvMax = new Vector2 (spriteUvs [1].x, spriteUvs [0].y);
			Vector2 minVector = _spriteUvMin;
			Vector2 maxVector = _spriteUvMax;
			// Insets the vertical range by half a texel at each edge.
			minVector.y += _renderer.sprite.texture.texelSize.y * 0.5f;
			maxVector.y -= _renderer.sprite.texture.texelSize.y * 0.5f;

			// Set UVs to be a single pixel outside of their final texture position. We'll scroll these around to form our repeating texture.
			var vector = new Vector2 (-minVector.x, -minVector.y);
			// All four vertices get the same negated minimum, so the value is constant across the
			// quad.
			_nativeArray [0] = vector;
			_nativeArray [1] = vector;
			_nativeArray [2] = vector;
			_nativeArray [3] = vector;
			_renderer.sprite.SetVertexAttribute (VertexAttribute.TexCoord1, _nativeArray);
			vector = new Vector2 (-maxVector.x, -maxVector.y);
			_nativeArray [0] = vector;
			_nativeArray [1] = vector;
			_nativeArray [2] = vector;
			_nativeArray [3] = vector;
			_renderer.sprite.SetVertexAttribute (VertexAttribute.TexCoord2, _nativeArray);
		}

		protected virtual void OnDestroy () {
			if (_nativeArrayInitialized) {
				_nativeArray.Dispose ();
				_nativeArrayInitialized = false;
			}
		}

		/// <summary>
		/// Runs after all Update calls, so this frame's camera position is read.
		/// </summary>
		protected virtual void LateUpdate () {
			if (SelfUpdate) {
				UpdateTiling (float.NegativeInfinity, float.PositiveInfinity);
			}
		}

		private void UpdateAlpha () {
			if (_pulseDuration <= 0) {
				return;
			}
			// Time is counted in cycles. With min 0.2 and max 1, alpha is 0.2 at cycle start and
			// 1.0 at half a cycle.
			float time = Time.unscaledTime / _pulseDuration + _pulseOffset;
			float alpha = -Mathf.Cos (time * 2 * Mathf.PI) * (_pulseMax - _pulseMin) * 0.5f + ((_pulseMin + _pulseMax) * 0.5f);
			Color color = Renderer.color;
			color.a = alpha;
			Renderer.color = color;
		}

		/// <summary>
		/// Updates this <see cref="Backdrop"/> so that it will render properly.
		/// </summary>
		/// <param name="opaqueBelow">Minimum opaque height.</param>
		/// <param name="opaqueAbove">Maximum opaque height.</param>
		public void UpdateTiling (float opaqueBelow, float opaqueAbove) {
			if (!_renderer.enabled) {
				return;
			}

			// Without a pixel-perfect camera nothing updates, not even alpha.
			if (_pixelPerfectCamera == null) {
				return;
			}

			UpdateAlpha ();
						
			// These are the defaults; fully opaque sprites replace them with metadata-based values
			// below.
			OpaqueBelow = opaqueBelow;
			OpaqueAbove = opaqueAbove;

			Vector2 cameraPos = _renderCamera.transform.position;
			Transform tform = transform;
			float cameraSize = _pixelPerfectCamera.cameraSize.y;
			// Treats the camera as sitting a fifth of cameraSize.y lower.
			float yOffset = 0.19999999f * cameraSize;
			cameraPos = new Vector2 (cameraPos.x, cameraPos.y - yOffset);

			// Example: rate 0.5, camera x 100 and Offset 0 give -50, so the final position is 50.
			float parallaxOffsetX = ((-cameraPos.x + Offset.x) * _cameraScrollRate.x) + NonScaledOffset.x;
			float parallaxOffsetY = ((-cameraPos.y + Offset.y) * _cameraScrollRate.y) + NonScaledOffset.y + 30f;
			parallaxOffsetY -= _metadata.Offset;
			// A fractional metadata offset such as 2.5 adds half a unit.
			if (_metadata.Offset != Mathf.Round (_metadata.Offset)) {
				parallaxOffsetY += 0.5f;
			}
			float pixelsPerUnit = _pixelPerfectCamera.ratioUsed;

			// Optional pixel snap
			if (PixelClamping) {
				// With ratio 4, an offset of 1.3 becomes round(5.2)/4 = 1.25.
				parallaxOffsetX = Mathf.Round (parallaxOffsetX * pixelsPerUnit) / pixelsPerUnit;
				parallaxOffsetY = Mathf.Round (parallaxOffsetY * pixelsPerUnit) / pixelsPerUnit;
			}

			if (_simpleRender) {
				tform.position = cameraPos + new Vector2 (parallaxOffsetX, parallaxOffsetY);
				return;
			}

			const float baseoffset = 1f;
			// The visible range relative to the camera point, padded one unit on each side; the
			// top is extended by 500 more.
			float minX = -_pixelPerfectCamera.cameraSize.x - baseoffset;
			float maxX = _pixelPerfectCamera.cameraSize.x + baseoffset;
			float minY = -_pixelPerfectCamera.cameraSize.y - baseoffset + yOffset;
			float maxY = _pixelPerfectCamera.cameraSize.y + 501f + yOffset;

			// Transparent sprite edges clip the quad at the sprite's own edge.
			if (_metadata.BottomTransparency) {
				minY = Mathf.Max (minY, (_spriteSize.y * -0.5f) + parallaxOffsetY);
			}
			if (_metadata.TopTransparency) {
				maxY = Mathf.Min (maxY, (_spriteSize.y * 0.5f) + parallaxOffsetY);
			}
			// The sprite's bottom edge relative to the camera point.
			float assumedPos = parallaxOffsetY - (_spriteSize.y * 0.5f);
			if (_renderer.color.a >= 1.0f) {
				if (_metadata.OpaqueBelow > 0) {
					// grounding isn't absolutely exact, so lift the bottom by up to one pixel to compensate, so cameras don't think they'll hit sky
					OpaqueBelow = assumedPos + _metadata.OpaqueBelow - 1;
				}
				// A metadata opaque top below the sprite height minus one means the band above it
				// is see-through.
				if (_metadata.OpaqueAbove < _spriteSize.y - 1f) {
					// same logic, but for the top part
					OpaqueAbove = assumedPos + _metadata.OpaqueAbove + 1;
				}
			}
			// near-full clamping
			minY = Mathf.Max (minY, opaqueBelow);
			// Clamps to the caller's arguments, not to the properties that may have been updated
			// above.
			maxY = Mathf.Min (maxY, opaqueAbove);

			// Centre of the background.
			var center = new Vector2 (minX + maxX, minY + maxY) * 0.5f;
			// Size of the background.
			Vector2 size = new Vector2 (maxX - minX, maxY - minY) / _spriteSize;

			// Avoids scaling by the infinite or NaN values that dividing by a zero sprite size
			// produces.
			if (_spriteSize.sqrMagnitude == 0) {
				size = Vector2.one;
			}

			// Optional - pixel snap the main part
			if (PixelClamping) {
				center = new Vector2 (Mathf.Round (center.x), Mathf.Round (center.y));
			}

			// even-height viewport backgrounds are offset one pixel down, so we offset this way to compensate
			if (_spriteSize.y % 2 == 1) {
				center = new Vector2 (center.x, center.y - 0.5f);
			} else {
				center = new Vector2 (center.x, center.y - 1f);
			}

			tform.position = cameraPos + center;
			tform.localScale = size;

			Vector2 spriteUvDimensions = _spriteUvMax - _spriteUvMin;
			Vector2 spriteUvCenter = (_spriteUvMin + _spriteUvMax) * 0.5f;
			// UV units per world unit. Example: a UV span of 0.5 over 20 units gives 0.025.
			Vector2 textureSize = spriteUvDimensions / _spriteSize;

			// Maps each quad edge back into texture space around the sprite centre. Example: minX
			// -21 with a parallax of 0 gives centre minus 0.525.
			float uvMinX = spriteUvCenter.x + ((minX - parallaxOffsetX) * textureSize.x);
			float uvMaxX = spriteUvCenter.x + ((maxX - parallaxOffsetX) * textureSize.x);
			float uvMinY = spriteUvCenter.y + ((minY - parallaxOffsetY) * textureSize.y);
			float uvMaxY = spriteUvCenter.y + ((maxY - parallaxOffsetY) * textureSize.y);

			_tempArray [0] = new Vector2 (uvMinX, uvMaxY);
			_tempArray [1] = new Vector2 (uvMaxX, uvMaxY);
			_tempArray [2] = new Vector2 (uvMinX, uvMinY);
			_tempArray [3] = new Vector2 (uvMaxX, uvMinY);

			// A default NativeArray has length zero, so nothing is written before Start has
			// allocated it.
			if (_nativeArray.Length == 0) {
				return;
			}
			_nativeArray.CopyFrom (_tempArray);
			_renderer.sprite.SetVertexAttribute (VertexAttribute.TexCoord0, _nativeArray);
		}
	}
}
