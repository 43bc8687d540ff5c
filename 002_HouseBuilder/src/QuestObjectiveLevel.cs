/// <summary>
/// Star levels start at 1, so OneStar=1, ThreeStars=3; zero names nothing.
/// </summary>
public enum QuestObjectiveLevel
{
    OneStar = 1,
    TwoStars,
    ThreeStars
}
