/// <summary>
/// Holds the UIFacade that panels and scene states reach through GameManager.
/// </summary>
public class UIManager
{
    public UIFacade mUIFacade = new UIFacade();
}
