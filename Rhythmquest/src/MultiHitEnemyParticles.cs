/*
 * Gives static access to the trail bursts for multi-hit enemies through the instance saved in
 * Awake: Emit turns a frame in tenths into an _enemyParticles index (0.3 gives 3) and emits one
 * particle there plus three stars.
 */
using UnityEngine;

public class MultiHitEnemyParticles : MonoBehaviour
{
    private static MultiHitEnemyParticles _instance;
    [SerializeField] private ParticleSystem _starParticles;
    [SerializeField] private ParticleSystem[] _enemyParticles;

    public static void Emit(Vector3 position, float frame)
    {
        var parms = new ParticleSystem.EmitParams() { position = position, applyShapeToPosition = true };
        var frameInt = Mathf.RoundToInt(frame * 10);
        _instance._enemyParticles[frameInt].Emit(parms, 1);
        _instance._starParticles.Emit(parms, 3);
    }

    protected virtual void Awake()
    {
        _instance = this;
    }
}
