namespace EnemyLogic
{
    /// <summary>
    /// Arena enemies are left out of room culling.
    /// </summary>
    public enum CullingType
    {
        // The zero value is culled by tile and distance (EnemyBehaviour sets None for pursuers).
        Normal,
        None,
        Arena
    }
}
