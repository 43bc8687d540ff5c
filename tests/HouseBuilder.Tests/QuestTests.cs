using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestTests : QuestSceneTest
{
    [Fact]
    public void BoardListsQuestsWithLocksAndStarsAndItsDetailsStartTheQuest()
    {
        PlayerPrefs.SetInt("Quest_TestQuest_Passed", 2);
        QuestList list = Resources.Load<QuestList>("QuestList");
        Quest test = list.elements[0], second = NewQuest("Second", test), third = NewQuest("Third", null);
        third.availableAfter = second;
        second.moneyForItems = 300;
        second.neededItems.Add(new QuestNeededItem { item = ScriptableObject.CreateInstance<Item>(), count = 2 });
        second.neededItems[0].item.name = "Item_Hammer";
        list.elements.AddRange(new[] { second, third });
        BootHouses();

        var entry = Prefab<QuestEntry>("QuestEntry");
        entry.entry = Scenery.Make<InteractiveButton>("Button", entry.transform);
        entry.stars = Stars(entry);
        var board = Scenery.Make<QuestListView>("QuestBoard", null, ("collection", list), ("viewPrefab", entry));
        var details = Scenery.Make<QuestDetailsPanel>("QuestDetails");
        details.stars = Stars(details);
        details.Hide();
        EngineHost.RunFrames(1);

        var entries = EngineHost.Get<Transform>(board, "viewsParent").GetComponentsInChildren<QuestEntry>();
        Assert.Equal(3, entries.Length);
        Assert.All(entries, e => Assert.Equal("Site inspector", e.authorName.text));
        Assert.Equal("Test house", entries[0].messageTitle.text);
        Assert.Equal(new[] { false, false, true }, entries.Select(e => e.lockedLayer.activeSelf));
        Assert.Equal(new[] { true, false, false }, entries.Select(e => e.starsParent.activeSelf));
        Assert.Equal(new[] { Color.white, Color.white, Color.black }, entries[0].stars.Select(s => s.color));

        Assert.True(EngineHost.Click(entries[1].entry.GetComponent<Button>()));
        EngineHost.RunSeconds(0.3f);
        Assert.True(details.gameObject.activeSelf);
        Assert.Equal("Money for items: 300 <sprite name=\"CoinIcon\">", details.moneyForItems.text);
        Assert.Equal("• Hammer x2\n", details.neededItems.text);
        Assert.False(details.starsParent.activeSelf);

        details.StartQuest();
        Assert.False(details.gameObject.activeSelf);
        Assert.Same(second, QuestManager.currentQuest);
        Assert.Equal(300, DependencyManager.moneyManager.Money);
    }
}
