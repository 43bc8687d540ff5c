/// <summary>
/// Seven scenes valued 0 to 6; Initialization is 0, the default.
/// </summary>
public enum Scene
{
    Initialization,
    MainMenu,
    EconomicHouse,
    TestHouse,
    MansonaryHouse,
    ContainerHouse,
    ModernHouse
}
