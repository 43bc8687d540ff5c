/// <summary>
/// Binds a TutorialList to TutorialEntry items through the generic list view, adding nothing of its
/// own.
/// </summary>
public class TutorialListView : ListView<TutorialEntry, Tutorial, TutorialList>
{
    
}
