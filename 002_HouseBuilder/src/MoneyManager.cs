/*
 * Keeps the player's balance, saves each change through DataManager under MoneyKey, and announces
 * it with events. onMoneyChanged carries the new balance, while onMoneyAdded and onMoneySubtracted
 * carry the amount moved. InitializeMoney loads the saved value, since money starts at zero.
 */
using UnityEngine.Events;

public class MoneyManager
{
    public UnityEvent<long> onMoneyChanged = new UnityEvent<long>();
    public UnityEvent<long> onMoneyAdded = new UnityEvent<long>();
    public UnityEvent<long> onMoneySubtracted = new UnityEvent<long>();

    private long money;
    public long Money => money;
    private const string MoneyKey = "PlayerMoney";

    /// <summary> Used by QuestManager when resetting money </summary>
    public void InitializeMoney()
    {
        money = LoadMoney();
        onMoneyChanged.Invoke(money);
    }

    public void AddMoney(long amount)
    {
        money += amount;
        onMoneyChanged.Invoke(money);
        onMoneyAdded.Invoke(amount);
        SaveMoney(money);
    }

    // Called on QuestExitValidationPanel
    public bool SubtractMoney(long amount)
    {
        // If the balance would go below zero, the method returns false and changes nothing. For
        // example, with 50 held, SubtractMoney(80) returns false.
        if (money - amount < 0)
            return false;

        money -= amount;
        onMoneyChanged.Invoke(money);
        onMoneySubtracted.Invoke(amount);
        SaveMoney(money);

        return true;
    }

    public void SetMoney(long amount)
    {
        // A negative amount is ignored with no event and no save.
        if (amount < 0)
            return;

        money = amount;
        onMoneyChanged.Invoke(money);
        SaveMoney(money);
    }

    private void SaveMoney(long amount)
    {
        DataManager.SaveData(MoneyKey, (int)amount);
    }

    private long LoadMoney()
    {
        long loadedMoney = DataManager.LoadData<int>(MoneyKey, 0);

        return loadedMoney;
    }
}
