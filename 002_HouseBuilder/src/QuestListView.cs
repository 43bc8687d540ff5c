/// <summary>
/// Binds QuestEntry rows to the quests held in a QuestList.
/// </summary>
public class QuestListView : ListView<QuestEntry, Quest, QuestList>{}
