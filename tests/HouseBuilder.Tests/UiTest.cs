using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>The shared steps of the HUD, menu and settings tests.</summary>
public abstract class UiTest : GameTest
{
    protected UiTest() => RenewManagers();

    public override void Dispose()
    {
        try { base.Dispose(); }
        finally { RenewManagers(); }
    }

    /// <summary>.NET runs a type initializer once, so the harness's reset leaves DependencyManager's
    /// plain managers (and the listeners of destroyed objects on their events) as they were.</summary>
    private static void RenewManagers()
    {
        DependencyManager.moneyManager = new MoneyManager();
        DependencyManager.statsManager = new StatsManager();
        DependencyManager.settingsManager = new SettingsManager();
    }

    /// <summary>Boots and waits until the main menu is loaded.</summary>
    protected static void BootToMenu()
    {
        Boot();
        EngineHost.RunSeconds(0.2f);
    }

    /// <summary>A button under owner whose OnClick the scene wires to handler.</summary>
    protected static Button ButtonFor(Component owner, UnityAction handler)
    {
        Button button = Scenery.Make<Button>(handler.Method.Name, owner.transform);
        button.onClick.AddListener(handler);
        return button;
    }

    protected static void Click(Button button) => Assert.True(EngineHost.Click(button));
}
