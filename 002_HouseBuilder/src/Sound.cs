/// <summary>
/// Forty-two sound identifiers take implicit values 0 to 41 in declared order, with None as 0 and
/// the default; inserting or moving a member renumbers every member after it, which matters
/// wherever these values are stored as numbers.
/// </summary>
public enum Sound
{
    None,
    Click,
    ClickBack,
    Switch,
    Drill,
    CableLaying,
    CableRemoving,
    QuestObjectiveCompleted,
    QuestCompleted,
    HoleSaw,
    ApplyingPuttyOnWall,
    ConnectingCableInMiniGame,
    PlacingBoxOnWall,
    InsertingFuse,
    PlacingLamp,
    ScrewingBulb,
    CarHorn,
    DeliveryTruckEngine,
    OpeningClosingDoor,
    CarDriving,
    CarStopping,
    ScrewingUnscrewingScrew,
    SwitchingFuseState,
    ShopPurchase,
    ElectricShock,
    TakingPuttyFromBucket,
    TakingPaintFromBucket,
    ApplyingPaintOnWall,
    PlacingBucketOnFloor,
    PluggingIn,
    Unplugging,
    PowerStripButton,
    ShowHideMissionObjectivesPanel,
    ShowTutorialWindow,
    GettingMoney,
    Shovel1,
    Shovel2,
    Shovel3,
    SpringTerminalClick,
    ItemPickUp,
    ItemThrowOut,
    IsolationPeeling
}
