/*
 * Spawns monsters in rings around the player on timers, one schedule per stage spawn row. Apply
 * caches scene references and starts loading each row's monster prefab. Each load callback creates
 * the prefab's shared pool if needed, opens a monster list under the row Id and starts a repeating
 * timer. On each tick, Spawn ends the schedule once GameTime reaches the row's End, skips while
 * the row is at MaxNum, and otherwise places Num monsters. RemoveMonster takes monsters off the
 * row's list so the count drops again.
 */
using GameFramework;
using GameFramework.DataTable;
using System;
using System.Collections.Generic;
using UnityGameFramework.Runtime;
using UnityEngine;
using DG.Tweening;

namespace TelroDor
{
    public class SceneObjectSpawnRuler : SpawnRuler
    {
        private GameFramework.Resource.LoadAssetCallbacks m_LoadAssetCallbacks;

        public SceneObjectSpawnRuler(Scene scene) : base(scene)
        {
            m_LoadAssetCallbacks = new GameFramework.Resource.LoadAssetCallbacks(OnLoadSuccess, OnLoadFailure);
        }

        /// <summary>
        /// Calls the base first so that _pool, _player, _world and _monsterAttribute are set before
        /// any callback or spawn uses them.
        /// </summary>
        public override void Apply()
        {
            base.Apply();
            var table = GameEntry.DataTable.GetDataTable<TBMonsterBase>();

            foreach (var item in _stageInfoList)
            {
                TBMonsterBase monster = table.GetDataRow(item.MobID);
                GameEntry.Resource.LoadAsset(AssetUtility.GetPlayerAsset(monster.Prefab), m_LoadAssetCallbacks, item);
            }
        }

        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            var info = userData as TBStageInfo;
            if (info == null)
            {
                return;
            }

            // Pool size 1 to 100. Rows that share a prefab reuse the first pool.
            if (!_scene.HasPool(info.MobID))
            {
                SPool sp = SimplePool.Instance.CreatePool(asset as GameObject, 1, 100, _pool);
                _scene.AddPool(info.MobID, sp);
            }


            List<Monster> monsters = new List<Monster>();
            // Keyed by row Id. Add throws if the same row loads twice.
            _monsterDict.Add(info.Id, monsters);
            // Start is offset by the GameTime at load completion, while Spawn compares End with
            // GameTime directly.
            float start = info.Start + _scene.GameTime;
            int token = TimerManager.Instance.AddTimer(info.Interval / 1000, 0,
                start, delegate ()
                {
                    Spawn(info);
                });
            _timers[info.Id] = token;
        }

        private void Spawn(TBStageInfo info)
        {
            if (_scene.GameTime >= info.End)
            {
                int token = _timers[info.Id];
                TimerManager.Instance.CancelTimer(token);
                _timers.Remove(info.Id);
                return;
            }

            // The cap is checked once per tick, so a batch can overshoot it. With 9 alive, MaxNum
            // 10 and Num 3, the row reaches 12.
            if (_monsterDict[info.Id].Count >= info.MaxNum)
            {
                return;
            }

            var playerPos = _player.GetRoot().position;
            for (int i = 0; i < info.Num; i++)
            {
                var go = _scene.GetGameObjectFromPool(info.MobID);
                if (go == null)
                {
                    continue;
                }
                go.transform.SetParent(_world);

                //方向自由
                float angle = GameFramework.Utility.Random.GetRandom(0, 360) * Mathf.Deg2Rad;
                // Angle is a random whole degree and distance a random integer between the
                // truncated range bounds. Angle 0 with distance 5 places the monster 5 units to
                // the player's left, at z 0.
                float dist = GameFramework.Utility.Random.GetRandom((int)info.RangeMin, (int)info.RangeMax);
                Vector3 pos = playerPos + new Vector3(-Mathf.Cos(angle) * dist, Mathf.Sin(angle) * dist, 0);

                go.transform.localPosition = pos;
                go.transform.localRotation = Quaternion.identity;
                go.transform.localScale = Vector3.one * info.Size;

                // The monster is tracked under its row Id so RemoveMonster can find its list
                // through StageInfoId.
                var script = go.GetOrAddComponent<LinkMonster>();
                if (script != null)
                {
                    script.Init(info.MobID, info.Id, _monsterAttribute, this, Vector2.zero, 0);
                    _monsterDict[info.Id].Add(script.GetMonster());

                }
            }
        }

        private void OnLoadFailure(string assetName, GameFramework.Resource.LoadResourceStatus status, string errorMessage, object userData)
        {
        }

        /// <summary>
        /// The base returns the object to its pool, then the monster leaves its row's list, which
        /// frees room under MaxNum.
        /// </summary>
        public override void RemoveMonster(Monster monster)
        {
            base.RemoveMonster(monster);
            if (monster != null)
            {
                int key = monster.StageInfoId;
                _monsterDict[key].Remove(monster);
            }
        }

        public override void Shut()
        {
            base.Shut();
        }
    }
}
