/*
 * Runs one play session of a stage: the constructor reads the stage row, takes the difficulty's
 * segment of each '|'-separated field, sorts the stage's spawn rows into three spawn rulers and
 * builds the monster and player attributes. OnEnter subscribes to scene-load events, opens the HP
 * bar form, starts loading the scene and seeds a 3x3 tile grid. OnLoadSceneSuccess then finds the
 * tagged scene objects, adds the player, starts the rulers and queues one pool per drop item icon.
 * Update advances time and moves tiles along with the player. CleanUp and OnLeave tear all of this
 * down.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GameFramework;
using GameFramework.DataTable;
using UnityEngine.SceneManagement;
using UnityGameFramework.Runtime;
using GameFramework.Event;
using UnityEngine;
using Newtonsoft.Json;

namespace TelroDor
{
    public class Scene
    {
        public int SceneId { get; set; }
        public string SceneName { get; set; }

        /// <summary>
        /// Advanced by Update. The spawn rulers compare it with stage start and end times.
        /// </summary>
        public float GameTime { get; private set; }
        public float StartTime { get; private set; }

        /// <summary>
        /// Difficulty index copied from the game. It selects the segment of every '|'-separated
        /// stage field.
        /// </summary>
        public int HardIndex { get; private set; }

        Player _player;
        Transform _world;
        Transform _root;
        Camera _camera;
        Transform _pool;

        /// <summary>
        /// Static, so it is shared by every Scene instance. OnLoadSceneSuccess assigns it to the
        /// object named "Pool".
        /// </summary>
        static public GameObject Pool;

        float _accumTime;
        const float CHECKTIME = 1;

        /// <summary>
        /// Side length of one map tile in world units. Positions divided by it give tile
        /// coordinates.
        /// </summary>
        const float MAPSIZE = 10.24f;
        /// <summary>
        /// Tile coordinates of the grid centre that the nine tiles were last arranged around.
        /// </summary>
        int lastX = 0;
        int lastY = 0;

        TBStageBase _stageBaseRow;
        List<TBStageInfo> _stageInfoList;

        MonsterAttribute _monsterAttribute;
        PlayerAttribute _playerAttribute;

        MonsterSpawnRuler _monsterSpawnRuler;
        SwarmSpawnRuler _swarmSpawnRuler;
        ChomperSpawnRuler _chomperSpawnRuler;

        /// <summary>
        /// Drop item pools keyed by item row Id, filled asynchronously by OnLoadSuccessDropItem.
        /// </summary>
        Dictionary<int, SPool> _dropItemPools;

        int _expCount;

        private bool _canSpawn;

        SPool _ghostPool;

        Game _game;

        /// <summary>
        /// Keyed by prefab name rather than monster id, so monster ids that share a prefab share
        /// one pool.
        /// </summary>
        Dictionary<string, SPool> _monsterPools;
        GameFramework.Resource.LoadAssetCallbacks _loadAssetCallbacks;
        GameFramework.Resource.LoadAssetCallbacks _loadAssetCallbacksDropItem;

        /// <summary>
        /// XP drops (ItemClass "AddXP") go into _ExpdropItem and all other drops into
        /// _noExpdropItem. _allDropItem is only appended to and cleared here.
        /// </summary>
        List<DropItem> _noExpdropItem;
        List<DropItem> _ExpdropItem;
        List<DropItem> _allDropItem;

        /// <summary>
        /// The nine MapTile records of the 3x3 grid. _newTileList is a scratch list of uncovered
        /// coordinates used by LoopMap.
        /// </summary>
        List<MapTile> _mapTileList;
        List<MapTile> _newTileList;

        private int _hpBarUISerial;

        /// <summary>
        /// Timer token for the repeating ghost spawn, cancelled in CleanUp.
        /// </summary>
        private int _ghostTimer;

        public Transform GetPool()
        {
            return _pool;
        }

        public MonsterAttribute GetMonsterAttribute()
        {
            return _monsterAttribute;
        }

        public PlayerAttribute GetPlayerAttribute()
        {
            return _playerAttribute;
        }

        public Scene(int sceneId)
        {
            SceneId = sceneId;
            _stageInfoList = new List<TBStageInfo>();
            _game = (GameEntry.Procedure.CurrentProcedure as ProcedureMain).GetGame();
            HardIndex = _game.HardIndex;
            _stageBaseRow = GameEntry.DataTable.GetDataTable<TBStageBase>().GetDataRow(sceneId);
            // Picks this difficulty's stage id from the '|' list. With "a|b|c" and HardIndex 1, it
            // picks "b".
            string stageId = _stageBaseRow.LevelDesign.Split('|')[HardIndex];
            _monsterPools = new Dictionary<string, SPool>();
            _monsterSpawnRuler = new MonsterSpawnRuler(this);
            _swarmSpawnRuler = new SwarmSpawnRuler(this);
            _chomperSpawnRuler = new ChomperSpawnRuler(this);
            IDataTable<TBMonsterBase> monsterBases = GameEntry.DataTable.GetDataTable<TBMonsterBase>();
            foreach (var info in GameEntry.DataTable.GetDataTable<TBStageInfo>().GetAllDataRows())
            {
                // Target is parsed for every row before the stage check, so each row's Target must
                // be numeric.
                int target = int.Parse(info.Target);
                if (info.StageID == stageId)
                {
                    // Targets 1, 3 and 9 go to the monster ruler, 2 to the swarm ruler and 4 to
                    // the chomper ruler. Any other target is dropped.
                    if (target == 3 || target == 1 || target == 9)
                    {
                        _monsterSpawnRuler.AddStageInfo(info);
                    }
                    else if (target == 2)
                    {
                        _swarmSpawnRuler.AddStageInfo(info);
                    }
                    else if(target == 4)
                    {
                        _chomperSpawnRuler.AddStageInfo(info);
                    }
                }

            }
            // Same '|' per-difficulty layout as LevelDesign; the values are read with the invariant
            // culture, so a comma-decimal locale reads them the same.
            float mobMaxHp = float.Parse(_stageBaseRow.MobMaxHP.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float monsterDamage = float.Parse(_stageBaseRow.MobDamage.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float monsterArmor = float.Parse(_stageBaseRow.MobArmor.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float monsterSpeed = float.Parse(_stageBaseRow.MobMoveSpd.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float monsterResistKB = float.Parse(_stageBaseRow.ResistKnockBack.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float monsterResistCold = float.Parse(_stageBaseRow.ResistCold.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float monsterResistKill = float.Parse(_stageBaseRow.ResistKill.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float playerSpeed = float.Parse(_stageBaseRow.PlayerSpeed.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float playerHp = float.Parse(_stageBaseRow.MaxHP.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            float luck = float.Parse(_stageBaseRow.Luck.Split('|')[HardIndex], CultureInfo.InvariantCulture);
            _monsterAttribute = new MonsterAttribute();
            _monsterAttribute.MaxHp = mobMaxHp;
            _monsterAttribute.Damage = monsterDamage;
            _monsterAttribute.Armor = monsterArmor;
            _monsterAttribute.MoveSpeed = monsterSpeed;
            _monsterAttribute.ResistKnockBack = monsterResistKB;
            _monsterAttribute.ResistFreeze = monsterResistCold;
            _monsterAttribute.ResistKill = monsterResistKill;

            _playerAttribute = new PlayerAttribute();
            _playerAttribute.MoveSpeed = playerSpeed;
            _playerAttribute.MaxHp = playerHp;
            _playerAttribute.Luck = luck;

            // OnEnter loads the scene asset by this name.
            SceneName = "Test";
            _accumTime = 0;
            _dropItemPools = new Dictionary<int, SPool>();
            _loadAssetCallbacks = new GameFramework.Resource.LoadAssetCallbacks(OnLoadSuccess, OnLoadFailure);
            _loadAssetCallbacksDropItem = new GameFramework.Resource.LoadAssetCallbacks(OnLoadSuccessDropItem, OnLoadFailureDropItem);
            _expCount = 0;
            _noExpdropItem = new List<DropItem>();
            _ExpdropItem = new List<DropItem>();
            _allDropItem = new List<DropItem>();
            // Capacity 9 matches the 3x3 tile grid built in OnEnter.
            _mapTileList = new List<MapTile>(9);
            _newTileList = new List<MapTile>(9);
        }

        public Player GetPlayer()
        {
            return _player;
        }

        public Transform GetWorld()
        {
            return _world;
        }

        /// <summary>
        /// Undoes OnEnter: hides entities, unloads every loaded scene, removes the four handlers
        /// OnEnter subscribed and closes the HP bar form by its saved serial.
        /// </summary>
        public void OnLeave()
        {
            GameEntry.Entity.HideAllLoadingEntities();
            GameEntry.Entity.HideAllLoadedEntities();
            string[] sceneAssetNames = GameEntry.Scene.GetLoadedSceneAssetNames();
            for (int i = 0; i < sceneAssetNames.Length; i++)
            {
                GameEntry.Scene.UnloadScene(sceneAssetNames[i]);
            }


            GameEntry.Event.Unsubscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            GameEntry.Event.Unsubscribe(LoadSceneFailureEventArgs.EventId, OnLoadSceneFailure);
            GameEntry.Event.Unsubscribe(LoadSceneUpdateEventArgs.EventId, OnLoadSceneUpdate);
            GameEntry.Event.Unsubscribe(LoadSceneDependencyAssetEventArgs.EventId, OnLoadSceneDependencyAsset);
            GameEntry.UI.CloseUIForm(_hpBarUISerial);
        }

        /// <summary>
        /// Resolves the monster id to its prefab name. An unknown id reports false.
        /// </summary>
        public bool HasPool(int monsterId)
        {
            var monsterRow = GameEntry.DataTable.GetDataTable<TBMonsterBase>().GetDataRow(monsterId);
            if (monsterRow == null)
            {
                return false;
            }
            return _monsterPools.ContainsKey(monsterRow.Prefab);
        }

        /// <summary>
        /// Unknown ids are ignored. If the prefab already has a pool, the first pool is kept and
        /// the new one is not stored.
        /// </summary>
        public void AddPool(int monsterId, SPool pool)
        {
            var monsterRow = GameEntry.DataTable.GetDataTable<TBMonsterBase>().GetDataRow(monsterId);
            if (monsterRow == null)
            {
                return;
            }
            if (_monsterPools.ContainsKey(monsterRow.Prefab))
            {
                return;
            }
            _monsterPools.Add(monsterRow.Prefab, pool);
        }

        /// <summary>
        /// Returns null for an unknown id, or logs and returns null when no pool exists for the
        /// prefab.
        /// </summary>
        public GameObject GetGameObjectFromPool(int monsterId)
        {
            var monsterRow = GameEntry.DataTable.GetDataTable<TBMonsterBase>().GetDataRow(monsterId);
            if (monsterRow == null)
            {
                return null;
            }
            SPool sp;
            if (!_monsterPools.TryGetValue(monsterRow.Prefab, out sp))
            {
                Debug.LogError("Cannot Find Pool With Id = " + monsterId);
                return null;
            }
            return sp.Spawn();
        }

        /// <summary>
        /// Recycles the object into its prefab's pool. It does nothing for an unknown id and logs
        /// when no pool exists.
        /// </summary>
        public void ReturnGameObjectToPool(int monsterId, GameObject go)
        {
            var monsterRow = GameEntry.DataTable.GetDataTable<TBMonsterBase>().GetDataRow(monsterId);
            if (monsterRow == null)
            {
                return;
            }
            SPool sp;
            if (!_monsterPools.TryGetValue(monsterRow.Prefab, out sp))
            {
                Debug.LogError("Cannot Find Pool With Id = " + monsterId);
                return;
            }
            sp.Recycle(go);
        }




        /// <summary>
        /// Must be paired with OnLeave, which removes these subscriptions. LoadScene passes this
        /// Scene as user data.
        /// </summary>
        public void OnEnter()
        {
            GameEntry.Event.Subscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            GameEntry.Event.Subscribe(LoadSceneFailureEventArgs.EventId, OnLoadSceneFailure);
            GameEntry.Event.Subscribe(LoadSceneUpdateEventArgs.EventId, OnLoadSceneUpdate);
            GameEntry.Event.Subscribe(LoadSceneDependencyAssetEventArgs.EventId, OnLoadSceneDependencyAsset);
            GameEntry.Base.ResetNormalGameSpeed();

            
            // The serial is kept so OnLeave can close this form.
            _hpBarUISerial = GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("UIHpBar"),Constant.UIGroupNames.LowGroup);
            GameEntry.Scene.LoadScene(AssetUtility.GetSceneAsset(SceneName), this);
            
            NowGameData.Instance.Init();
            GameTime = 0;
            // The grid starts centred on tile (0,0). Its nine tiles are marked WillDelete, which
            // LoopMap treats as "free to reuse".
            lastX = 0;
            lastY = 0;
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    _mapTileList.Add(new MapTile() { X = i, Y = j, WillDelete = true });
                }
            }
        }

        /// <summary>
        /// Needs _camera, so it can only run after OnLoadSceneSuccess has found the main camera.
        /// </summary>
        public void AddPlayer()
        {
            int playerId = _game.PlayerId;
            _player = new Player(playerId, _playerAttribute);
            _player.Init(GetWorld(), _camera.transform);
            _player.LoadModel();

            int gold = Global.Instance.GetPlayerGold;
            string playerTalents = JsonConvert.SerializeObject(Global.Instance.GetTalents());
            // Reports entry with gold, player id, scene id, talents JSON, player attributes JSON
            // and difficulty.
            MelneTec.AdManager.Instance.SendEnterGameSceneEvent(gold, _game.PlayerId, SceneId,
                playerTalents, _player.PlayerAttributeToJson(), _game.HardIndex);
        }

        public Camera GetCamera()
        {
            return _camera;
        }

        /// <summary>
        /// The references must be found before AddPlayer, and AddPlayer must come before the
        /// rulers' Apply. Apply caches GetPlayer, GetWorld and GetPool, and the spawn code later
        /// reads the player's position.
        /// </summary>
        private void OnLoadSceneSuccess(object sender, GameEventArgs e)
        {
            _root = GameObject.FindGameObjectWithTag("SceneRoot").transform;
            _world = GameObject.FindGameObjectWithTag("World").transform;
            _pool = GameObject.FindGameObjectWithTag("Pool").transform;
            _camera = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
            // An object named "Camera" is switched off once the scene's own MainCamera is found.
            var launcherCamera = GameObject.Find("Camera");
            if (launcherCamera != null)
            {
                launcherCamera.SetActive(false);
            }
            Pool = GameObject.Find("Pool");
            AddPlayer();
            _monsterSpawnRuler.Apply();
            _swarmSpawnRuler.Apply();
            _chomperSpawnRuler.Apply();
            TBItemBase[] itemRows = GameEntry.DataTable.GetDataTable<TBItemBase>().GetAllDataRows();
            for (int i = 0; i < itemRows.Length; i++)
            {
                // Only items with a nonzero Itemseection get a pool. The row is passed as user
                // data so the callback can key the pool by its Id.
                if (itemRows[i].Itemseection != 0)
                {
                    GameEntry.Resource.LoadAsset(AssetUtility.GetSceneObjectAsset(itemRows[i].Icon), _loadAssetCallbacksDropItem, itemRows[i]);
                }
            }


            Game game = (GameEntry.Procedure.CurrentProcedure as ProcedureMain).GetGame();
            // If the game has no stored camera, the launcher camera found above is stored instead.
            // The stored camera is then turned off.
            if (game.MainCamera != null)
            {
                game.MainCamera.SetActive(false);
            }
            else
            {
                game.MainCamera = launcherCamera;
                game.MainCamera.SetActive(false);
            }       
        }

        public void RemovePlayer()
        {
            _player.Destroy();
            _player = null;
        }

        private void OnLoadSceneFailure(object sender, GameEventArgs e)
        {
        }

        private void OnLoadSceneUpdate(object sender, GameEventArgs e)
        {
        }

        private void OnLoadSceneDependencyAsset(object sender, GameEventArgs e)
        {
        }

        /// <summary>
        /// Only scaled time moves GameTime, so pausing the game scale also pauses spawn timing.
        /// </summary>
        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            GameTime += elapseSeconds;
            _accumTime += elapseSeconds;

            LoopMap();
        }

        /// <summary>
        /// Keeps nine tiles around the player's tile by reusing the tiles that fall out of range.
        /// Moving from tile (0,0) to (1,0) keeps the six tiles with X 0 and 1, and the three tiles
        /// with X -1 become X 2.
        /// </summary>
        private void LoopMap()
        {
            if (_player == null || !_player.IsLoaded || _player.IsDead)
            {
                return;
            }
            Vector3 playerPos = _player.GetRoot().position;
            // The cast truncates toward zero. x = 25 gives tile 2, and x = -5 gives tile 0.
            int newX = (int)(playerPos.x / MAPSIZE);
            int newY = (int)(playerPos.y / MAPSIZE);
            if (newX == lastX && newY == lastY)
            {
                return;
            }
            _newTileList.Clear();
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    // Tiles already covering a needed coordinate are kept. Missing coordinates are
                    // queued for a free tile.
                    var targetTile = _mapTileList.Find((MapTile v) => { return v.X == newX + i && v.Y == newY + j; });
                    if (targetTile == null)
                        _newTileList.Add(new MapTile() { X = newX + i, Y = newY + j, WillDelete = true });
                    else
                        targetTile.WillDelete = false;
                }
            }
            if (_newTileList.Count <= 0)
            {
                Debug.LogError("What's Fuck?");
                return;
            }
            for (int i = 0; i < _mapTileList.Count; i++)
            {
                MapTile tile = _mapTileList[i];
                // Each tile left marked as free takes the next missing coordinate. Kept tiles are
                // re-marked so the next move starts from the same state.
                if (tile.WillDelete)        //需要改变
                {
                    if (_newTileList.Count > 0)
                    {
                        MapTile newTile = _newTileList[0];
                        ChangeTile(tile, newTile);
                        _newTileList.Remove(newTile);
                    }
                }
                else
                {
                    tile.WillDelete = true;
                }
            }
            if (_newTileList.Count > 0)
            {
                Debug.LogError("What's Fuck? X2");
                return;
            }
            // The centre is recorded only after every missing coordinate has received a tile.
            lastX = newX;
            lastY = newY;
        }

        /// <summary>
        /// Moves the scene child named after the old coordinates and renames it for the new ones.
        /// For example, Map-1_0 becomes Map2_0 at (20.48, 0, 0). The MapTile record is updated even
        /// when no child is found.
        /// </summary>
        private void ChangeTile(MapTile oldTile, MapTile newTile)
        {
            string mapName = string.Format("Map{0}_{1}", oldTile.X, oldTile.Y);
            var go = _root.Find(mapName);
            if (go != null)
            {
                go.localPosition = new Vector3(newTile.X * MAPSIZE, newTile.Y * MAPSIZE, 0);
                go.name = string.Format("Map{0}_{1}", newTile.X, newTile.Y);
            }
            oldTile.X = newTile.X;
            oldTile.Y = newTile.Y;
            oldTile.WillDelete = true;
        }

        /// <summary>
        /// Relies on _ghostPool from OnLoadSuccess. It adds a fresh GhostSprite to each pooled
        /// object it spawns.
        /// </summary>
        private void SpawnGhost()
        {
            if (_player == null || !_player.IsLoaded || _player.IsDead)
            {
                return;
            }
            var go = _ghostPool.Spawn();
            go.transform.SetParent(_world);
            var ghost = go.AddComponent<GhostSprite>();
            ghost.activeTime = 0.6f;
            ghost.activeStart = 0.2f;
            ghost.alphaOriginal = 0.6f;
            ghost.alphaMultiplier = 0.8f;
            ghost.SetPool(_ghostPool);
            ghost.SetPlayer(_player.GetRoot());
            ghost.Init();
        }

        /// <summary>
        /// Acts only when no user data is passed. It creates the ghost pool and a timer that calls
        /// SpawnGhost every 0.2 seconds.
        /// </summary>
        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            if (userData == null)
            {
                _ghostPool = SimplePool.Instance.CreatePool(asset as GameObject, 5, 5, _pool);
                _ghostTimer = TimerManager.Instance.AddDeltaTimer(0.2f, 0, 0, delegate () { SpawnGhost(); });
            }
        }

        private void OnLoadFailure(string assetName, GameFramework.Resource.LoadResourceStatus status, string errorMessage, object userData)
        {
        }
        /// <summary>
        /// The pool is created before the user data check. Pools are keyed by item Id, so
        /// Dictionary.Add throws if the same Id loads twice.
        /// </summary>
        private void OnLoadSuccessDropItem(string assetName, object asset, float duration, object userData)
        {
            SPool sp = SimplePool.Instance.CreatePool(asset as GameObject, 1, 100, _pool);
            var dropItem = userData as TBItemBase;
            if (dropItem == null)
            {
                return;
            }
            _dropItemPools.Add(dropItem.Id, sp);
        }

        private void OnLoadFailureDropItem(string assetName, GameFramework.Resource.LoadResourceStatus status, string errorMessage, object userData)
        {
        }

        /// <summary>
        /// The rulers shut first because their Shut returns live monsters through
        /// ReturnGameObjectToPool, which needs _monsterPools before those pools are destroyed.
        /// RemovePlayer expects a player to exist.
        /// </summary>
        public void CleanUp()
        {
            _monsterSpawnRuler.Shut();
            _swarmSpawnRuler.Shut();
            _chomperSpawnRuler.Shut();

            foreach (var keyValue in _monsterPools)
            {
                keyValue.Value.Destroy();
            }
            _monsterPools.Clear();

            foreach (var item in _dropItemPools)
            {
                item.Value.Destroy();
            }

            _dropItemPools.Clear();

            TimerManager.Instance.CancelTimer(_ghostTimer);
            _allDropItem.Clear();
            _noExpdropItem.Clear();
            _ExpdropItem.Clear();
            SimplePool.Instance.ClearAllPool();
            RemovePlayer();
            _mapTileList.Clear();
            _newTileList.Clear();
        }

        /// <summary>
        /// Returns the live dictionary, not a copy.
        /// </summary>
        public Dictionary<int, SPool> GetDropItem()
        {
            return _dropItemPools;
        }

        public List<DropItem> GetNoExpDropItem()
        {
            return _noExpdropItem;
        }

        /// <summary>
        /// Builds a new list with non-XP drops first, then XP drops. Changing it does not affect
        /// the scene's lists.
        /// </summary>
        public List<DropItem> GetAllDropItem()
        {
            List<DropItem> items = new List<DropItem>();
            for (int i = 0; i < _noExpdropItem.Count; i++)
            {
                items.Add(_noExpdropItem[i]);
            }
            for (int i = 0; i < _ExpdropItem.Count; i++)
            {
                items.Add(_ExpdropItem[i]);
            }
            return items;
        }

        /// <summary>
        /// A duplicate is logged and not added to its list, but it is still appended to
        /// _allDropItem.
        /// </summary>
        public void AddDropItem(DropItem item)
        {
            if (item.ItemClass == "AddXP")
            {
                if (!_ExpdropItem.Contains(item))
                {
                    _ExpdropItem.Add(item);
                }
                else
                {
                    Debug.LogError("未加入");
                }
            }
            else
            {
                if (!_noExpdropItem.Contains(item))
                {
                    _noExpdropItem.Add(item);
                }
                else
                {
                    Debug.LogError("未加入");
                }
            }
            _allDropItem.Add(item);

            // Keeps at most 200 XP drops. On the 201st, the oldest's Count is added to the next
            // oldest (3 + 2 gives 5), the oldest stops following, returns to its Tid pool and is
            // removed from the list.
            if (_ExpdropItem.Count > 200)                            //吸收最老的物品
            {
                _ExpdropItem[1].Count += _ExpdropItem[0].Count;
                if (_ExpdropItem[0] != null && _ExpdropItem[0].gameObject != null)
                {
                    var script = _ExpdropItem[0].gameObject.GetOrAddComponent<FollowTaget>();  
                    if (script != null)
                    {
                        script.enabled = false;
 
                    }
                    _dropItemPools[_ExpdropItem[0].Tid].Recycle(_ExpdropItem[0].gameObject);
                    _ExpdropItem[0].enabled = false;
                }
                _ExpdropItem.RemoveAt(0);
            }
        }

        /// <summary>
        /// Looks in the XP list first and removes from at most one list. _allDropItem is left
        /// unchanged.
        /// </summary>
        public void RemoveDropItem(DropItem item)
        {

            if (_ExpdropItem.Contains(item))
            {
                _ExpdropItem.Remove(item);
                return;
            }

            if (_noExpdropItem.Contains(item))
            {
                _noExpdropItem.Remove(item);
                return;
            }

        }

    }
}
