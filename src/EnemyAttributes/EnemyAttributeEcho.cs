using EnemyLogic.Attributes;

namespace EnemyAttributes
{
    /// <summary>
    /// Marker: the enemy repeats each of its spawns (projectiles, objects, minions) once, shortly
    /// after (EnemyAttributeController).
    /// </summary>
    public class EnemyAttributeEcho : EnemyAttribute
    {
    }
}
