namespace TelroDor
{
    /// <summary>
    /// Monster kinds by the TBStageInfo Target code; Monster.MonsterType is compared with these.
    /// </summary>
    public class E_MONSTER_TYPE
    {
        public const int E_MONSTER_TYPE_BOSS = 3;
    }
}
