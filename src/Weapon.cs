/*
 * Stats of one weapon, read from the TBWeaponBase row for ID. Per-level columns hold '|' separated
 * values picked by Level - 1, while MaxLevel, Rarity, PoolLimit and IgnorePlayerAttribute are
 * taken whole. The constructor and WeaponToLevel load the row the same way; WeaponEvolution moves
 * ID to the row's EvolveTo, reloads at level 1 and then raises evolutionAction.
 */
using GameFramework.DataTable;
using TelroDor;
using System;
using System.Globalization;
using UnityEngine;

[Serializable]
public class Weapon : IEquipment
{
    /// <summary>
    /// Compared with fixed IDs in WhipCheck and ShengShuiCheck to switch on extra behavior.
    /// </summary>
    public int ID
    {
        get;
        set;
    }

    public int Level
    {
        get;
        set;
    }

    public int MaxLevel
    {
        get;
        set;
    }

    public int Rarity
    {
        get;
        set;
    }

    public float BaseDamage
    {
        get;
        set;
    }

    /// <summary>
    /// Multiplied by the player's Area attribute to set the scale in ShiZhenCheck, ShiZiJiaCheck
    /// and ZhuiZongQiCheck.
    /// </summary>
    public float Area
    {
        get;
        set;
    }

    public float Speed
    {
        get;
        set;
    }

    public int Amount
    {
        get;
        set;
    }

    /// <summary>
    /// Scaled differently per check: ShengShuiCheck multiplies it by the player's Duration
    /// attribute, ZhuiZongQiCheck adds that attribute, and ShiZiJiaCheck uses it as is.
    /// </summary>
    public float Duration
    {
        get;
        set;
    }

    public int Penetration
    {
        get;
        set;
    }

    /// <summary>
    /// ShengShuiCheck uses it as the seconds between repeated hits on a monster that stays inside.
    /// </summary>
    public float Cooldown
    {
        get;
        set;
    }

    public float Interval
    {
        get;
        set;
    }

    /// <summary>
    /// ShengShuiCheck uses it as the flight time before its area turns active.
    /// </summary>
    public float Delay
    {
        get;
        set;
    }

    public float Knockback
    {
        get;
        set;
    }

    /// <summary>
    /// Loaded from the Chance column; WuMangXingCheck multiplies it by the player's Luck to get a
    /// probability.
    /// </summary>
    public float Critical
    {
        get;
        set;
    }

    public int PoolLimit
    {
        get;
        set;
    }

    public int BlockByWalls
    {
        get;
        set;
    }

    public string IgnorePlayerAttribute
    {
        get;
        set;
    }

    public float CritRatio
    {
        get;
        set;
    }

    /// <summary>
    /// Level is 1-based: BaseDamage "10|12|15" at lv 3 gives 15. A level below 1 or beyond the
    /// entries throws IndexOutOfRangeException, and a bad number throws FormatException.
    /// </summary>
    public Weapon(int id, int lv)
    {
        ID = id;
        Level = lv;

        var recordData = GameEntry.DataTable.GetDataTable<TBWeaponBase>().GetDataRow(ID);

        MaxLevel = int.Parse(recordData.MaxLevel);
        Rarity = int.Parse(recordData.Rarity);

        // InvariantCulture keeps '.' as the decimal point, so "1.5" parses as 1.5 whatever the
        // device locale.
        BaseDamage = float.Parse(recordData.BaseDamage.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Area = float.Parse(recordData.Area.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Speed = float.Parse(recordData.Speed.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Amount = int.Parse(recordData.Amount.Split('|')[Level - 1]);
        Duration = float.Parse(recordData.Duration.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Penetration = int.Parse(recordData.Penetration.Split('|')[Level - 1]);
        Cooldown = float.Parse(recordData.Cooldown.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Interval = float.Parse(recordData.Interval.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Delay = float.Parse(recordData.Delay.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Knockback = float.Parse(recordData.Knockback.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Critical = float.Parse(recordData.Chance.Split('|')[Level - 1], CultureInfo.InvariantCulture);

        PoolLimit = int.Parse(recordData.PoolLimit);

        BlockByWalls = int.Parse(recordData.BlockByWalls.Split('|')[Level - 1]);
        IgnorePlayerAttribute = recordData.IgnorePlayerAttribute;
        CritRatio = float.Parse(recordData.CritRatio.Split('|')[Level - 1], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Reloads every stat for lv from the current ID's row; lv is not checked against MaxLevel, so
    /// it must lie within the column's entries.
    /// </summary>
    public void WeaponToLevel(int lv)
    {
        Level = lv;

        var recordData = GameEntry.DataTable.GetDataTable<TBWeaponBase>().GetDataRow(ID);
        MaxLevel = int.Parse(recordData.MaxLevel);
        Rarity = int.Parse(recordData.Rarity);

        BaseDamage = float.Parse(recordData.BaseDamage.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Area = float.Parse(recordData.Area.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Speed = float.Parse(recordData.Speed.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Amount = int.Parse(recordData.Amount.Split('|')[Level - 1]);
        Duration = float.Parse(recordData.Duration.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Penetration = int.Parse(recordData.Penetration.Split('|')[Level - 1]);
        Cooldown = float.Parse(recordData.Cooldown.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Interval = float.Parse(recordData.Interval.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Delay = float.Parse(recordData.Delay.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Knockback = float.Parse(recordData.Knockback.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Critical = float.Parse(recordData.Chance.Split('|')[Level - 1], CultureInfo.InvariantCulture);

        PoolLimit = int.Parse(recordData.PoolLimit);

        BlockByWalls = int.Parse(recordData.BlockByWalls.Split('|')[Level - 1]);
        IgnorePlayerAttribute = recordData.IgnorePlayerAttribute;
        CritRatio = float.Parse(recordData.CritRatio.Split('|')[Level - 1], CultureInfo.InvariantCulture);
    }

    public void WeaponEvolution()
    {
        // Reset first, since every stat below is read at Level - 1.
        Level = 1;

        var dataTableModule = GameEntry.DataTable.GetDataTable<TBWeaponBase>();

        // The current row is read before ID is overwritten, because EvolveTo lives on it.
        var recordData = dataTableModule.GetDataRow(ID);

        ID = recordData.EvolveTo;

        var evolvedRecordData = dataTableModule.GetDataRow(ID);

        MaxLevel = int.Parse(evolvedRecordData.MaxLevel);
        Rarity = int.Parse(evolvedRecordData.Rarity);

        BaseDamage = float.Parse(evolvedRecordData.BaseDamage.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Area = float.Parse(evolvedRecordData.Area.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Speed = float.Parse(evolvedRecordData.Speed.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Amount = int.Parse(evolvedRecordData.Amount.Split('|')[Level - 1]);
        Duration = float.Parse(evolvedRecordData.Duration.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Penetration = int.Parse(evolvedRecordData.Penetration.Split('|')[Level - 1]);
        Cooldown = float.Parse(evolvedRecordData.Cooldown.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Interval = float.Parse(evolvedRecordData.Interval.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Delay = float.Parse(evolvedRecordData.Delay.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Knockback = float.Parse(evolvedRecordData.Knockback.Split('|')[Level - 1], CultureInfo.InvariantCulture);
        Critical = float.Parse(evolvedRecordData.Chance.Split('|')[Level - 1], CultureInfo.InvariantCulture);

        PoolLimit = int.Parse(evolvedRecordData.PoolLimit);

        BlockByWalls = int.Parse(evolvedRecordData.BlockByWalls.Split('|')[Level - 1]);
        IgnorePlayerAttribute = evolvedRecordData.IgnorePlayerAttribute;
        CritRatio = float.Parse(evolvedRecordData.CritRatio.Split('|')[Level - 1], CultureInfo.InvariantCulture);

        // Raised after the new stats are in place, with the evolved ID.
        if (evolutionAction != null)
        {
            evolutionAction(ID);
        }
    }

    /// <summary>
    /// Callback for evolution; any number of handlers can be chained with +=.
    /// </summary>
    public Action<int> evolutionAction;
}
