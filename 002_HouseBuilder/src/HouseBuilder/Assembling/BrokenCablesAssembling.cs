/*
 * Assembly step for repairing a broken cable run; it counts as done only when every child plug is
 * correctly plugged and every child terminal clip is pressed. Reading CorrectlyAssembled, which
 * Assembled also reads, marks the broken wire on the assembling controller's current spot as fixed
 * once both checks pass. ResetUtilities toggles the rope meshes gathered in Awake.
 */
using Obi;
using System.Collections.Generic;
using UnityEngine;

namespace HouseBuilder.Assembling
{
    public class BrokenCablesAssembling : Assemblable
    {
        private enum CablesType
        {
            Default,
            Socket,
            Switch
        }

        [SerializeField] private CablesType type;

        private readonly List<MeshRenderer> _meshesToHide = new List<MeshRenderer>();

        private BrokenCablePlug[] _plugs;
        private TerminalClips[] _terminalClips;

        private BrokenWire brokenWire;

        public override bool Assembled { get { return CorrectlyAssembled; } }

        public override bool CorrectlyAssembled
        {
            get
            {
                foreach (var plug in _plugs)
                {
                    if (!plug.CorrectlyPlugged) return false;
                }

                foreach (var terminal in _terminalClips)
                {
                    if (!terminal.ClipsPressed) return false;
                }

                // This is a side effect of reading the property: each read that passes both loops
                // calls SetFixedState again.
                brokenWire.SetFixedState();

                return true;
            }
        }

        private void Awake()
        {
            _plugs = GetComponentsInChildren<BrokenCablePlug>();

            _terminalClips = GetComponentsInChildren<TerminalClips>();

            // Taken once in Awake, so the wire belongs to whichever spot is current when this
            // object wakes.
            brokenWire = FindObjectOfType<AssemblingController>().CurrentSpot.GetComponent<BrokenWire>();

            foreach (var part in objectToHideAfterAssembling.GetComponentsInChildren<ObiRope>())
            {
                _meshesToHide.Add(part.GetComponent<MeshRenderer>());
            }
        }

        public override void ResetUtilities(bool state)
        {
            foreach (var meshRenderer in _meshesToHide)
            {
                meshRenderer.enabled = state;
            }
        }
    }
}
