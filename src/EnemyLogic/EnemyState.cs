namespace EnemyLogic
{
    /// <summary>
    /// Each name is an Animator state name, and with the "Enemy_" prefix a clip name
    /// (StateAnimator).
    /// </summary>
    public enum EnemyState
    {
        Awake,
        Idle,
        Walk,
        Run,
        Attack,
        Hit,
        Stun,
        Block
    }
}
