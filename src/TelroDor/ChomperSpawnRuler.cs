/*
 * Schedules ring-shaped monster waves around the player, one wave per stage-info row, and kills
 * every monster of a row after that row's lifetime. Apply sets up a monster list and a timer for
 * each row in the inherited _stageInfoList. Each timer calls Spawn, which places info.Num monsters
 * evenly on a circle of radius RangeMin around the player and schedules AllDeath for that row.
 * RemoveMonster keeps the per-row lists in step, using the monster's StageInfoId as the key.
 */
using System.Collections.Generic;
using UnityEngine;
using GameFramework.Resource;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Entity;

namespace TelroDor
{
    public class ChomperSpawnRuler : SpawnRuler
    {
        /// <summary>
        /// Center of the most recent ring, read through GetCenter; it stays at its default until
        /// the first Spawn runs.
        /// </summary>
        private Vector3 _center;
        public ChomperSpawnRuler(Scene scene) : base(scene)
        { }

        public override void Apply()
        {
            base.Apply();
            foreach (TBStageInfo row in _stageInfoList)
            {
                List<Monster> monsterList = new List<Monster>();
                // One list per stage row Id; Spawn, AllDeath and RemoveMonster all look it up by
                // the same Id.
                _monsterDict.Add(row.Id, monsterList);
                // row.Start counts from the moment Apply runs, so it is shifted by the scene's
                // current game time.
                float start = row.Start + _scene.GameTime;
                int timer = TimerManager.Instance.AddTimer(row.Interval, 1, start, () =>
                    {
                        Spawn(row);
                    });
                _timers[row.Id] = timer;
            }

        }

        public Vector3 GetCenter()
        {
            return _center;
        }
        /// <summary>
        /// Kills every live monster registered for this row; a row Id with no list is ignored.
        /// </summary>
        void AllDeath(TBStageInfo info)
        {
            if (_monsterDict.TryGetValue(info.Id, out List<Monster> list))
            {
                foreach (var a in list)
                {
                    if (a != null)
                    {
                        a.Death(false);
                    }
                }
            }

        }

        private void Spawn(TBStageInfo info)
        {
            // Scheduled before the wave is placed, passing info.Lifetime in the position where
            // Apply passes its start time, so that AllDeath later clears this row.
            TimerManager.Instance.AddTimer(float.MaxValue, 1, info.Lifetime, () =>
            {
                AllDeath(info);
            });

            // The player's position is taken once, so the whole ring is centred on where the
            // player stood when the wave began.
            Vector3 center = _player.GetRoot().position;
            _center = center;
            // Angles are spread evenly around the circle. For example, Num 6 gives 60 degrees
            // apart.
            float splitAngle = 360f / info.Num;
            float radius = info.RangeMin;
            for (int i = 0; i < info.Num; i++)
            {
                GameObject monster = _scene.GetGameObjectFromPool(info.MobID);
                // An empty pool skips that slot only, so a wave can hold fewer than Num monsters.
                if (monster == null)
                {
                    continue;
                }
                monster.transform.SetParent(_world);
                float angle = i * splitAngle * Mathf.Deg2Rad;
                // The x term is negated, so angle 0 sits to the left of the center. With Num 4 and
                // radius 2, the offsets are (-2,0), (0,2), (2,0) and (0,-2).
                Vector3 pos = center + new Vector3(-Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, 0);
                monster.transform.localPosition = pos;
                monster.transform.localRotation = Quaternion.identity;
                monster.transform.localScale = Vector3.one * info.Size;
                // 简单添加
                LinkMonster lm = monster.GetOrAddComponent<LinkMonster>();
                if (lm != null)
                {
                    lm.Init(info.MobID, info.Id, _monsterAttribute, this, Vector2.zero, 0);
                    // The monster is registered under the row Id so that AllDeath for this row can
                    // reach it.
                    _monsterDict[info.Id].Add(lm.GetMonster());
                }
            }
        }

        public override void RemoveMonster(Monster monster)
        {
            base.RemoveMonster(monster);
            if (monster != null)
            {
                int matchId = monster.StageInfoId;
                // The monster's StageInfoId picks the list it was added to in Spawn.
                _monsterDict[matchId].Remove(monster);
            }
        }

        public override void Shut()
        {
            base.Shut();
        }


    }
}
