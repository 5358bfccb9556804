namespace TelroDor
{
    /// <summary>
    /// Loot class markers. The first six describe what the player can still use, the Find/Lost
    /// markers describe what a loot pool holds; a pool is kept when the two lists share a value,
    /// so every Find marker equals the player marker it serves and the Lost markers match none.
    /// </summary>
    public enum LootMem
    {
        Weapon = 1,         // 全部武器已满级
        Equip = 2,          // 全部装备已满级
        Gold = 3,           // 金币奖励是道具，ToolClass 为 3
        Item = 4,
        WeaponMax = 5,      // 有武器未满级
        EquipMax = 6,       // 有装备未满级

        Find = Gold,
        ItemFind = Item,
        EquipFind = EquipMax,
        WeaponFind = WeaponMax,

        Lost = 10,
        ItemLost = 11,
        EquipLost = 12,
        WeaponLost = 13,
    }
}
