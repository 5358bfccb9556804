/*
 * Spawns monsters at random spots around the player on a repeating timer for each stage-info row,
 * once that row's prefab has loaded. Apply requests each row's monster prefab asynchronously and
 * passes the row as userData. OnLoadSuccess creates a pool keyed by MobID if the scene has none,
 * creates the row's monster list and starts the repeating Spawn timer. Each Spawn either stops the
 * row's timer once game time reaches End, or applies a chance roll and a cap before placing up to
 * Num monsters. RemoveMonster removes dead monsters from the list keyed by their StageInfoId.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameFramework.Resource;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Entity;

namespace TelroDor
{
    public class MonsterSpawnRuler : SpawnRuler
    {
        LoadAssetCallbacks _loadAssetCallbacks;
        public MonsterSpawnRuler(Scene scene) : base(scene)
        {
            // One callback pair serves every prefab load; the stage row travels as userData, so
            // the callbacks can tell the loads apart.
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailure);
        }

        public override void Apply()
        {
            base.Apply();

            IDataTable<TBMonsterBase> dt = GameEntry.DataTable.GetDataTable<TBMonsterBase>();
            foreach (TBStageInfo row in _stageInfoList)
            {
                // The monster base row is looked up by the stage row's MobID, and its Prefab name
                // is resolved through AssetUtility.GetPlayerAsset.
                TBMonsterBase mob = dt.GetDataRow(row.MobID);
                GameEntry.Resource.LoadAsset(AssetUtility.GetPlayerAsset(mob.Prefab), _loadAssetCallbacks, row);
            }
        }


        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            TBStageInfo info = userData as TBStageInfo;
            if (info == null)
                return;

            // Pools are keyed by MobID, so rows that share a monster type reuse the first pool
            // created.
            if (_scene.HasPool(info.MobID) == false)
            {
                SPool pool = SimplePool.Instance.CreatePool(asset as GameObject, 1, 100, _pool, false);
                _scene.AddPool(info.MobID, pool);
            }

            List<Monster> monsterList = new List<Monster>();
            // A row gets its list and timer only here, so a row whose load fails has neither and
            // never spawns.
            _monsterDict.Add(info.Id, monsterList);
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
            // When game time reaches info.End, the row's timer is cancelled and removed from
            // _timers, and nothing further spawns for it.
            if (_scene.GameTime >= info.End)
            {
                int timerId = _timers[info.Id];
                TimerManager.Instance.CancelTimer(timerId);
                _timers.Remove(info.Id);
                return;
            }

            // Random.Range(0f, 1f) can return 1, so Chance 1 always passes. With Chance 0.3, a
            // roll of 0.5 skips this tick.
            if (UnityEngine.Random.Range(0f, 1f) > info.Chance) // 生成概率
            {
                return;
            }

            // The cap is checked once before the batch. A row at 9 of MaxNum 10 with Num 5 can
            // therefore reach 14.
            if (_monsterDict[info.Id].Count >= info.MaxNum) // 当前阶段生成的个数超过阵上限
            {
                return;
            }

            // The player's position is read once and shared by the whole batch.
            var playerPos = _player.GetRoot().position;
            for (int i = 0; i < info.Num; i++)
            {
                GameObject m = _scene.GetGameObjectFromPool(info.MobID);
                if (m == null)
                {
                    continue;
                }

                m.transform.SetParent(_world);
                // The angle is drawn in whole degrees, then converted to radians.
                float angle = GameFramework.Utility.Random.GetRandom(0, 360) * Mathf.Deg2Rad;
                // RangeMin and RangeMax are truncated to int before the draw, so radii are whole
                // units. For example, 2.7 becomes 2.
                var radius = GameFramework.Utility.Random.GetRandom((int)info.RangeMin, (int)info.RangeMax);
                // Same mapping as the ring spawner: angle 0 places the monster to the left of the
                // player, and 90 places it above.
                var pos = playerPos + new Vector3(-Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0);
                m.transform.localPosition = pos;
                m.transform.localRotation = Quaternion.identity;
                m.transform.localScale = Vector3.one * info.Size;
                // 简单添加
                LinkMonster lm = m.GetOrAddComponent<LinkMonster>();
                if (lm != null)
                {
                    lm.Init(info.MobID, info.Id, _monsterAttribute, this, Vector2.zero, 0);
                    // Registered under the row Id so the MaxNum check and RemoveMonster can see
                    // it.
                    _monsterDict[info.Id].Add(lm.GetMonster());
                }
            }
        }

        private void OnLoadFailure(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            // A failed load only logs. That row gets no pool, list or timer.
            Debug.LogError("加载失败+" + assetName);
        }



        public override void RemoveMonster(Monster monster)
        {
            base.RemoveMonster(monster);
            if (monster != null)
            {
                int matchId = monster.StageInfoId;
                // The list is found through the StageInfoId that LinkMonster.Init received in
                // Spawn.
                _monsterDict[matchId].Remove(monster);
            }
        }

        public override void Shut()
        {
            base.Shut();
        }
    }
}
