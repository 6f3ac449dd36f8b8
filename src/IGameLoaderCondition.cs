/// <summary>
/// Anything that GameLoader must wait for before it opens the main menu.
/// </summary>
public interface IGameLoaderCondition
{
    bool IsReady { get; }
}
