/// <summary>
/// Removables expose a Remove action and a CanBeRemoved yes/no query.
/// </summary>
public interface IRemovable
{
    void Remove();

    bool CanBeRemoved();
}
