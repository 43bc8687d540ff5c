/*
 * Keeps two sets of player statistics: session values raised through the Add and Set methods, and
 * running totals kept through DataManager. SavePersistentStats adds the session values to the
 * totals and writes every total. It does not clear the session, so ResetStats should follow it, or
 * a second save adds the same session again. LoadPersistentStats should run before the first save,
 * because saving adds to whatever totals are in memory and overwrites the stored ones.
 */
using System;

public class StatsManager
{
    /// <summary>
    /// Session values, cleared by ResetStats.
    /// </summary>
    private TimeSpan completionTime;
    private float cableLength;
    private int bulbsScrewed;
    private int fusesUsed;
    private int channelsMade;
    private int itemsPurchased;
    private int screwsScrewed;

    /// <summary>
    /// Lifetime totals: only SavePersistentStats adds to them, and only LoadPersistentStats
    /// replaces them.
    /// </summary>
    private TimeSpan totalCompletionTime;
    private float totalCableLength;
    private int totalBulbsScrewed;
    private int totalFusesUsed;
    private int totalChannelsMade;
    private int totalItemsPurchased;
    private int totalScrewsScrewed;

    // Session stats setters

    public void SetCompletionTime(TimeSpan time)
    {
        // Overwrites rather than adds, so the session keeps only the last time given.
        completionTime = time;
    }

    public void AddCableLength(float length)
    {
        // Each call adds to the session value, for example 2.5 and then 1.5 gives 4.
        cableLength += length;
    }

    public void AddBulbScrewed()
    {
        bulbsScrewed++;
    }

    public void AddFuseUsed()
    {
        fusesUsed++;
    }

    public void AddChannelMade()
    {
        channelsMade++;
    }

    public void AddItemPurchased()
    {
        itemsPurchased++;
    }

    public void AddScrewScrewed()
    {
        screwsScrewed++;
    }

    // Session stats getters

    public TimeSpan GetCompletionTime()
    {
        return completionTime;
    }

    public float GetCableLength()
    {
        return cableLength;
    }

    public int GetBulbsScrewed()
    {
        return bulbsScrewed;
    }

    public int GetFusesUsed()
    {
        return fusesUsed;
    }

    public int GetChannelsMade()
    {
        return channelsMade;
    }

    public int GetItemsPurchased()
    {
        return itemsPurchased;
    }

    public int GetScrewsScrewed()
    {
        return screwsScrewed;
    }

    // Reset session stats
    public void ResetStats()
    {
        // default here is TimeSpan.Zero.
        completionTime = default;
        cableLength = 0f;
        bulbsScrewed = 0;
        fusesUsed = 0;
        channelsMade = 0;
        itemsPurchased = 0;
        screwsScrewed = 0;
    }

    // Save session stats to persistent stats
    public void SavePersistentStats()
    {
        // For example, a total of 10 bulbs plus a session of 3 becomes 13, and 13 is what gets
        // written.
        totalCompletionTime += completionTime;
        totalCableLength += cableLength;
        totalBulbsScrewed += bulbsScrewed;
        totalFusesUsed += fusesUsed;
        totalChannelsMade += channelsMade;
        totalItemsPurchased += itemsPurchased;
        totalScrewsScrewed += screwsScrewed;

        // Save persistent stats to data manager
        DataManager.SaveData("TotalCompletionTime", totalCompletionTime.ToString());
        // The time total is written above as its TimeSpan string; the other totals keep their
        // numeric types.
        DataManager.SaveData("TotalCableLength", totalCableLength);
        DataManager.SaveData("TotalBulbsScrewed", totalBulbsScrewed);
        DataManager.SaveData("TotalFusesUsed", totalFusesUsed);
        DataManager.SaveData("TotalChannelsMade", totalChannelsMade);
        DataManager.SaveData("TotalItemsPurchased", totalItemsPurchased);
        DataManager.SaveData("TotalScrewsScrewed", totalScrewsScrewed);
    }

    public void LoadPersistentStats()
    {
        // The time total is replaced only when its key exists; otherwise the value in memory is
        // kept, while the other totals are read with a default of zero.
        if (DataManager.HasKey("TotalCompletionTime"))
        {
            // Parsed back from the string SavePersistentStats writes; TimeSpan.Parse throws on
            // text in any other format.
            totalCompletionTime = TimeSpan.Parse(DataManager.LoadData("TotalCompletionTime", "00:00:00"));
        }

        totalCableLength = DataManager.LoadData("TotalCableLength", 0f);
        totalBulbsScrewed = DataManager.LoadData("TotalBulbsScrewed", 0);
        totalFusesUsed = DataManager.LoadData("TotalFusesUsed", 0);
        totalChannelsMade = DataManager.LoadData("TotalChannelsMade", 0);
        totalItemsPurchased = DataManager.LoadData("TotalItemsPurchased", 0);
        totalScrewsScrewed = DataManager.LoadData("TotalScrewsScrewed", 0);
    }

    // Persistent stats getters

    public TimeSpan GetTotalCompletionTime()
    {
        return totalCompletionTime;
    }

    public float GetTotalCableLength()
    {
        return totalCableLength;
    }

    public int GetTotalBulbsScrewed()
    {
        return totalBulbsScrewed;
    }

    public int GetTotalFusesUsed()
    {
        return totalFusesUsed;
    }

    public int GetTotalChannelsMade()
    {
        return totalChannelsMade;
    }

    public int GetTotalItemsPurchased()
    {
        return totalItemsPurchased;
    }

    public int GetTotalScrewsScrewed()
    {
        return totalScrewsScrewed;
    }
}
