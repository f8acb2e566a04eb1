/*
 * At Start, hands the assigned clip to AudioManager.PlayMusic once, looping unless the flag is
 * cleared.
 */
using TorvaLix;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
     [SerializeField] private AudioClip _clip;

     [SerializeField] private bool _looping = true;

     protected virtual void Start()
     {
          AudioManager.PlayMusic(_clip, _looping);
     }
}
