namespace HitDetection
{
    /// <summary>
    /// Who dealt a hit; None is the default for hits with no known source.
    /// </summary>
    public enum HitSource
    {
        None = 0,
        Player,
        Enemy,
        Trap
    }
}
