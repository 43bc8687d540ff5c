/*
 * Checks that the money manager loads its balance from the PlayerMoney preference, adds to it,
 * refuses an overdraft, and writes the result back there.
 */
using UnityEngine;
using Xunit;

public class MoneyTests : GameTest
{
    [Fact]
    public void MoneyIsAddedSubtractedAndStoredUnderPlayerMoney()
    {
        PlayerPrefs.SetInt("PlayerMoney", 30);
        MoneyManager money = DependencyManager.moneyManager;
        long changed = -1;
        money.onMoneyChanged.AddListener(m => changed = m);

        money.InitializeMoney();
        money.AddMoney(20);
        // The balance is 50 (30 loaded plus 20), so taking 80 fails.
        Assert.False(money.SubtractMoney(80));
        Assert.Equal(50, changed);
        Assert.True(money.SubtractMoney(50));

        Assert.Equal(0, money.Money);
        Assert.Equal(0, changed);
        Assert.Equal(0, PlayerPrefs.GetInt("PlayerMoney", -1));
    }
}
