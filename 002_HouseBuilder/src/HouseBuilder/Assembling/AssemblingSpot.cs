/*
 * Makes a scene object an interactable mounting spot. Interact checks that the spot is available,
 * that the tutorial allows it and that any required item is equipped. Assemble then either
 * instantiates the prefab straight onto the mount or hands the spot to AssemblingController for
 * the close-up view, and Demount follows the same split. Availability is the enabled state of the
 * spot's collider, so the controller and the simple paths lock and unlock the spot by toggling it.
 */
using System;
using HouseBuilder.Interactions;
using HouseBuilder.Player;
using UnityEngine;
using Random = UnityEngine.Random;

namespace HouseBuilder.Assembling
{
    public class AssemblingSpot : MonoBehaviour, IInteractable
    {
        /// <summary>
        /// Raised by SendAssemblingSpotMessage, which AssemblingController calls at the end of each
        /// close.
        /// </summary>
        public event Action AssemblingSpotEvent;
        
        [Header("Specification")]
        public bool simpleAssemble;
        public bool deactivateAfterAssemble = true;
        
        [Header("References")]
        public AssemblingData data;
        /// <summary>
        /// Item the player must have equipped to assemble here; null means no item is needed.
        /// </summary>
        public Item assemblingItem;
        /// <summary>
        /// Falls back to this object's own Collider in Awake when not assigned.
        /// </summary>
        [SerializeField] private Collider assemblingCollider;

        [Header("View References")]
        public Cinemachine.CinemachineVirtualCamera objectCamera;
        public Transform mountTransform;
        
        [Header("Static connection references")]
        public GameObject AssembledObject;
        public Assemblable LinkedAssemblable;
        
        private AssemblingController _controller;
        private InventoryController _inventoryController;
        
        public bool IsAvailable { get => assemblingCollider.enabled; set => assemblingCollider.enabled = value; }
        
        private void Awake()
        {
            _controller = FindObjectOfType<AssemblingController>();
            
            _inventoryController = FindObjectOfType<InventoryController>();

            if (assemblingCollider == null)
            {
                assemblingCollider = GetComponent<Collider>();
            }

            // During the gameplay tutorial every spot locks after assembling, whatever the
            // inspector value is.
            if (!TutorialManager.gameplayTutorialPassed)
            {
                deactivateAfterAssemble = true;
            }
        }

        public void Assemble()
        {
            if (simpleAssemble)
            {
                PerformSimpleAssemble();
            }
            else
            {
                OpenAdvancedAssemble();
            }
            
            // Runs for both paths, after the object is placed or the view is opened.
            if (assemblingItem != null)
            {
                _inventoryController.RemoveItem();
            }
        }
        
        private void PerformSimpleAssemble()
        {
            // Instantiated as a child of mountTransform, so it takes the mount's pose.
            AssembledObject = Instantiate(data.assemblingObject.gameObject, mountTransform);
            LinkedAssemblable = AssembledObject.GetComponent<Assemblable>();
            LinkedAssemblable.AssembledOn = this;

            IsAvailable = false;
        }

        private void OpenAdvancedAssemble()
        {
            // The controller needs the spot and the direction before Open, because Open reads
            // CurrentSpot straight away.
            _controller.CurrentSpot = this;
            _controller.demounting = false;
            _controller.Open();
        }

        public void Demount()
        {
            if (simpleAssemble)
            {
                PerformSimpleDemount();
            }
            else
            {
                OpenAdvancedDemount();
            }
        }

        private void PerformSimpleDemount()
        {
            // Gives the required item back, then removes the object and frees the spot.
            _inventoryController.AddItemToSlot(assemblingItem);
            
            Destroy(AssembledObject);

            IsAvailable = true;
        }

        private void OpenAdvancedDemount()
        {
            _controller.CurrentSpot = this;
            _controller.demounting = true;
            _controller.Open();
        }

        public void SendAssemblingSpotMessage()
        {
            AssemblingSpotEvent?.Invoke();
        }

        public virtual void Interact()
        {
            if (!IsAvailable)
            {
                return;
            }

            if (!IsInteractionAllowed())
            {
                return;
            }
            
            // With no required item, any equipped state assembles; otherwise the equipped item
            // must match exactly.
            if (assemblingItem == null || ActionController.CurrentItem?.item == assemblingItem)
            {
                Assemble();
            }
            else 
            {
                // After the tutorial a missing item shows the EquipItem hint; during the tutorial
                // nothing happens.
                if (TutorialManager.gameplayTutorialPassed)
                {
                    Singleton<TutorialManager>.Instance.ShowTutorial("EquipItem");
                }
            }
        }
        
        /// <summary>
        /// After the tutorial this is always true. During it, spots without a Lamp are allowed, and
        /// lamp spots only while the current tutorial is LampConnection_2.
        /// </summary>
        protected bool IsInteractionAllowed()
        {
            if (TutorialManager.gameplayTutorialPassed)
            {
                return true;
            }
            
            if (!TryGetComponent(out Lamp _))
            {
                return true;
            }

            if (!Singleton<TutorialManager>.Instance.IsCurrentTutorial("LampConnection_2"))
            {
                return false;
            }

            return true;
        }

        public string GetInteractionPrompt()
        {
            // As in Interact, a spot without a required item accepts any equipped state.
            if (assemblingItem == null || ActionController.CurrentItem?.item == assemblingItem)
            {
                // Sets the shared prompt colour as a side effect: white when assembling can start,
                // red otherwise.
                ActionPrompt.interactionColor = Color.white;
                
                return DependencyManager.translationManager.GetTranslationForKeyWithParameter("PressXToStartAssembling", PlayerInputBindingManager.GetKeyBind("Interact"));
            }

            ActionPrompt.interactionColor = Color.red;
                
            return DependencyManager.translationManager.GetTranslationForKey("NoAppropriateToolEquiped");
        }
    }
}
