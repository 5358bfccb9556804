/*
 * Base for the spawn rulers. It holds the stage rows given by Scene (duplicates ignored), scene
 * references cached by Apply, spawn timers by row Id and live monsters by row Id. Shut cancels
 * every timer and returns each tracked monster to its pool.
 */
using GameFramework;
using GameFramework.DataTable;
using System;
using System.Collections.Generic;
using UnityGameFramework.Runtime;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

namespace TelroDor
{
    public class SpawnRuler
    {
        protected Scene _scene;
        protected Transform _pool;
        protected Player _player;
        protected Transform _world;

        protected List<TBStageInfo> _stageInfoList;

        protected MonsterAttribute _monsterAttribute;

        /// <summary>
        /// Filled by subclasses. Shut cancels every token stored here.
        /// </summary>
        protected Dictionary<int, int> _timers;           //映射monsterinfoId to timerId
        protected Dictionary<int, List<Monster>> _monsterDict;

        public SpawnRuler(Scene scene)
        {
            _scene = scene;
            _stageInfoList = new List<TBStageInfo>();
            _timers = new Dictionary<int, int>();
            _monsterDict = new Dictionary<int, List<Monster>>();
        }

        public void AddStageInfo(TBStageInfo info)
        {
            if (_stageInfoList.Contains(info))
            {
                return;
            }
            _stageInfoList.Add(info);
        }

        public virtual void RemoveMonster(Monster monster)
        {
            DestroyOnly(monster);
        }

        /// <summary>
        /// Removes the LinkMonster component, then hands the object to the scene pool keyed by the
        /// monster's Tid. Null is ignored.
        /// </summary>
        protected void DestroyOnly(Monster monster)
        {
            if(monster == null)
            {
                return;
            }
            var script = monster.GetRoot().gameObject.GetComponent<LinkMonster>();
            GameObject.Destroy(script);
            var go = monster.GetRoot().gameObject;
            _scene.ReturnGameObjectToPool(monster.Tid, go);
        }

        /// <summary>
        /// Reads the scene's current player, so it must run after Scene.AddPlayer.
        /// </summary>
        public virtual void Apply()
        {
            _pool = _scene.GetPool();
            _player = _scene.GetPlayer();
            _world = _scene.GetWorld();
            _monsterAttribute = _scene.GetMonsterAttribute();
        }

        /// <summary>
        /// Monsters are returned to pools through the scene, so this must run while the scene's
        /// monster pools still exist.
        /// </summary>
        public virtual void Shut()
        {
            foreach (var kv in _timers)
            {
                TimerManager.Instance.CancelTimer(kv.Value);
            }
            _timers.Clear();

            foreach (var kv in _monsterDict)
            {
                foreach (var v in kv.Value)
                {
                    DestroyOnly(v);
                }
                kv.Value.Clear();
            }
            _monsterDict.Clear();
        }
    }

}
