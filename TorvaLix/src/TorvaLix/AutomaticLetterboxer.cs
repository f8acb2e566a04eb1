/*
 * Sets the attached camera's orthographic size every frame, in edit mode too, so the whole base
 * resolution stays visible at any aspect ratio.
 */
using System.Linq;
using UnityEngine;

namespace TorvaLix
{
    [RequireComponent(typeof(Camera))]
    [ExecuteInEditMode]
    public class AutomaticLetterboxer : MonoBehaviour
    {
        [SerializeField]
        private Vector2 _baseResolution = new Vector2(1000, 600);
        public Vector2 BaseResolution => _baseResolution;

        private Camera _camera;

        public bool UsingHeight()
        {
            var aspect = _camera.aspect;
            var baseHeight = _baseResolution.y * 0.5f;
            // Half the height needed to fit the full base width at this aspect; true means it
            // exceeds half the base height, the case in which Update sizes by width.
            var baseWidth = _baseResolution.x * 0.5f / aspect;
            return baseHeight < baseWidth;
        }

        protected virtual void ConstructAutomaticLetterboxer()
        {
            _camera = this.GetRequiredComponent<Camera>();
        }

        protected virtual void Awake()
        {
            ConstructAutomaticLetterboxer();
        }

        protected virtual void Update()
        {
            var aspect = _camera.aspect;
            var baseHeight = _baseResolution.y * 0.5f;
            var baseWidth = _baseResolution.x * 0.5f / aspect;
            // With base 1000×600: aspect 16/9 gives candidates 300 and about 281, so 300; aspect
            // 4/3 gives 300 and 375, so 375.
            _camera.orthographicSize = Mathf.Max(baseWidth, baseHeight);
        }
    }
}
