/// <summary>
/// Shock sources answer one yes/no question through SendsPower, taking no arguments.
/// </summary>
public interface IShockSource
{
    bool SendsPower();
}
