/*
 * Holds the player's persistent profile as a lazily created singleton. It stores talents, role
 * unlock flags, owned equipment and weapon ids, per-stage difficulty levels, achievements and drop
 * ids, each mirrored as JSON under its own "Player.*" key in GameEntry.Setting. Init reads every
 * collection back and needs the data tables loaded, because an empty store falls back to TBConst
 * and TBStageBase rows. Add methods that change a collection write it out and call Setting.Save.
 * Scalar values such as gold, audio toggles, revive HP and kill count are not cached and go
 * straight to the settings store on every get and set.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

namespace TelroDor
{

    public class Global
    {
        public int RoleIdGenerator = 1; //角色再创建一个的时候， 为每个角色分配一个ID
        /// <summary>
        /// Maps a talent id to its accumulated count. DeserializeTalentsList replaces this
        /// instance, so a dictionary taken from GetTalents before Init is not the live one.
        /// </summary>
        private Dictionary<int, int> _talents = new Dictionary<int, int>(); //角色天赋
        /// <summary>
        /// Maps a role id to its unlocked flag. A key holding false means the role is known but
        /// locked, which HasRole and HasRoleUnlock tell apart.
        /// </summary>
        private Dictionary<int, bool> _playerRole = new Dictionary<int, bool>();
        /// <summary>
        /// Sprite cache keyed by string; nothing in this class fills it or saves it.
        /// </summary>
        public Dictionary<string,Sprite> LoadedImage = new Dictionary<string, Sprite>();
        private List<int> _equipIDs = new List<int>(); //存储Id
        private List<int> _WeaponIDs = new List<int>(); //存储Id
        /// <summary>
        /// Maps a stage id to its chosen difficulty level, persisted under "Player.SceneID".
        /// </summary>
        private Dictionary<int, int> _sceneDifficulities = new Dictionary<int, int>();
        private Dictionary<int, bool> _achievement = new Dictionary<int, bool>();
        /// <summary>
        /// Drop ids, kept free of duplicates by AddDropsID.
        /// </summary>
        private List<int> _drops = new List<int>();
        private static Global _instance;

        private Global()
        {

        }

        /// <summary>
        /// Created on first access and never reset, and the private constructor makes this the only
        /// way to get an instance. Construction loads nothing, so every collection stays empty
        /// until Init runs.
        /// </summary>
        public static Global Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Global();
                }

                return _instance;
            }
        }

        /// <summary>
        /// talenid 获取
        /// </summary>
        public Dictionary<int, int> GetTalents()
        {
            // Returns the live dictionary, not a copy. Changes made through it reach the store
            // only when the next AddPlayerTalent writes the whole map.
            return _talents;
        }

        /// <summary>
        /// 添加天赋
        /// </summary>
        /// <param name="talentID"></param>
        /// <param name="addCount"></param>
        public void AddPlayerTalent(int talentID, int addCount)
        {
            // Counts add up: calling AddPlayerTalent(5, 1) twice leaves talent 5 at 2. Both
            // branches write the whole dictionary to the store.
            if (_talents.ContainsKey(talentID))
            {
                _talents[talentID] += addCount;
                SerializeTalentsList(); //存储local文件
                return;
            }
            _talents.Add(talentID, addCount);
            SerializeTalentsList(); //存储local文件
        }

        private void SerializeTalentsList()
        {

            // Json.NET writes the int keys as JSON property names and converts them back to int
            // when deserializing into Dictionary<int, int>.
            GameEntry.Setting.SetString("Player.Talents", JsonConvert.SerializeObject(_talents));
            GameEntry.Setting.Save();
        }

        private void DeserializeTalentsList()
        {
            //反序列化
            string json = GameEntry.Setting.GetString("Player.Talents", null);
            // With no saved value, the empty dictionary from the field initializer stays in place.
            if (string.IsNullOrEmpty(json))
            {
                return;
            }
            _talents = JsonConvert.DeserializeObject<Dictionary<int, int>>(json);
        }

        public bool GetMusic
        {
            get
            {
                // Defaults to true when the key was never written, so music starts on.
                return GameEntry.Setting.GetBool("Player.Music", true);
            }
            set
            {
                GameEntry.Setting.SetBool("Player.Music", value);
                GameEntry.Setting.Save();
            }
        }
        /// <summary>
        /// Plain in-memory property, not written to the settings store.
        /// </summary>
        public int MusicBgID { get; set; }

        public bool GetSoundEffect
        {
            get
            {
                return GameEntry.Setting.GetBool("Player.SoundEffect", true);
            }
            set
            {
                GameEntry.Setting.SetBool("Player.SoundEffect", value);
                GameEntry.Setting.Save();
 
            }
        }

        public bool GetShake
        {
            get
            {
                return GameEntry.Setting.GetBool("Player.Shake", true);
            }
            set
            {
                GameEntry.Setting.SetBool("Player.Shake", value);
            }
        }



        public int GetPlayerGold
        {
            get
            {
                // Gold is read from the store on every access, so an increment costs a read, a
                // write and a Save.
                return GameEntry.Setting.GetInt("Player.Gold", 0);
            }
            set
            {
                GameEntry.Setting.SetInt("Player.Gold", value);
                GameEntry.Setting.Save();
            }
        }


        public Dictionary<int, bool> GetPlayerRole()
        {
            return _playerRole;
        }

        public void AddRole(int roleID, bool isUnlock)
        {
            // Overwrites the flag for a known role, so AddRole can record a role as locked and
            // later unlock it.
            if (_playerRole.ContainsKey(roleID))
            {
                _playerRole[roleID] = isUnlock;
            }
            else
            {
                _playerRole.Add(roleID, isUnlock);
            }
            SerializePlayerRoleList(); //存储local文件
        }

        public bool HasRole(int roleId)
        {
            return _playerRole.ContainsKey(roleId);
        }
        public bool HasRoleUnlock(int roleId)
        {
            // Indexes directly, so the id must exist (check HasRole first) or the dictionary
            // throws KeyNotFoundException.
            return _playerRole[roleId];
        }
        private void SerializePlayerRoleList()
        {
            GameEntry.Setting.SetString("Player.role", JsonConvert.SerializeObject(_playerRole));
            GameEntry.Setting.Save();
        }

        private void DeserializePlayerRoleList()
        {
            //反序列化
            string json = GameEntry.Setting.GetString("Player.role", null);
            if (!string.IsNullOrEmpty(json))
            {
                _playerRole = JsonConvert.DeserializeObject<Dictionary<int, bool>>(json);
            }
            else
            {
                // With no saved roles, the profile starts with role 10001 unlocked. That default
                // is written at once, so later loads take the JSON branch.
                _playerRole.Add(10001, true);
                SerializePlayerRoleList();
            }

        }




        public List<int> GetEquips()
        {
            return _equipIDs;
        }
        /// <summary>
        /// 添加装备
        /// </summary>
        /// <param name="equipID"></param>
        public void AddEquipID(int equipID)
        {
            // A duplicate is ignored, and in that case nothing is written to the store.
            if (_equipIDs.Contains(equipID))
            {
                return;
            }
            _equipIDs.Add(equipID);

            SerializeEquipList();
        }
        public bool HasEquipId(int equipID)
        {
            return _equipIDs.Contains(equipID);
        }
        private void SerializeEquipList()
        {
            GameEntry.Setting.SetString("Player.EquipID", JsonConvert.SerializeObject(_equipIDs));
            GameEntry.Setting.Save();
        }

        private void DeserializeEquipList()
        {
            //反序列化
            string json = GameEntry.Setting.GetString("Player.EquipID", null);
            if (!string.IsNullOrEmpty(json))
            {
                _equipIDs = JsonConvert.DeserializeObject<List<int>>(json);
            }
            else
            {
                // The first-run default comes from TBConst row 2, a '|'-separated id list: "3|7"
                // yields [3, 7]. int.Parse throws on any entry that is not an integer. This
                // default stays in memory only until an AddEquipID call writes the list.
                string[] strs = GameEntry.DataTable.GetDataTable<TBConst>().GetDataRow(2).ConstValue.Split('|');
                for (int i = 0; i < strs.Length; i++)
                {
                    _equipIDs.Add(int.Parse(strs[i]));
                }
            }
        }





        public List<int> GetWeapons()
        {
            return _WeaponIDs;
        }
        /// <summary>
        /// 添加武器
        /// </summary>
        /// <param name="weaponID"></param>
        public void AddWeaponID(int weaponID)
        {
            if (_WeaponIDs.Contains(weaponID))
            {
                return;
            }
            _WeaponIDs.Add(weaponID);

            SerializeWeaponList();
        }
        public bool HasWeaponId(int weaponID)
        {
            return _WeaponIDs.Contains(weaponID);
        }
        private void SerializeWeaponList()
        {
            GameEntry.Setting.SetString("Player.WeaponID", JsonConvert.SerializeObject(_WeaponIDs));
            GameEntry.Setting.Save();
        }

        private void DeserializeWeaponList()
        {
            //反序列化
            string json = GameEntry.Setting.GetString("Player.WeaponID", null);
            if (!string.IsNullOrEmpty(json))
            {
                _WeaponIDs = JsonConvert.DeserializeObject<List<int>>(json);
            }
            else
            {
                // Same first-run rule as equipment, but reading TBConst row 3.
                string[] strs = GameEntry.DataTable.GetDataTable<TBConst>().GetDataRow(3).ConstValue.Split('|');
                for (int i = 0; i < strs.Length; i++)
                {
                    _WeaponIDs.Add(int.Parse(strs[i]));
                }
            }
        }

        public Dictionary<int, int> GetSceneDifficulities()
        {
            return _sceneDifficulities;
        }

        public int GetSceneLevel(int sceneID)
        {
            // A stage with no entry reports level 0, the same value the first-run default stores.
            if (_sceneDifficulities.ContainsKey(sceneID))
            {
                return _sceneDifficulities[sceneID];
            }
            return 0;
        }

        /// <summary>
        /// 设置关卡难度
        /// </summary>
        /// <param name="sceneID"></param>
        /// <param name="level"></param>
        public void AddSceneDifficulities(int sceneID, int level)
        {
            // Overwrites an existing level rather than keeping the highest one reached.
            if (_sceneDifficulities.ContainsKey(sceneID))
            {
                _sceneDifficulities[sceneID] = level;
            }
            else
            {
                _sceneDifficulities.Add(sceneID, level);
            }

            SerializeSceneIDList(); //存储local文件
        }

        private void SerializeSceneIDList()
        {

            GameEntry.Setting.SetString("Player.SceneID", JsonConvert.SerializeObject(_sceneDifficulities));
            GameEntry.Setting.Save();
        }

        private void DeserializeSceneIDList()
        {
            //反序列化
            string json = GameEntry.Setting.GetString("Player.SceneID", null);
            if (!string.IsNullOrEmpty(json))
            {
                _sceneDifficulities = JsonConvert.DeserializeObject<Dictionary<int, int>>(json);
            }
            else
            {
                //是开始的时候可以创建一个默认存档或者提取一个配置表中的关卡信息
                TBStageBase[] rows = GameEntry.DataTable.GetDataTable<TBStageBase>().GetAllDataRows();
                // Goes through AddSceneDifficulities, so every stage row starts at level 0 and the
                // map is written to the store on each row.
                for (int i = 0; i < rows.Length; i++)
                {
                    AddSceneDifficulities(rows[i].Id, 0);
                }
            }
        }

        public Dictionary<int, bool> GetAchievementList()
        {
            return _achievement;
        }
        public bool HasAchievementID(int id)
        {
            // Reports only whether the id is recorded. The stored bool is a separate flag, read
            // through GetAchievementList.
            return _achievement.ContainsKey(id);
        }

        /// <summary>
        /// 添加成就
        /// </summary>
        /// <param name="id"></param>
        /// <param name="IsGet"></param>
        public void AddAchievementID(int id, bool IsGet = false)
        {
            // Calling with the default IsGet = false on an existing id resets its flag to false.
            if (_achievement.ContainsKey(id))
            {
                _achievement[id] = IsGet;
            }
            else
            {
                _achievement.Add(id, IsGet);
            }

            SerializeAchievementID(); //存储local文件
        }

        private void SerializeAchievementID()
        {

            GameEntry.Setting.SetString("Player.AchieveIDs", JsonConvert.SerializeObject(_achievement));
            GameEntry.Setting.Save();
        }

        private void DeserializeAchievementID()
        {
            //反序列化
            string json = GameEntry.Setting.GetString("Player.AchieveIDs", null);
            // There is no first-run default, so achievements stay empty until one is added.
            if (!string.IsNullOrEmpty(json))
            {
                _achievement = JsonConvert.DeserializeObject<Dictionary<int, bool>>(json);
            }
        }

        public List<int> GetDropsList()
        {
            return _drops;
        }
        public bool HasDropsID(int id)
        {
            return _drops.Contains(id);
        }

        public void AddDropsID(int id)
        {
            if (!_drops.Contains(id))
            {
                _drops.Add(id);
            }
            // The list is written to the store even when the id was already present.
            SerializeDropsID();
        }

        private void SerializeDropsID()
        {
            GameEntry.Setting.SetString("Player.DropIDs", JsonConvert.SerializeObject(_drops));
            GameEntry.Setting.Save();
        }

        private void DeserializeDropsID()
        {
            //反序列化
            string json = GameEntry.Setting.GetString("Player.DropIDs", null);
            if (!string.IsNullOrEmpty(json))
            {
                _drops = JsonConvert.DeserializeObject<List<int>>(json);
            }
        }

        public float ReviveHP
        {
            get
            {
                // Defaults to 0 when never set.
                return GameEntry.Setting.GetFloat("Player.HP", 0);
            }
            set
            {
                GameEntry.Setting.SetFloat("Player.HP", value);
                GameEntry.Setting.Save();
            }
        }

        public int KillEnemies
        {
            get
            {
                return GameEntry.Setting.GetInt("Player.Enemy", 0);
            }
            set
            {
                GameEntry.Setting.SetInt("Player.Enemy", value);
                GameEntry.Setting.Save();
            }
        }



        /// <summary>
        /// Loads in this order: talents, roles, stages, achievements, equipment, weapons, drops.
        /// Role and stage loading write their defaults back on a first run. The stage, equipment
        /// and weapon defaults read data tables, so GameEntry.DataTable must be loaded before this
        /// call.
        /// </summary>
        public void Init()
        {
            DeserializeTalentsList();
            DeserializePlayerRoleList();
            DeserializeSceneIDList();
            DeserializeAchievementID();
            DeserializeEquipList();
            DeserializeWeaponList();
            DeserializeDropsID();
        }

        public void Shut()
        {

        }
    }

}
