// Stand-in for the Obi rope package (namespace Obi): the solver, rope, particle attachment and
// fixed updater components. They hold their serialized values; no rope is simulated.
using System.Collections.Generic;
using UnityEngine;

namespace Obi
{
    /// <summary>Holds the particles of the actors under it; here it only marks the cable's root.</summary>
    public class ObiSolver : MonoBehaviour { }

    /// <summary>A rope actor; its particles are not simulated.</summary>
    public class ObiRope : MonoBehaviour { }

    /// <summary>Attaches a particle group of the rope to a target transform.</summary>
    public class ObiParticleAttachment : MonoBehaviour
    {
        [SerializeField] private Transform attachedTo;

        public Transform target { get => attachedTo; set => attachedTo = value; }
    }

    /// <summary>Steps the solvers in its list at each FixedUpdate (nothing to step here).</summary>
    public class ObiFixedUpdater : MonoBehaviour
    {
        public List<ObiSolver> solvers = new List<ObiSolver>();
    }
}
