/// <summary>
/// A trap whose on or off state can be read and set.
/// </summary>
public interface ITrap
{
    bool Active { get; set; }
}
