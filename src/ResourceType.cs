/// <summary>
/// The kinds of pick-up resource. The names are also the names of their MazeSpawnable entries.
/// </summary>
public enum ResourceType
{
    Health,
    Mana,
    Essence,
    SinfulOffering
}
