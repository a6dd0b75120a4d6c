/// <summary>
/// A tile that a pressure plate of the same group toggles.
/// </summary>
public interface IButtonAttachable
{
    bool CanBeAttached(int groupId);
    void HandleToggle();
}
