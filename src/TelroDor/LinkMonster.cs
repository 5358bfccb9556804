/*
 * Links a monster GameObject to its Monster logic object. Init creates the Monster and hands it to
 * the sprite's VisibleCtrl, and FixedUpdate drives the Monster's update while the game is not
 * paused. Every three seconds, FixedUpdate also pulls a living non-boss monster that has strayed
 * more than 8 units from the player closer. Awake reads the game, scene and player root from the
 * current procedure, so the component must be created while ProcedureMain is current and a player
 * exists.
 */
using UnityEngine;

namespace TelroDor
{
    /// <summary>
    /// 连接怪物逻辑
    /// </summary>
    public class LinkMonster : MonoBehaviour
    {
        private Game _game;
        private Monster _monster;
        private SpriteRenderer _render;
        private Transform _transform;
        public float Hp;
        public float MaxHp;
        public float Damage;
        public float Knockback;
        public Monster GetMonster()
        {
            return _monster;
        }
        private void Awake()
        {
            ProcedureMain procedureMain = (ProcedureMain)GameEntry.Procedure.CurrentProcedure;
            _game = procedureMain.GetGame();
            _render = gameObject.GetComponentInChildren<SpriteRenderer>();
            _transform= gameObject.GetComponent<Transform>();
            playerTrans = _game.GetScene().GetPlayer().GetRoot();
        }


        public void Init(int tid, int stageInfoId, MonsterAttribute attribute, SpawnRuler ruler, Vector2 direction, int wave = 0)
        {
            _monster = new Monster(tid, stageInfoId, gameObject, attribute, ruler, direction, wave);
            if (_render != null)
            {
                // GetOrAddComponent reuses a VisibleCtrl already on the renderer object, so a
                // repeated Init points the existing component at the new Monster.
                _render.gameObject.GetOrAddComponent<VisibleCtrl>().Owner = _monster;
            }

            // Resets the leash timer so a newly initialised monster waits a full 3 s before its
            // first distance check.
            checkTime = 0;
        }
        private Transform playerTrans;
        float checkTime;
        private void FixedUpdate()
        {
            if (_game == null || _monster == null) return;
            if (_game.IsPause)
            {
                return;
            }
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so the Monster advances
            // by the physics interval.
            _monster.Update(Time.deltaTime); //执行monster生命周期
            checkTime += Time.fixedDeltaTime;
            if (_monster != null && !_monster.IsDead && checkTime > 3 && _monster.MonsterType != E_MONSTER_TYPE.E_MONSTER_TYPE_BOSS)
            {
                Vector3 offset = playerTrans.position - _transform.position;
                if (offset.magnitude > 8)
                {
                    // Keeps the same direction from the player but shrinks the distance to 70%: a
                    // monster 10 units away lands 7 units away. Setting autoSyncTransforms makes
                    // Physics2D pick up the moved transform.
                    _transform.position = playerTrans.position - offset * 0.7f;
                    Physics2D.autoSyncTransforms = true;
                }
                checkTime = 0;
            }


        }

        public void OnDestroy()
        {
            // With _monster null, FixedUpdate returns at its first check.
            _monster = null;
        }
    }
}
