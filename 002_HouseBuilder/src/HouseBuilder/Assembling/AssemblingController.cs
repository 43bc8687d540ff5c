/*
 * Runs the close-up assembling view for one AssemblingSpot at a time. Open moves the spot's object
 * onto a preview anchor and switches on a dedicated camera, a virtual camera and input
 * interaction; Close then works out the result. On close, an assembled object is parented to the
 * spot's mount, and quest objectives are adjusted once per correct assembly. An unassembled object
 * is destroyed instead, and its item is returned to the inventory. CurrentSpot must be set before
 * Open, as AssemblingSpot does, and Open and Close share the cached layer and rotation fields.
 */
using Cinemachine;
using EssentialAssets.UI;
using HouseBuilder.Interactions;
using HouseBuilder.Player;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace HouseBuilder.Assembling
{
    public class AssemblingController : CanvasOverlay
    {
        [Header("View references")]
        public Camera assemblingCamera;
        /// <summary>
        /// Resized to the current screen size in Awake and again on every Open, so the preview
        /// follows the display resolution.
        /// </summary>
        public RenderTexture assemblingTexture;
        public Transform objectPreview;

        [Space]
        [Header("Controller references")]
        public DragRotation dragRotation;
        public InterfaceInteraction interaction;

        /// <summary>
        /// Taken from CurrentSpot in Open and cleared at the end of Close.
        /// </summary>
        public AssemblingData ObjectData { get; set; }
        public CinemachineVirtualCamera VirtualCamera { get; set; }
        public AssemblingSpot CurrentSpot { get; set; }

        /// <summary>
        /// Assembled pose of the movable part, cached in Open and applied again by every
        /// AttachAssemblable call.
        /// </summary>
        private Quaternion _assembleRotation;
        /// <summary>
        /// Holds the object's layer index from before Open, so Close can write it back after the
        /// preview has used layer 0.
        /// </summary>
        private LayerMask _initialMask;
        private InventoryController _inventoryController;

        /// <summary>
        /// Set by AssemblingSpot just before Open: true for a demount request, false for an
        /// assemble request.
        /// </summary>
        public bool demounting;

        public override void Awake()
        {
            if (toggleActionReference)
            {
                // These subscriptions are removed again in OnDestroy.
                toggleActionReference.action.performed += Close;
            }

            if (alternativeCloseButton)
            {
                alternativeCloseButton.action.performed += Close;
            }

            ResizeAssemblingRenderTexture(assemblingTexture, Screen.width, Screen.height);

            _inventoryController = FindObjectOfType<InventoryController>();
        }

        public void OnDestroy()
        {
            if (toggleActionReference)
            {
                toggleActionReference.action.performed -= Close;
            }

            if (alternativeCloseButton)
            {
                alternativeCloseButton.action.performed -= Close;
            }
        }

        public override void Open()
        {
            // Nothing opens unless ActionController has a current item.
            if (!ActionController.CurrentItem)
            {
                return;
            }

            ResizeAssemblingRenderTexture(assemblingTexture, Screen.width, Screen.height);

            VirtualCamera = CurrentSpot.objectCamera;
            ObjectData = CurrentSpot.data;

            Singleton<TutorialManager>.Instance.connectionTipView.PrepareConnectionTip(ObjectData);

            VirtualCamera.Priority = 15;
            assemblingCamera.enabled = true;

            interaction.enabled = true;

            if (CurrentSpot.AssembledObject == null)
            {
                // Runs on the first open of a spot, or after its object was destroyed. Unity's
                // null check treats a destroyed object as null, so a demounted spot gets a fresh
                // instance at the origin here.
                CurrentSpot.AssembledObject = Instantiate(ObjectData.assemblingObject.gameObject, Vector3.zero, Quaternion.identity);
                CurrentSpot.LinkedAssemblable = CurrentSpot.AssembledObject.GetComponent<Assemblable>();
            }

            // The movable part may be null, and every later use of itemToRotate is guarded for
            // that case.
            dragRotation.itemToRotate = CurrentSpot.LinkedAssemblable.movablePart;
            if (dragRotation.itemToRotate != null)
            {
                _assembleRotation = dragRotation.itemToRotate.assembleRotation;
            }

            // Saved before the layer is changed below, so Close can restore it.
            _initialMask = CurrentSpot.AssembledObject.layer;

            // AttachAssemblable first applies the cached assembled rotation to the movable part.
            // The next step then overrides it with the initial rotation, which is the pose the
            // user starts rotating from.
            AttachAssemblable(objectPreview, true);

            if (dragRotation.itemToRotate != null)
            {
                dragRotation.itemToRotate.transform.localRotation = dragRotation.itemToRotate.initialRotation;
            }

            // Layer 0 is Unity's Default layer, and the object stays on it while previewed.
            CurrentSpot.AssembledObject.layer = 0;

            base.Open();
        }

        public override void Close()
        {
            // Stops the result logic from running twice, for example when both close actions fire.
            if (!IsActive)
            {
                return;
            }

            base.Close();

            if (CurrentSpot)
            {
                var assemblable = CurrentSpot.LinkedAssemblable;
                var questManager = DependencyManager.questManager;
                var objectiveType = assemblable.questReference;

                // OnceCompleted keeps the quest count consistent. The first correct assembly
                // increments the objective once, and closing again while still correct changes
                // nothing. A later wrong or removed assembly decrements the objective and clears
                // the flag, so the next correct assembly counts again.
                if (assemblable.Assembled)
                {
                    if (assemblable.CorrectlyAssembled)
                    {
                        if (!assemblable.OnceCompleted)
                        {
                            assemblable.OnceCompleted = true;

                            if (QuestManager.currentQuest != null)
                            {
                                questManager.IncrementCurrentQuestObjective(objectiveType);
                            }

                            HandleAssembleTutorial();
                        }
                    }
                    else if (assemblable.OnceCompleted)
                    {
                        assemblable.OnceCompleted = false;

                        if (QuestManager.currentQuest != null)
                        {
                            questManager.DecrementCurrentQuestObjective(objectiveType);
                        }
                    }

                    // Passes hidePart false here, unlike the true used in Open, then copies the
                    // mount rotation once more.
                    AttachAssemblable(CurrentSpot.mountTransform, false);

                    CurrentSpot.AssembledObject.transform.rotation = CurrentSpot.mountTransform.rotation;

                    assemblable.AssembledOn = CurrentSpot;

                    // Only a correct assembly locks the spot, and only when
                    // deactivateAfterAssemble is set; IsAvailable disables the spot's collider.
                    if (CurrentSpot.deactivateAfterAssemble && assemblable.CorrectlyAssembled)
                    {
                        CurrentSpot.IsAvailable = false;
                    }
                }
                else
                {
                    if (assemblable.OnceCompleted)
                    {
                        assemblable.OnceCompleted = false;

                        if (QuestManager.currentQuest != null)
                        {
                            questManager.DecrementCurrentQuestObjective(objectiveType);
                        }
                    }

                    // Destroy is deferred to the end of the frame, so the layer reset below still
                    // reaches this object.
                    Destroy(CurrentSpot.AssembledObject);

                    CurrentSpot.LinkedAssemblable.AssembledOn = null;

                    CurrentSpot.IsAvailable = true;

                    if (CurrentSpot.assemblingItem != null)
                    {
                        // Returns the spot's required item, if it has one, to the inventory.
                        _inventoryController.AddItemToSlot(CurrentSpot.assemblingItem);
                    }
                }

                CurrentSpot.AssembledObject.layer = _initialMask;

                // Listeners are notified only after the spot's state has been updated, whichever
                // outcome occurred.
                CurrentSpot.SendAssemblingSpotMessage();
            }

            assemblingCamera.enabled = false;
            interaction.enabled = false;

            if (VirtualCamera != null)
            {
                // Dropping the priority back to 0 releases the close-up camera that Open raised to
                // 15.
                VirtualCamera.Priority = 0;
                VirtualCamera = null;
            }

            // Re-enables dragging through the static flag shared by all DragRotation users.
            DragRotation.DragEnabled = true;
            ObjectData = null;

            Singleton<TutorialManager>.Instance.connectionTipView.ClearAssemblingData();
        }


        /// <summary>
        /// Moves the spot's object to the target's world pose and puts the movable part in its
        /// cached assembled rotation. It resets utilities when the object has a part to hide, then
        /// parents the object to the target. SetParent keeps the world pose by default, so the
        /// object ends exactly on the target.
        /// </summary>
        private void AttachAssemblable(Transform desiredTransform, bool hidePart)
        {
            CurrentSpot.AssembledObject.transform.SetParent(null);
            CurrentSpot.AssembledObject.transform.position = desiredTransform.position;
            CurrentSpot.AssembledObject.transform.rotation = desiredTransform.rotation;

            if (dragRotation.itemToRotate != null)
            {
                dragRotation.itemToRotate.transform.localRotation = _assembleRotation;
            }

            if (CurrentSpot.LinkedAssemblable.objectToHideAfterAssembling)
            {
                CurrentSpot.LinkedAssemblable.ResetUtilities(hidePart);
            }

            CurrentSpot.AssembledObject.transform.SetParent(desiredTransform);
        }

        private void HandleAssembleTutorial()
        {
            // Only these two tutorial keys lead to a next gameplay tutorial step; any other
            // tutorial gets nothing.
            if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("LampConnection_2"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowStateIconsTutorial();
            }
            else if (Singleton<TutorialManager>.Instance.IsCurrentTutorial("PattressBox_2"))
            {
                Singleton<GameplayTutorialController>.Instance.ShowDrillTutorial_1();
            }
        }

        private void ResizeAssemblingRenderTexture(RenderTexture renderTexture, int width, int height)
        {
            if (renderTexture != null)
            {
                // A render texture's size cannot change while it is created, so it is released
                // first; Unity creates it again at the new size on next use.
                renderTexture.Release();
                renderTexture.width = width;
                renderTexture.height = height;
            }
        }
    }
}
