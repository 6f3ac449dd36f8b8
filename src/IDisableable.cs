/// <summary>
/// A widget that UiDisabler can switch between its enabled and disabled look.
/// </summary>
public interface IDisableable
{
    bool Enabled { get; set; }
}
