/*
 * Base component for a part the player can assemble or take down by interacting with it while
 * holding an item. Interact compares the held item with the part's own spots and assembles the
 * first spot that matches. Failing that, it demounts the part from the spot it sits on. Subclasses
 * override Assembled, CorrectlyAssembled and ResetUtilities with their own checks, and raise
 * AssemblableEvent through SendAssemblableMessage.
 */
using System;
using UnityEngine;
using HouseBuilder.Interactions;
using HouseBuilder.Player;

namespace HouseBuilder.Assembling
{
    public class Assemblable : MonoBehaviour, IInteractable
    {
        public QuestObjectiveType questReference;

        public event Action AssemblableEvent;

        [Space]
        [Header("Assembling references")]
        public AssemblingMovingObjectData movablePart;

        public GameObject objectToHideAfterAssembling;

        [Header("Static connection references")]
        public bool blocked;

        public AssemblingSpot[] ownSpots;
        public AssemblingSpot AssembledOn;
        public virtual bool Assembled { get; set; }
        public virtual bool CorrectlyAssembled { get; set; }
        public bool OnceCompleted { get; set; }

        private void Start()
        {
            if (TutorialManager.Instance.IsCurrentTutorial("SwitchCover")) //tutorial
            {
                GameplayTutorialController.Instance.ShowBulbTutorial();
            }
        }

        public virtual void ResetUtilities(bool state)
        {
            Debug.Log("Reset utilities");
        }

        public virtual void Interact()
        {
            // Nothing happens without a held item or while the part is blocked; a blocked part
            // also returns an empty prompt.
            if (!ActionController.CurrentItem || blocked) return;

            if (ownSpots != null)
            {
                foreach (var spot in ownSpots)
                {
                    if (ActionController.CurrentItem.item == spot.assemblingItem)
                    {
                        spot.Assemble();
                        return;
                    }
                }
            }

            // Reached only when no own spot took the held item, so assembling onto a spot wins
            // over demounting.
            if (AssembledOn != null)
            {
                AssembledOn.Demount();
                return;
            }

            Debug.Log("You don't have proper item equiped");
            return;
        }

        protected void SendAssemblableMessage()
        {
            AssemblableEvent?.Invoke();
        }

        public string GetInteractionPrompt()
        {
            if (!blocked)
            {
                ActionPrompt.interactionColor = Color.white;
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToWorkWith", PlayerInputBindingManager.GetKeyBind("Interact"));
            }

            return string.Empty;
        }
    }
}
