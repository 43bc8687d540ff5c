/// <summary>
/// Serializable container for a single int money amount.
/// </summary>
[System.Serializable]
public class MoneyData
{
    public int money;
    public MoneyData() { }
}
