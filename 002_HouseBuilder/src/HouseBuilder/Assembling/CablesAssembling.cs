/*
 * Assembly step for wiring a socket or switch from child plugs and screw points. Assembled only
 * needs every plug to be in place, while CorrectlyAssembled also needs each plug in its right
 * place and no screw point left empty. When an object that was completed once is destroyed, it
 * takes back one quest objective chosen by its cable type. ResetUtilities shows or hides the rope
 * meshes collected in Awake.
 */
using Obi;
using System.Collections.Generic;
using UnityEngine;

namespace HouseBuilder.Assembling
{
    public class CablesAssembling : Assemblable
    {
        private enum CablesType { 
            Default,
            Socket,
            Switch
        }

        [SerializeField] private CablesType type;

        private readonly List<MeshRenderer> _meshesToHide = new List<MeshRenderer>();

        private CablePlug[] _plugs;
        private ScrewPoint[] _screwPoints;

        /// <summary>
        /// With no child plugs the loop is skipped and this returns true.
        /// </summary>
        public override bool Assembled
        {
            get
            {
                foreach (var plug in _plugs)
                {
                    if (!plug.Plugged)
                        return false;
                }

                return true;
            }
        }

        public override bool CorrectlyAssembled
        {
            get
            {
                foreach (var plug in _plugs)
                {
                    if (!plug.CorrectlyPlugged)
                        return false;
                }

                foreach (var point in _screwPoints)
                {
                    if (point.IsEmpty)
                        return false;
                }

                // Reading the property during the matching tutorial step shows the next tutorial
                // hint, so every successful read can trigger it.
                if (TutorialManager.Instance.IsCurrentTutorial("SwitchConnection_2")) // tutorial
                {
                    GameplayTutorialController.Instance.ShowLampConnectionTutorial_1();
                }

                return true;
            }
        }

        private void Awake()
        {
            _plugs = GetComponentsInChildren<CablePlug>();
            _screwPoints = GetComponentsInChildren<ScrewPoint>();

            foreach (var part in objectToHideAfterAssembling.GetComponentsInChildren<ObiRope>())
            {
                _meshesToHide.Add(part.GetComponent<MeshRenderer>());
            }
        }

        private void OnDestroy()
        {
            // Only objects flagged as completed once give back an objective, and only while a
            // quest is running; a Default type logs a warning instead.
            if (OnceCompleted)
            {
                if (QuestManager.currentQuest != null)
                {
                    if (type == CablesType.Socket)
                    {
                        DependencyManager.questManager.DecrementCurrentQuestObjective(QuestObjectiveType.OutletInstallation);
                    }
                    else if (type == CablesType.Switch)
                    {
                        DependencyManager.questManager.DecrementCurrentQuestObjective(QuestObjectiveType.SwitchInstallation);
                    }
                    else
                    {
                        Debug.LogWarning("Cables type set to default, unable to increment quests");
                    }
                }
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
