/*
 * Holds asset data for obstacle sprite animations: ObstacleSpriteAnimation keeps one animation per
 * beat color plus a fallback, SpriteAnimation is a frame list with a loop flag, and
 * ObstacleSpriteData groups these for each obstacle type, coins and stars.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ObstacleSpriteAnimation", menuName = "ScriptableObjects/ObstacleSpriteAnimation", order = 1)]
public class ObstacleSpriteAnimation : ScriptableObject
{
    public SpriteAnimation Red;
    public SpriteAnimation Green;
    public SpriteAnimation Blue;
    public SpriteAnimation Yellow;
    public SpriteAnimation AltGreen;
    public SpriteAnimation Other;
}

[Serializable]
public class SpriteFrame
{
    public Sprite Sprite;
    public float Frames;
    /// <summary>
    /// Frames counts 60 Hz frames, so 6 frames last 0.1 s; fractional counts carry through.
    /// </summary>
    public float Duration => Frames / 60f;
}

[Serializable]
public class SpriteAnimation
{
    public SpriteFrame[] Frames;
    public bool Loop;
}

[CreateAssetMenu(fileName = "ObstacleSpriteData", menuName = "ScriptableObjects/ObstacleSpriteData", order = 1)]
public class ObstacleSpriteData : ScriptableObject
{
    public ObstacleSpriteAnimation BasicEnemy;

    public ObstacleSpriteAnimation FlyingEnemy;
    public ObstacleSpriteAnimation FlyingEnemyJumpAttack;

    public ObstacleSpriteAnimation DoubleHitEnemyStand;
    public ObstacleSpriteAnimation DoubleHitEnemyHit;
    public ObstacleSpriteAnimation DoubleHitEnemyFly;
    public ObstacleSpriteAnimation DoubleHitEnemyFlyHit;

    public SpriteAnimation  Coin;
    public SpriteAnimation CoinGhost;

    public SpriteAnimation Star;
    public SpriteAnimation StarGhost;

    public ObstacleSpriteAnimation Wings;

    public ObstacleSpriteAnimation SpikeEnemy;
}
