/*
 * Holds the state of the current run as a lazily created singleton: weapon and equipment levels
 * keyed by id, evolved weapon ids, and counters for kills, gold, level and ad-based revives. Init
 * subscribes to AddPlayerEvent and seeds the character's initial weapon at level 1. OnAddPlayer
 * resets the counters and gives the player a weapon, and Shut unsubscribes and clears the
 * collections. The Add methods keep the dictionaries and the live Player in step: weapons are
 * created, levelled or evolved on the Player's Weapon objects, and each equipment level selects
 * the bonus passed to SetEquipmentAttribute.
 */
using GameFramework.DataTable;
using GameFramework.Event;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace TelroDor
{
    public class NowGameData
    {
        private static NowGameData _instance;
        public static NowGameData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new NowGameData();
                }

                return _instance;
            }
        }
        /// <summary>
        /// Maps a weapon id to its current level.
        /// </summary>
        private Dictionary<int, int> _playerWeapon = new Dictionary<int, int>();

        /// <summary>
        /// Maps an equipment id to its current level.
        /// </summary>
        private Dictionary<int, int> _playerEquip = new Dictionary<int, int>();

        /// <summary>
        /// Ids of weapons that have been replaced by their evolution.
        /// </summary>
        private List<int> _playerEvoedWeapon = new List<int>();
        public int KillNum = 0;
        public int GoldNum = 0;
        public int Level;
        public int _playerVideoCount = 0; //保活广告
        public int _playerRevive { get; set; } //保活广告
        public int PlayerChickens = 0;
        public int PlayerKillLight = 0;

        public Dictionary<int, int> GetPlayerEquip()
        {
            return _playerEquip;
        }

        public Dictionary<int, int> GetPlayerWeapon()
        {
            return _playerWeapon;
        }

        public List<int> GetPlayerEvoed()
        {
            return _playerEvoedWeapon;
        }

        private Player _player;
        private Game _game;
        public void Init()
        { 
            GameEntry.Event.Subscribe(AddPlayerEvent.EventId, OnAddPlayer);
            ProcedureMain procedureMain = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = procedureMain.GetGame();
            TBCharacterBase dataBase = GameEntry.DataTable.GetDataTable<TBCharacterBase>().GetDataRow(_game.PlayerId);
            // Dictionary.Add throws if the weapon is already present, so Init needs a matching
            // Shut before it runs again.
            _playerWeapon.Add(dataBase.InitialWeapon, 1);
        }

        public void Shut()
        {
            GameEntry.Event.Unsubscribe(AddPlayerEvent.EventId, OnAddPlayer);
            _playerWeapon.Clear();
            _playerEquip.Clear();
            _playerEvoedWeapon.Clear();
            // Shut leaves the counters untouched; OnAddPlayer resets them for the next player.
            _player = null;
        }

        public int BoxTid;

        public bool HasWeaponID(int WeaponId)
        {
            return _playerWeapon.ContainsKey(WeaponId);
        }

        public int GetWeaponLevel(int WeaponId)
        {
            int level;
            if (_playerWeapon.TryGetValue(WeaponId, out level))
            {
                return level;
            }
            return 0;
        }

        /// <summary>
        /// 武器进化
        /// </summary>
        /// <param name="needEvoWeapon"></param>
        /// <param name="EvoID"></param>
        public void EvoWeapon(int needEvoWeapon, int EvoID)
        {
            if (_playerWeapon.ContainsKey(needEvoWeapon))
            {
                _playerWeapon.Remove(needEvoWeapon);
                // isEvo = true records the evolved id without calling Player.AddWeapon, because
                // the existing Weapon object is evolved in place below.
                AddPlayerWeapon(EvoID, 1, true);
                _playerEvoedWeapon.Add(needEvoWeapon);
            }


            if (_player == null)
            {
                // The player is resolved from the current scene on first need and cached for later
                // calls.
                Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
                _player = game.GetScene().GetPlayer();
            }
            List<Weapon> weapons = _player.GetAllWeapons();
            for (int i = 0; i < weapons.Count; i++)
            {
                // Only the first Weapon carrying the old id is evolved. This search runs even when
                // the id was not in _playerWeapon.
                if (weapons[i].ID == needEvoWeapon)
                {
                    weapons[i].WeaponEvolution();
                    return;
                }
            }
        }

        /// <summary>
        /// 添加武器
        /// </summary>
        /// <param name="WeaponId"></param>
        /// <param name="addCount"></param>
        /// <param name="isEvo"></param>
        public void AddPlayerWeapon(int WeaponId, int addCount, bool isEvo = false)
        {
            if (_playerWeapon.ContainsKey(WeaponId))
            {
                // Levelling up adds the count and sets the matching Weapon to the new total: level
                // 2 plus 1 calls WeaponToLevel(3).
                _playerWeapon[WeaponId] += addCount;
                if (_player == null)
                {
                    Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
                    _player = game.GetScene().GetPlayer();
                }
                List<Weapon> weapons = _player.GetAllWeapons();
                for (int i = 0; i < weapons.Count; i++)
                {
                    if (weapons[i].ID == WeaponId)
                    {
                        weapons[i].WeaponToLevel(_playerWeapon[WeaponId]);
                        break;
                    }
                }
            }
            else
            {
                if (isEvo)
                {
                    // An evolved weapon only enters the dictionary here; EvoWeapon handles the
                    // Weapon object itself.
                    _playerWeapon.Add(WeaponId, addCount);
                }
                else
                {
                    _playerWeapon.Add(WeaponId, addCount);
                    if (_player == null)
                    {
                        Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
                        _player = game.GetScene().GetPlayer();
                    }
                    // A new weapon always starts on the Player at level 1, whatever addCount was
                    // recorded above.
                    _player.AddWeapon(WeaponId, 1);
                }
            }
            if (_playerWeapon.Count > 6)
            {
                // More than six weapons is logged as an error, but the weapon is still kept.
                Debug.LogError("武器越界！！！！");
            }
        }
        public bool HasEquipId(int equipID)
        {
            return _playerEquip.ContainsKey(equipID);
        }

        public int GetEquipLevel(int equipID)
        {
            int level;
            if (_playerEquip.TryGetValue(equipID, out level))
            {
                return level;
            }
            return 0;
        }
        /// <summary>
        /// 添加装备
        /// </summary>
        /// <param name="equipID"></param>
        /// <param name="addCount"></param>
        public void AddPlayerEquip(int equipID, int addCount)
        {
            if (_playerEquip.ContainsKey(equipID))
            {
                _playerEquip[equipID] += addCount;
            }
            else
            {
                _playerEquip.Add(equipID, addCount);
            }

            if (_playerEquip.Count > 6)
            {
                // As with weapons, more than six pieces of equipment is only logged.
                Debug.LogError("装备越界！！！！");
            }

            IDataTable<TBEquipBase> dataTable = GameEntry.DataTable.GetDataTable<TBEquipBase>();
            Scene now = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame().GetScene();
            if (now == null)
            {
                // With no scene, the level is recorded but no bonus is applied.
                return;
            }
            Player nowplayer = now.GetPlayer();
            TBEquipBase dataRow = dataTable.GetDataRow(equipID);
            string[] values = dataRow.BonusValue.Split('|');
            string propery = dataRow.BonusProperty;
            // BonusValue holds one '|'-separated value per level, indexed by level − 1: "5|10|15"
            // at level 2 gives 10. Invariant culture makes '.' the decimal point everywhere. A
            // level beyond the number of entries throws IndexOutOfRangeException.
            float value = float.Parse(values[_playerEquip[equipID] - 1], CultureInfo.InvariantCulture);
            nowplayer.SetEquipmentAttribute(propery, value);
        }

        //保活广告
        public bool isHaveCount(int count)
        {
            // True only when count is strictly below the remaining uses: with 10 left, 9 gives
            // true and 10 gives false.
            return ((_playerVideoCount - count) > 0);
        }

        private void OnAddPlayer(object sender, GameEventArgs e)
        {
            if (_game == null)
            {
                ProcedureMain procedureMain = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
                _game = procedureMain.GetGame();
            }
            // The player reference is refreshed on every AddPlayerEvent, so later weapon calls
            // target the new player.
            _player = _game.GetScene().GetPlayer();
            _playerVideoCount = 10; //初始化保活次数
            // Each new player starts with 1 revive; the counters below restart from zero or one.
            _playerRevive = 1;
            KillNum = 0;
            GoldNum = 0;
            Level = 1;
            PlayerChickens = 0;
            PlayerKillLight = 0;
            BoxTid = 60013; //金箱子
            // Takes the weapon from the Player's own init data. Init recorded the TBCharacterBase
            // initial weapon for the game's PlayerId in _playerWeapon at level 1.
            _player.AddWeapon(_player.GetplayerInitData().InitialWeapon, 1); //添加指定武器
        }

    }
}
