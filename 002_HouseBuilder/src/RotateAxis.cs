/// <summary>
/// Three axes X, Y, Z, valued 0, 1 and 2.
/// </summary>
public enum RotateAxis
{
    X,
    Y,
    Z
}
