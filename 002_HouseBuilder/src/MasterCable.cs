/*
 * Root of one cable; its list holds segment solvers, newest last.
 */
using System.Collections.Generic;
using Obi;
using UnityEngine;

public abstract class MasterCable : MonoBehaviour
{
    public List<ObiSolver> cableSegments = new List<ObiSolver>();
}
