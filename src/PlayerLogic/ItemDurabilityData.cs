namespace PlayerLogic
{
    /// <summary>
    /// An item whose durability wears when one of its perks is used (PlayerInventory).
    /// </summary>
    public struct ItemDurabilityData
    {
        public DurabilityStats DurabilityStats;
        public bool Equipped;
        public bool Weapon;
    }
}
