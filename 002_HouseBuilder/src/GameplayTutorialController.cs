/*
 * Runs the in-game tutorial as a sequence of named tutorials shown through TutorialManager. Along
 * the way it limits the shop to small item sets and turns on preview objects as each step needs
 * them. On start it either restores the full shop for players who passed, or begins the sequence
 * after two seconds. Some steps pass the next step to ShowTutorial as its third argument, forming
 * chains such as Intro_1 then Shop_1, while the other public steps are called from outside.
 * HandleTutorialAfterDelivery picks the next step by which item set the shop currently holds, and
 * HandleTutorialFinish restores the full shop and marks the tutorial passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class GameplayTutorialController : Singleton<GameplayTutorialController>
{
    /// <summary>
    /// Full catalog, used once the tutorial is passed. The numbered sets below are the shop
    /// contents for each tutorial stage, and HandleTutorialAfterDelivery compares against them by
    /// reference.
    /// </summary>
    [SerializeField] private ShopItems allShopItemsTools;
    [SerializeField] private ShopItems allShopItemsMaterials;
    [SerializeField] private ShopItems allShopItemsDevices;

    [Space][SerializeField] private ShopItems tutorialShopItems1Tools;
    [SerializeField] private ShopItems tutorialShopItems1Materials;
    [SerializeField] private ShopItems tutorialShopItems1Devices;
    
    [Space][SerializeField] private ShopItems tutorialShopItems2Tools;
    [SerializeField] private ShopItems tutorialShopItems2Materials;
    [SerializeField] private ShopItems tutorialShopItems2Devices;
    
    [Space][SerializeField] private ShopItems tutorialShopItems3Materials;
    
    [Space][SerializeField] private ShopItems tutorialShopItems4Tools;
    [SerializeField] private ShopItems tutorialShopItems4Materials;

    /// <summary>
    /// Parent of the tutorial preview objects. It is hidden when the tutorial is already passed or
    /// has just finished.
    /// </summary>
    [Space][SerializeField] private GameObject tutorialPreviewElements;

    [Space]public GameObject fuseBoxTutorialPreview;
    public GameObject fuseChannelsPreview;
    public GameObject switchHolePreview;
    public GameObject lampChannelsPreview;
    public GameObject wallSingleLampTutorialPreview;

    [Space]public GameObject electricBoxTutorialPreview;
    public LoopingMovement shovelTutorialPreview;
    public float shovelAnimationTime = 5f;
    
    [Space]public Transform shovelPreviewStartPoint;
    public Transform shovelPreviewEndPoint;

    /// <summary>
    /// Channel elements that SetTutorialChannelsGreen recolors and shifts.
    /// </summary>
    [Space]public List<ChannelElement> channelTutorialElements = new List<ChannelElement>();
    [Space]public List<ChannelTutorialPreview> channelTutorialPreviews;

    public Material greenTutorialMaterial;

    [Space][SerializeField] private GameObject tutorialFinishedPanel;
    
    private void Start()
    {
        // Players who passed get the unrestricted shop, where items can be bought repeatedly and
        // stay in the list after purchase.
        if (TutorialManager.gameplayTutorialPassed)
        {
            tutorialPreviewElements.SetActive(false);
            DependencyManager.shopManager.allowMultiPurchases = true;
            DependencyManager.shopManager.hideItemAfterPurchasing = false;
            SetShopItems(allShopItemsTools, allShopItemsMaterials, allShopItemsDevices);
            return;
        }
        
        // The sequence starts two seconds after Start instead of on the first frame.
        Invoke(nameof(StartTutorial), 2f);
    }

    private void StartTutorial()
    {
        tutorialPreviewElements.SetActive(true);
        // During the tutorial each item can be bought once and is hidden after purchase.
        DependencyManager.shopManager.allowMultiPurchases = false;
        DependencyManager.shopManager.hideItemAfterPurchasing = true;
        SetShopItems(tutorialShopItems1Tools, tutorialShopItems1Materials, tutorialShopItems1Devices);
        TutorialManager.Instance.ShowTutorial("Intro_1", null, ShowShopTutorial_1);
    }

    public void SetTutorialChannelsGreen()
    {
        foreach (ChannelElement channelElement in channelTutorialElements)
        {
            channelElement.meshRenderer.material = greenTutorialMaterial;
            // Each call moves the element 0.001 units toward negative x, so two calls shift it by
            // 0.002.
            channelElement.transform.position -= new Vector3(0.001f, 0f, 0f);
        }
    }

    public void ActivatePlayerController()
    {
        FirstPersonController.Instance.IsActive = true;
        CameraMovement.Instance.IsActive = true;
        // Also sets the time scale back to 1.
        Time.timeScale = 1f;
    }

    private void ShowShopTutorial_1()
    {
        // These are the same sets that StartTutorial already put in place.
        SetShopItems(tutorialShopItems1Tools, tutorialShopItems1Materials, tutorialShopItems1Devices);
        TutorialManager.Instance.ShowTutorial("Shop_1");
    }
    
    public void ShowShopTutorial_2()
    {
        // The inventory is emptied before the stage-2 items are offered.
        InventoryController.Instance.ClearInventory();
        SetShopItems(tutorialShopItems2Tools, tutorialShopItems2Materials, tutorialShopItems2Devices);
        TutorialManager.Instance.ShowTutorial("Shop_2");
    }

    private void ShowShopTutorial_3()
    {
        // Stage 3 passes no tools or devices set, only the materials set.
        SetShopItems(null, tutorialShopItems3Materials, null);
        ActivatePlayerController();
        // The player controller is enabled now and once more two seconds later.
        Invoke(nameof(ActivatePlayerController), 2f);
        TutorialManager.Instance.ShowTutorial("Shop_3");
    }

    private void ShowShopTutorial_4()
    {
        SetShopItems(tutorialShopItems4Tools, tutorialShopItems4Materials, null);
        TutorialManager.Instance.ShowTutorial("Shop_4");
    }

    private void SetShopItems(ShopItems tools, ShopItems materials, ShopItems devices)
    {
        SceneShopController.Instance.SetShopItems(tools, materials, devices);
    }

    public void ShowDeliveryTutorial()
    {
        TutorialManager.Instance.ShowTutorial("Delivery");
    }

    public void HandleTutorialAfterDelivery()
    {
        // The order of checks matters: tools sets 1 and 2 first, then materials set 3, then tools
        // set 4. Any other state, such as the full catalog after the finish, only logs an error.
        if (SceneShopController.Instance.shopItemsListViewTools.collection == tutorialShopItems1Tools)
        {
            ShowEletricBoxTutorial();
        }
        else if (SceneShopController.Instance.shopItemsListViewTools.collection == tutorialShopItems2Tools)
        {
            ShowFuseBoxTutorial_1();
        }
        else if (SceneShopController.Instance.shopItemsListViewMaterials.collection == tutorialShopItems3Materials)
        {
            ShowSwitchCoverTutorial();
        }
        else if (SceneShopController.Instance.shopItemsListViewTools.collection == tutorialShopItems4Tools)
        {
            ShowPlaceItemsTutorial_1();
        }
        else
        {
            Debug.LogError("Wrong Item list reference! Check the state");
        }
    }

    public void ShowEletricBoxTutorial()
    {
        electricBoxTutorialPreview.SetActive(true);
        TutorialManager.Instance.ShowTutorial("EletricBoxTutorial");
    }

    public void ShowDiggingAndCablePlacingTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("DiggingAndCablePlacingTutorial_1", null, ShowDiggingAndCablePlacingTutorial_2);
    }
    
    public void ShowDiggingAndCablePlacingTutorial_2()
    {
        // The shovel preview is given the two points' current positions and shovelAnimationTime (5
        // by default) as its movement parameters.
        shovelTutorialPreview.SetMovementParameters(shovelPreviewStartPoint.position, shovelPreviewEndPoint.position, shovelAnimationTime);
        TutorialManager.Instance.ShowTutorial("DiggingAndCablePlacingTutorial_2");
    }

    public void ShowFillingHoleTutorial()
    {
        // The shovel preview is hidden for the filling step.
        shovelTutorialPreview.gameObject.SetActive(false);
        TutorialManager.Instance.ShowTutorial("FillingHoleTutorial");
    }

    public void ShowFuseBoxTutorial_1()
    {
        fuseBoxTutorialPreview.SetActive(true);
        TutorialManager.Instance.ShowTutorial("FuseBox_1");
    }

    public void ShowFuseBoxTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("FuseBox_2");
    }

    public void ShowFuseBoxTutorial_3()
    {
        TutorialManager.Instance.ShowTutorial("FuseBox_3");
    }

    public void ShowLampTutorial()
    {
        wallSingleLampTutorialPreview.SetActive(true);
        TutorialManager.Instance.ShowTutorial("Lamp_1");
    }

    public void ShowHoleSawTutorial_1()
    {
        switchHolePreview.SetActive(true);
        TutorialManager.Instance.ShowTutorial("HoleSaw_1", null, ShowHoleSawTutorial_2);
    }

    public void ShowHoleSawTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("HoleSaw_2");
    }

    public void ShowPattressBoxTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("PattressBox_1");
    }

    public void ShowPattressBoxTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("PattressBox_2");
    }

    public void ShowDrillTutorial_1()
    {
        fuseChannelsPreview.SetActive(true);
        lampChannelsPreview.SetActive(true);
        TutorialManager.Instance.ShowTutorial("Drill_1", null, ShowDrillTutorial_2);
    }

    public void ShowDrillTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("Drill_2");
    }

    public void ShowCableTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("Cable_1", null, ShowCableTutorial_2);
    }

    public void ShowCableTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("Cable_2");
    }

    public void ShowSwitchConnectionTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("SwitchConnection_1", null, ShowSwitchConnectionTutorial_2);
    }

    public void ShowSwitchConnectionTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("SwitchConnection_2");
    }

    public void ShowLampConnectionTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("LampConnection_1", null, ShowLampConnectionTutorial_2);
        // The cursor is turned on two seconds after this step starts.
        Invoke(nameof(ActivateCursor), 2f);
    }

    public void ShowLampConnectionTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("LampConnection_2");
    }

    public void ShowStateIconsTutorial()
    {
        // This step's follow-up moves on to shop stage 3.
        TutorialManager.Instance.ShowTutorial("StateIcons", null, ShowShopTutorial_3);
        Invoke(nameof(ActivateCursor), 2f);
    }
    
    private void ActivateCursor()
    {
        Crosshair.Instance.SetCursorActivity(true);
    }

    public void ShowSwitchCoverTutorial()
    {
        TutorialManager.Instance.ShowTutorial("SwitchCover");
    }

    public void ShowBulbTutorial()
    {
        TutorialManager.Instance.ShowTutorial("Bulb");
    }

    public void ShowFuseTutorial()
    {
        TutorialManager.Instance.ShowTutorial("Fuse");
    }

    public void ShowSwitchTestTutorial()
    {
        TutorialManager.Instance.ShowTutorial("SwitchTest");
    }

    public void ShowFinalTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("Final_1", null, ShowShopTutorial_4);
    }

    public void ShowFinalTutorial_2()
    {
        // Final_2 is the last step, and its follow-up is HandleTutorialFinish.
        TutorialManager.Instance.ShowTutorial("Final_2", null, HandleTutorialFinish);
    }
    
    private void HandleTutorialFinish()
    {
        // Restores the same shop rules and catalog that Start gives to players who passed.
        DependencyManager.shopManager.allowMultiPurchases = true;
        DependencyManager.shopManager.hideItemAfterPurchasing = false;
        SetShopItems(allShopItemsTools, allShopItemsMaterials, allShopItemsDevices);
        tutorialPreviewElements.SetActive(false);
        if (tutorialFinishedPanel != null)
        {
            tutorialFinishedPanel.SetActive(true);
        }
        // The flag is set before HideTutorial is called. The views' CloseTutorial methods read
        // this flag to decide whether to clear the current tutorial.
        TutorialManager.gameplayTutorialPassed = true;
        TutorialManager.Instance.HideTutorial();
        // Quest completion is reported two seconds after the finish.
        Invoke(nameof(FinishTutorialQuest), 2f);
    }
    
    private void FinishTutorialQuest()
    {
        DependencyManager.questManager.HandleQuestFinishing();
    }

    public void ShowPlaceItemsTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("PlaceItems_1");
    }
    
    public void ShowPlaceItemsTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("PlaceItems_2");
    }

    public void ShowCoverChannelsTutorial_1()
    {
        // The channels turn green before the cover-channels page is shown.
        SetTutorialChannelsGreen();
        TutorialManager.Instance.ShowTutorial("CoverChannels_1", null, ShowCoverChannelsTutorial_2);
    }
    
    public void ShowCoverChannelsTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("CoverChannels_2");
    }

    public void ShowPaintWallTutorial_1()
    {
        TutorialManager.Instance.ShowTutorial("PaintWall_1", null, ShowPaintWallTutorial_2);
    }
    
    public void ShowPaintWallTutorial_2()
    {
        TutorialManager.Instance.ShowTutorial("PaintWall_2");
    }

}
