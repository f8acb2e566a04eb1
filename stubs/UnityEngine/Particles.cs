// Stand-in for Unity's particle systems: nothing is drawn; a system counts the particles emitted and keeps its texture sheet start frame.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        private float _startFrame;

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public bool applyShapeToPosition { get; set; }
        }

        /// <summary>Like Unity's modules, a copy of the module still sets its system.</summary>
        public struct TextureSheetAnimationModule
        {
            internal ParticleSystem _system;

            public float startFrame
            {
                get => _system._startFrame;
                set => _system._startFrame = value;
            }
        }

        /// <summary>Every particle emitted so far (they never die).</summary>
        public int particleCount { get; private set; }

        public TextureSheetAnimationModule textureSheetAnimation => new TextureSheetAnimationModule { _system = this };

        public void Emit(int count) => particleCount += count;

        public void Emit(EmitParams emitParams, int count) => particleCount += count;
    }
}
