namespace EnemyLogic
{
    /// <summary>
    /// Serialized on enemy prefabs; the default, Normal, is the plain enemy.
    /// </summary>
    public enum EnemyType
    {
        Normal = 0,
        Boss,
        Minion,
        Pursuer
    }
}
