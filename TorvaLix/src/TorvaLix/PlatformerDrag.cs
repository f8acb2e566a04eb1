/*
 * A component with no behaviour.
 */
using UnityEngine;

namespace TorvaLix {
	public class PlatformerDrag : MonoBehaviour {
	}
}
