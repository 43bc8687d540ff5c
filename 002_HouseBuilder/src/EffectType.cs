/// <summary>
/// Two effect kinds: Respawn is 0 and the default, Death is 1.
/// </summary>
public enum EffectType
{
    Respawn,
    Death
}
