/// <summary>
/// Three connector states; NotConnected, being 0, is the default value.
/// </summary>
public enum ConnectorState
{
    NotConnected,
    NotWorking,
    Working
}
