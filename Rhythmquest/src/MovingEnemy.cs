/*
 * Slides the enemy's sprite along the path and snaps its height to the player's y there, skipping
 * frames when the target is off camera.
 */
using TorvaLix;
using UnityEngine;

public class MovingEnemy : BasicEnemy
{
    private float _initialX;

    protected override void Awake()
    {
        base.Awake();
        _initialX = _sprite.localPosition.x;
    }

    protected virtual void Update()
    {

        float currentBeat = MusicController.CurrentBeat();
        // Target beat is Beat plus half the beats remaining: two beats early gives Beat+1, and at
        // Beat it meets its own spot.
        float targetX = Mathf.Round(LevelController.Stats.BeatToX(Beat + .5f * (Beat - currentBeat)));

        if (!CameraController.InCameraXView(targetX, 1f, true, 100f))
        {
            return;
        }

        _sprite.SetLocalPositionX(_initialX + targetX - transform.position.x);
        _sprite.SetPositionY(Mathf.Round(LevelController.Stats.XToPlayerY.Get(_sprite.position.x)));
    }
}
