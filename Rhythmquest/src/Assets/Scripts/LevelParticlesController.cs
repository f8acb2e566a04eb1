using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Holds a level's particle layers, which run by themselves in a level.
    /// </summary>
    public class LevelParticlesController : MonoBehaviour
    {
        [SerializeField]
        protected LevelParticles[] _particles;

        protected virtual void LateUpdate()
        {
        }
    }
}
