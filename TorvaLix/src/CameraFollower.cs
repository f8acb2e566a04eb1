/*
 * Each frame, copies the main camera's X and/or Y position onto this object, per the two toggles.
 */
using TorvaLix;
using UnityEngine;

public class CameraFollower : MonoBehaviour
{
     [SerializeField]
     private bool _followX = true;

     [SerializeField]
     private bool _followY = true;

     /// <summary>
     /// LateUpdate runs after every Update, so camera moves made in Update are already applied when
     /// copied.
     /// </summary>
     protected virtual void LateUpdate()
     {
          if (_followX)
               transform.SetPositionX(UnityEngine.Camera.main.transform.position.x);

          if (_followY)
               transform.SetPositionY(UnityEngine.Camera.main.transform.position.y);
     }
}
