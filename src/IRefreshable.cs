/// <summary>
/// Adds a settable Selected flag alongside the refresh call.
/// </summary>
public interface IRefreshable
{
    bool Selected { get; set; }

    /// <summary>
    /// Refreshes the inspector variables that need changing if the inspector value was changed.
    /// </summary>
    void Refresh();
}
