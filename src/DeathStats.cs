/// <summary>
/// What the game-over screen shows of the run that ended: its time, what killed the player, the
/// kills and the level key where it ended (null outside a level).
/// </summary>
public class DeathStats
{
    public float TimeElapsed;
    public string KilledBy;
    public int Kills;
    public LevelProgressKey LevelProgressKey;
}
