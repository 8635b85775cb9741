/// <summary>
/// Nine game variants, valued 0 to 8 in declaration order.
/// </summary>
public enum GameType
{
    Origin,
    Windows,
    Bombs,
    Pure,
    Legs,
    Collapse,
    Invisible,
    Fast,
    Obstacles
}
