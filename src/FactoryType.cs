/// <summary>
/// Indexes GameManager's factoryPaths: panels, UI pieces and game objects, in that order.
/// </summary>
public enum FactoryType
{
    UIPanelFactory,
    UIFactory,
    GameFactory
}
