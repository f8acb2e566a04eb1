/*
 * Holds one global, writable flag for fixed-update physics, true by default.
 */
using UnityEngine;

namespace TorvaLix
{
    public static class Timestep
    {
        public static bool UseFixedUpdatePhysics = true;
    }
}
