using System.Collections.Generic;
using UnityEngine;
using GameFramework.Resource;
using GameFramework;
using GameFramework.DataTable;

namespace TelroDor
{
    /// <summary>
    /// Spawns each stage row as a swarm: Num monsters side by side, placed RangeMin to RangeMax
    /// away from the player and all heading the same way across the player's position, so the
    /// swarm crosses the screen and keeps going.
    /// </summary>
    public class SwarmSpawnRuler : SpawnRuler
    {
        LoadAssetCallbacks _loadAssetCallbacks;
        Dictionary<int, WaveInfo> _waves;          //映射monsterinfoId to 当前波次

        /// <summary>
        /// Distance between neighbouring members of one swarm, across its heading.
        /// </summary>
        private const float SPACING = 0.6f;

        public SwarmSpawnRuler(Scene scene) : base(scene)
        {
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailure);
            _waves = new Dictionary<int, WaveInfo>();
        }

        public override void Apply()
        {
            base.Apply();

            IDataTable<TBMonsterBase> dt = GameEntry.DataTable.GetDataTable<TBMonsterBase>();
            foreach (TBStageInfo row in _stageInfoList)
            {
                TBMonsterBase mob = dt.GetDataRow(row.MobID);
                GameEntry.Resource.LoadAsset(AssetUtility.GetPlayerAsset(mob.Prefab), _loadAssetCallbacks, row);
            }
        }

        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            TBStageInfo info = userData as TBStageInfo;
            if (info == null)
                return;

            if (_scene.HasPool(info.MobID) == false)
            {
                SPool pool = SimplePool.Instance.CreatePool(asset as GameObject, 1, 100, _pool, false);
                _scene.AddPool(info.MobID, pool);
            }

            _monsterDict.Add(info.Id, new List<Monster>());
            _waves[info.Id] = new WaveInfo();
            float start = info.Start + _scene.GameTime;
            // 配置表中为毫秒，换算为秒
            int timer = TimerManager.Instance.AddTimer(info.Interval / 1000, 0, start, () =>
            {
                Spawn(info);
            });
            _timers[info.Id] = timer;
        }

        private void Spawn(TBStageInfo info)
        {
            if (_scene.GameTime >= info.End)
            {
                TimerManager.Instance.CancelTimer(_timers[info.Id]);
                _timers.Remove(info.Id);
                return;
            }

            if (UnityEngine.Random.Range(0f, 1f) > info.Chance) // 生成概率
            {
                return;
            }

            if (_monsterDict[info.Id].Count >= info.MaxNum) // 当前阶段生成的个数超过阵上限
            {
                return;
            }

            // One heading for the whole swarm; the swarm starts on the opposite side of the player
            // so its path runs across the player's position.
            float angle = Utility.Random.GetRandom(0, 360) * Mathf.Deg2Rad;
            Vector2 direction = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
            Vector2 side = new Vector2(-direction.y, direction.x);
            var radius = Utility.Random.GetRandom((int)info.RangeMin, (int)info.RangeMax);
            Vector3 center = _player.GetRoot().position - (Vector3)(direction * radius);

            WaveInfo wave = _waves[info.Id];
            wave.Wave++;
            wave.direction = direction;

            for (int i = 0; i < info.Num; i++)
            {
                GameObject m = _scene.GetGameObjectFromPool(info.MobID);
                if (m == null)
                {
                    continue;
                }

                m.transform.SetParent(_world);
                // Members stand in a line across the heading, centred on the swarm's centre.
                float offset = (i - (info.Num - 1) * 0.5f) * SPACING;
                m.transform.localPosition = center + (Vector3)(side * offset);
                m.transform.localRotation = Quaternion.identity;
                m.transform.localScale = Vector3.one * info.Size;
                LinkMonster lm = m.GetOrAddComponent<LinkMonster>();
                if (lm != null)
                {
                    lm.Init(info.MobID, info.Id, _monsterAttribute, this, wave.direction, wave.Wave);
                    _monsterDict[info.Id].Add(lm.GetMonster());
                }
            }
        }

        private void OnLoadFailure(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
        }

        public override void RemoveMonster(Monster monster)
        {
            base.RemoveMonster(monster);
            if (monster != null)
            {
                _monsterDict[monster.StageInfoId].Remove(monster);
            }
        }

        public override void Shut()
        {
            base.Shut();
            _waves.Clear();
        }
    }
}
