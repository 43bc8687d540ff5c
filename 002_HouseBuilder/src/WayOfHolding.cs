/// <summary>
/// Holding modes: OneHand is 0 and the default, TwoHands 1.
/// </summary>
public enum WayOfHolding
{
    OneHand, 
    TwoHands
}
