/// <summary>
/// Cable polarity kinds; None is 0, so unset values read None.
/// </summary>
public enum SolarCableType
{
    None,
    Plus,
    Minus,
    White,
}
