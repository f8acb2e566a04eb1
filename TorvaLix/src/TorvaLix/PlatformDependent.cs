/*
 * On Awake, removes its game object when neither the current nor the overridden build target
 * matches the selected flags, destroying it or deactivating it as configured.
 */
using UnityEngine;

namespace TorvaLix {
	public class PlatformDependent : MonoBehaviour {
		[SerializeField]
		[EnumFlags]
		private BuildTarget activeTargets = BuildTarget.All;
		[SerializeField] private bool destroy = false;

		protected virtual void Awake () {
			if (!PlatformUtils.CheckBuildTarget (activeTargets)) {
				if (destroy) {
					DestroyImmediate (gameObject);
				} else {
					gameObject.SetActive (false);
				}
			}
		}
	}
}
