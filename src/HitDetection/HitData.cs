using UnityEngine;

namespace HitDetection
{
    /// <summary>
    /// Contains information about an attack.
    /// Values in the <see cref="HitboxActivator"/> and <see cref="HitReceiver"/> are added together to generate a hit outcome.
    /// </summary>
    [System.Serializable]
    public struct HitData
    {
        //Source of the hit and the name for the source
        [System.NonSerialized] public HitSource Source;
        [System.NonSerialized] public string SourceName;

        //The hit is a critical hit
        [System.NonSerialized] public bool Crit;

        //The hit was blocked or parried
        [System.NonSerialized] public bool Blocked;
        [System.NonSerialized] public bool Unblockable;

        //The hit result from player upgrade. Defeats a specific enemy type.
        [System.NonSerialized] public bool InstantKill;

        [System.NonSerialized] public float DurabilityRatio;

        //Direction of the hit, populated during different checks
        [System.NonSerialized] public Vector3 HitDirection;

        /// <summary>
        /// Baseline values; Force of 1 leaves stun, hitstop and knockback at their raw multipliers.
        /// </summary>
        public static readonly HitData Default = new HitData
        {
            Damage = 10,
            Force = 1f,
            stun = 1f,
            hitstop = 1f,
            knockback = 1f
        };

        /// <summary>
        /// Seconds of hitstop at multiplier 1 and Force 1; Hitstop returns 0.075 * hitstop * Force,
        /// e.g. 2 and 1.5 give 0.225.
        /// </summary>
        private const float BaseHitstopDuration = 0.075f;

        //Multiplier applied by hitter
        [SerializeField] private float stun;
        /// <summary>
        /// Getter scales by Force while the setter stores the raw multiplier, so reading then
        /// writing back multiplies by Force again.
        /// </summary>
        public float Stun
        {
            get => stun * Force;
            set => stun = value;
        }

        //Multiplier to hitstop strength
        [SerializeField] private float hitstop;
        public float Hitstop
        {
            get => BaseHitstopDuration * hitstop * Force;
            set => hitstop = value;
        }

        //Multiplier applied by hitter
        [SerializeField] private float knockback;
        public float Knockback
        {
            get => knockback * Force;
            set => knockback = value;
        }

        //Deal damage as a percentage of the defender's health
        public Vector2 HealthRatioMinMax;

        //Damage amount and force multiplier
        public int Damage;
        public float Force;

        public static void ValidateHealthRatio(ref HitData hitData)
        {
            // Damage 10 gives a base ratio 0.1 and a range of 0.05 to 0.2 of the defender's
            // health.
            float baseRatio = hitData.Damage / 100.0f;
            float minRatio = baseRatio * 0.5f;
            float maxRatio = baseRatio * 2.0f;
            hitData.HealthRatioMinMax = new Vector2(minRatio, maxRatio);
        }
    }
}
