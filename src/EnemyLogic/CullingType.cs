namespace EnemyLogic
{
    /// <summary>
    /// Arena enemies are left out of room culling.
    /// </summary>
    public enum CullingType
    {
        None,
        Arena
    }
}
