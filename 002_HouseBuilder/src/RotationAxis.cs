/// <summary>
/// Same X, Y, Z values as RotateAxis, plus All as 3.
/// </summary>
public enum RotationAxis
{
    X,
    Y,
    Z,
    All
}
