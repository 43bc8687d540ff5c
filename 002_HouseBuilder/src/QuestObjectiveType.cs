/// <summary>
/// Explicit values split the members into numbered runs: FuseBoxInstallation to CircuitTesting take
/// 0 to 10, EVChargerInstallation is 12, Default starts 20 to 28, and SolarPanelFrameInstallation
/// starts 30 to 39; 11 and 29 name nothing, and reordering shifts values.
/// </summary>
public enum QuestObjectiveType
{ 
    FuseBoxInstallation,
    FuseInstallation,
    OutletInstallation,
    SwitchInstallation,
    WallSingleLampInstallation,
    CeilingTripleLampInstallation,
    FloorSingleLampInstallation,
    BulbInstallation,
    OutletTesting,
    SwitchTesting,
    CircuitTesting,
    EVChargerInstallation = 12,
    Default = 20,
    ElectricBoxInstallation,
    PowerSourceConnection,
    DugHoleFilling,
    AluminumElementsRemoving,
    BrokenCableRepairing,
    JointCompountUsing,
    PaintUsing,
    CementMortarUsing,
    SolarPanelFrameInstallation = 30,
    SolarPanelInstallation,
    SolarInverterPlacing,
    EnergyStoragePlacing,
    SolarInverterCorrectConnection,
    EnergyStorageCorrectConnection,
    FindCablesWithDetector,
    FindHammer,
    SolarMinusCableRoofInstallation,
    SolarPlusCableRoofInstallation
}
