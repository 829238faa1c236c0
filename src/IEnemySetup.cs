/// <summary>
/// Contract for enemy components that expose a parameterless Setup call.
/// </summary>
public interface IEnemySetup
{
    void Setup();
}
