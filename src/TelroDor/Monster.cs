/*
 * Represents one enemy in a stage. It loads base stats from the TBMonsterBase row for its Tid and
 * combines them with a per-stage MonsterAttribute and the player's Curse and Luck each time a stat
 * is read. Update runs every frame: it handles freezing, picks a heading based on the kind of
 * SpawnRuler that created the monster, and moves the Rigidbody2D that way. OnHit subtracts damage
 * and either plays a white flash or calls Death. Death runs a dissolve shader tween, may spawn a
 * drop, and ends in Destroy, which unregisters the monster from its ruler; all shader effects
 * share one MaterialPropertyBlock. MonsterType 9 never moves, ignores knockback and is destroyed
 * at once on death.
 */
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using GameFramework.Event;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace TelroDor
{
    public class Monster
    {
        public int StageInfoId { get; private set; }

        public int Tid { get; private set; }

        public int Level
        {
            // Level is read straight from the base attribute and is not combined with the stage
            // attribute.
            get { return _attribute.Level; }
        }

        /// <summary>
        /// Set by InitAttribute and lowered by OnHit; it is never clamped to MaxHp here.
        /// </summary>
        public float Hp { get; set; }

        public float MaxHp
        {
            // Recomputed on every read, so a later change to the player's Curse changes MaxHp
            // without rescaling the current Hp.
            get { return CalculateCursed(nameof(MaxHp)); }
        }

        public float MoveSpeed
        {
            // Returns the value cached in InitAttribute, unlike MaxMoveSpeed, which is recomputed
            // on each read.
            get { return _moveSpeed; }
        }

        public float MaxMoveSpeed
        {
            get { return CalculateCursed(nameof(MaxMoveSpeed)); }
        }

        public float Damage
        {
            // Damage is base × stage value, with no Curse factor.
            get { return CalculateScaled(nameof(Damage)); }
        }

        public float Armor
        {
            get { return CalculateAdded(nameof(Armor)); }
        }

        // 冻结抵抗
        public float ResistFreeze
        {
            // The resistances ignore the stage attribute and are computed as 1 + Luck − base
            // value, so a larger table value gives a smaller result.
            get { return CalculateResistance(nameof(ResistFreeze)); }
        }

        // 击退抵抗
        public float ResistKnockBack
        {
            get { return CalculateResistance(nameof(ResistKnockBack)); }
        }

        // 减益效果抵抗
        public float ResistDebuff
        {
            get { return CalculateResistance(nameof(ResistDebuff)); }
        }

        // 击杀抵抗
        public float ResistKill
        {
            // Unlike the other resistances, ResistKill adds the stage value to the base value.
            get { return CalculateAdded(nameof(ResistKill)); }
        }

        public int IsFly
        {
            get { return _attribute.isFly; }           
        }

        /* 额外属性 */

        public bool IsDead { get; private set; }
        /// <summary>
        /// Parsed from the stage row's Target. Type 9 stays in place, and boss or type 4 monsters
        /// get a heavy rigidbody.
        /// </summary>
        public int MonsterType { get; set; }
        //冻结时间
        private float _frozenTime;

        public float FrozenTime
        {
            get { return _frozenTime; }
            set
            {
                _frozenTime = value;
                // Every assignment reapplies these visuals, including each per-frame decrement in
                // Update.
                if (_animator != null)
                {
                    // Freezing stops the animation, zeroes the velocity and tints the sprite blue.
                    // Unfreezing restores speed 1 (type 9 stays paused) and white. None of this
                    // happens when there is no Animator.
                    _animator.speed = _frozenTime <= 0 && MonsterType != 9 ? 1 : 0;
                    _rigidbody.velocity = Vector2.zero;
                    _render.color = _frozenTime <= 0 ? Color.white : Color.blue;
                }
            }
        }

        public int Wave { get; set; }

        private float _moveSpeed;

        /// <summary>
        /// Owned by this monster and filled from TBMonsterBase in InitAttribute; Destroy sets it to
        /// null.
        /// </summary>
        protected MonsterAttribute _attribute;
        /// <summary>
        /// Passed in by the caller and used as a multiplier or addend for most stats; Destroy sets
        /// it to null.
        /// </summary>
        protected MonsterAttribute _stageAttribute;
        protected GameObject _gameObject;
        protected Animator _animator;
        /// <summary>
        /// Increases by the elapsed time on every Update while alive, even when the player is
        /// missing or dead.
        /// </summary>
        protected float _accumTime;
        private const float SEARCHTIME = 1.0f;
        protected Vector2 _direction;                   // 朝向
        protected Player _player;
        protected SpriteRenderer _render;               // 用于设置shader
        /// <summary>
        /// Shared by the hit flash, the death dissolve and Destroy, so each read-modify-write
        /// starts from the renderer's current block.
        /// </summary>
        protected MaterialPropertyBlock _block;
        protected CircleCollider2D _collider;
        protected Rigidbody2D _rigidbody;
        protected Transform _hpPoint;
         protected SpawnRuler _spawnRuler;
        private Scene _scene;

        /// <summary>
        /// Order matters here. MonsterType must be known before the animator is set up and before
        /// the mass override. InitAttribute runs before _player is assigned, so the initial Hp and
        /// _moveSpeed are computed with a Curse of 1.
        /// </summary>
        public Monster(int tid, int stageInfoId, GameObject go, MonsterAttribute attribute, SpawnRuler ruler, Vector2 direction, int wave = 0)
        {
            _attribute = new MonsterAttribute();
            _stageAttribute = attribute;
            _direction = direction;
            Wave = wave;
            Tid = tid;
            StageInfoId = stageInfoId;
            _gameObject = go;
            _spawnRuler = ruler;
            // 分类
            var dataRow = GameEntry.DataTable.GetDataTable<TBStageInfo>().GetDataRow(StageInfoId);
            // Throws if Target is not an integer string.
            MonsterType = int.Parse(dataRow.Target);

            _animator = go.GetComponentInChildren<Animator>();
            if (_animator != null)
            {
                _animator.Play("Walk", 0, 0);
                _animator.speed = MonsterType == 9 ? 0 : 1;
            }

            _render = go.GetComponentInChildren<SpriteRenderer>();
            _block = new MaterialPropertyBlock();
            _collider = go.GetComponent<CircleCollider2D>();
            _rigidbody = go.GetComponent<Rigidbody2D>();
            // Death turns the collider off, and the constructor always switches it back on.
            _collider.enabled = true;
            _hpPoint = _gameObject.transform.Find("HpPoint");
            if (_spawnRuler is SwarmSpawnRuler)
            {
                _rigidbody.mass = 2f;
            }
            else
            {
                _rigidbody.mass = 1f;
            }
            var procedure = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure);
            _scene = procedure.GetGame().GetScene();
            InitAttribute();
            // Setting FrozenTime to 0 applies the unfrozen state: animator speed, zero velocity
            // and white tint.
            FrozenTime = 0;

            // Overrides the mass of 1 or 2 chosen from the spawn ruler above.
            if (MonsterType == E_MONSTER_TYPE.E_MONSTER_TYPE_BOSS || MonsterType == 4)
            {
                _rigidbody.mass = 15f;
            }

            _player = procedure.GetGame().GetScene().GetPlayer();
            if (_rigidbody != null)
                _rigidbody.sleepMode = RigidbodySleepMode2D.StartAsleep;

        }

        public Transform GetRoot()
        {
            return _gameObject.transform;
        }

        private void InitAttribute()
        {
            var row = GameEntry.DataTable.GetDataTable<TBMonsterBase>().GetDataRow(Tid);
            _attribute.Level = row.Level;
            _attribute.MaxHp = row.MaxHP;                                   // 生命上限 
            _attribute.MaxMoveSpeed = row.MaxSpd;                           // 速度上限
            _attribute.MoveSpeed = row.MoveSpd;                             // 速度
            _attribute.Damage = row.BaseDamage;                             // 攻击基础伤害
            _attribute.Armor = row.Armor;                                   // 护甲
            _attribute.ResistFreeze = row.ResistCold;                       // 冻结抵抗
            _attribute.ResistKnockBack = row.ResistKnockBack;               // 击退抵抗
            _attribute.ResistDebuff = row.ResistDebuff;                     // 减益效果抵抗
            _attribute.ResistKill = row.ResistKill;                          // 击杀抵抗
            // When HpScale is non-zero, Hp is MaxHp times the ceiling of GameTime / 60. For
            // example, a quotient of 2.5 gives three times MaxHp.
            Hp = row.HpScale == 0 ? MaxHp : MaxHp * Mathf.CeilToInt(_scene.GameTime / 60);             // 生命
            // Cached once; later Curse changes do not alter MoveSpeed.
            _moveSpeed = CalculateCursed(nameof(MoveSpeed));                                // 速度
        }

        public void SetRigidbodySleep(bool isSleep)
        {
            // Without a Rigidbody2D the call does nothing.
            if (_rigidbody != null)
            {
                if (isSleep)
                {
                    _rigidbody.Sleep();
                }
                else
                {
                    _rigidbody.WakeUp();
                }
            }
        }

        public void Update(float elapseSeconds)
        {
            if (IsDead)
                return;
            _accumTime += elapseSeconds;
            if (_player == null || _player.IsDead)
                return;

            // While the player's frozenProp is set, FrozenTime is reset to 0.1 every frame, so the
            // freeze lasts until about 0.1 s after the prop clears.
            if (_player.frozenProp)
                 FrozenTime = .1f;

            if (FrozenTime > 0)
            {
                // 冻结
                FrozenTime -= elapseSeconds;
                // A frozen frame returns before Move, so the knockback countdown in Move also
                // pauses.
                return;
            }

            // 奖励怪
            if (MonsterType == 9)
            {
                // Type 9 never changes position, although it can still be hit and frozen.
                return;
            }

            // The heading depends on the ruler type: a MonsterSpawnRuler chases the player, and a
            // ChomperSpawnRuler heads for the ruler's center.
            if (_spawnRuler is MonsterSpawnRuler)
            {
                if (_player.GetRoot() == null || GetRoot() == null)
                {
                    return;
                }
                // Left unnormalized; Move normalizes it.
                _direction = _player.GetRoot().position - GetRoot().position;
            }
            else if(_spawnRuler is SwarmSpawnRuler)
            {
            }
            else if (_spawnRuler is ChomperSpawnRuler)
            {
                if (GetRoot() == null)
                {
                    return;
                }
                var center = (_spawnRuler as ChomperSpawnRuler).GetCenter();
                _direction = (center - GetRoot().transform.position);
            }
            // With a SwarmSpawnRuler or any other ruler type, _direction keeps its previous value,
            // starting with the constructor's direction.
            Move(_direction, elapseSeconds);

        }

        /// <summary>
        /// Returns base × Curse × stage value. For example, MaxHp 100 with Curse 1.2 and a stage
        /// value of 1.5 gives 180. A null stage attribute makes the result 0.
        /// </summary>
        private float CalculateCursed(string propertyName)
        {
            GetPropertyValue(_attribute, propertyName, out var value);
            GetPropertyValue(_stageAttribute, propertyName, out var stageValue);
            // Curse defaults to 1 while no player is known, as during the constructor's
            // InitAttribute call.
            float curse = 1f;
            if (_player != null)
            {
                curse = _player.GetAttributeFieldValue("Curse");
            }
            return value * curse * stageValue;
        }

        /// <summary>
        /// For example, Damage 10 with a stage value of 1.5 gives 15.
        /// </summary>
        private float CalculateScaled(string propertyName)
        {
            GetPropertyValue(_attribute, propertyName, out var value);
            GetPropertyValue(_stageAttribute, propertyName, out var stageValue);
            return value * stageValue;
        }

        /// <summary>
        /// For example, Armor 5 plus a stage value of 2 gives 7.
        /// </summary>
        private float CalculateAdded(string propertyName)
        {
            GetPropertyValue(_attribute, propertyName, out var value);
            GetPropertyValue(_stageAttribute, propertyName, out var stageValue);
            return value + stageValue;
        }

        /// <summary>
        /// Returns 1 + Luck − base value. For example, Luck 0.1 and a base value of 0.3 give 0.8.
        /// With no player, Luck counts as 1.
        /// </summary>
        private float CalculateResistance(string propertyName)
        {
            GetPropertyValue(_attribute, propertyName, out var value);
            float luck = 1f;
            if (_player != null)
            {
                luck = _player.GetAttributeFieldValue("Luck");
            }
            return 1.0f + luck - value;
        }

        /// <summary>
        /// A null attribute yields 0 instead of throwing, so after Destroy the computed stats read
        /// 0.
        /// </summary>
        private bool GetPropertyValue(MonsterAttribute attribute, string propertyName, out float value)
        {
            if (attribute == null)
            {
                value = 0;
                return false;
            }
            value = attribute.GetValue(propertyName);
            return true;
        }

        private void SetPropertyValue(MonsterAttribute attribute, string propertyName, float value)
        {
            if (attribute == null)
            {
                return;
            }
            attribute.SetValue(propertyName, value);
        }

        public void Move(Vector2 dir, float elapseSeconds)
        {
            // After KnockBack, movement is skipped until 0.08 s of Update time has passed, so the
            // applied force is not overwritten by MovePosition.
            if (knockBackTime > 0)
            {
                knockBackTime -= elapseSeconds;
                return;
            }
            var transform = _gameObject.transform;
            // The step uses Time.deltaTime, not elapseSeconds, so the distance follows Unity's
            // frame time.
            var delta = (Vector3)(dir.normalized * Time.deltaTime * MoveSpeed);
            if (_rigidbody != null)
            {
                var target = transform.position + delta;
                _rigidbody.MovePosition(target);
            }

            // The sprite faces right only for a positive x heading; a zero x heading counts as
            // left. The magnitude comes from the y scale, so the scale stays uniform.
            int flipx = dir.x > 0 ? 1 : -1;
            float scaleY = transform.localScale.y;
            transform.localScale = new Vector3(scaleY * flipx, scaleY, scaleY);
        }

        public void Death(bool isKilled = true)
        {
            IsDead = true;
            // Clears any freeze so the animator speed, velocity and tint are restored before the
            // death effect.
            FrozenTime = 0;
            if (MonsterType != 9)
            {
                if (_render != null)
                {
                    // 死亡动画
                    _render.GetPropertyBlock(_block);
                    _block.SetFloat("_DeathEffectEnabled", 1f);
                    _block.SetFloat("_DissolveProgress", 0f);
                    _render.SetPropertyBlock(_block);
                    float progress = 0;
                    // Drives _DissolveProgress from 0 to 1 over 0.4 s.
                    TweenerCore<float, float, FloatOptions> tweener = DOTween.To(() => progress, (v) =>
            {
                progress = v;
                if (_render != null && IsDead)
                {
                    _render.GetPropertyBlock(_block);
                    _block.SetFloat("_DissolveProgress", v);
                    _render.SetPropertyBlock(_block);
                }
            }, 1, 0.4f);

                    // completed 自动kill
                    tweener.OnComplete(() =>
            {
                // Marks the tween for automatic cleanup now that it has completed.
                tweener.SetAutoKill(true);
                if (_render != null && IsDead)
                {
                    _render.GetPropertyBlock(_block);
                    _block.SetFloat("_DeathEffectEnabled", 0f);
                    _block.SetFloat("_DissolveProgress", 0f);
                    _render.SetPropertyBlock(_block);
                }
                // The monster is unregistered only after the dissolve finishes.
                Destroy();
            });

                    // 生成掉落物
                    if (isKilled)
                    {
                        // Drops are created on this path only when a renderer exists and the death
                        // counts as a kill.
                        DropItemFactory.CreateDropItem(StageInfoId, _gameObject.transform.position);
                    }
                }

                if (_collider != null)
                    _collider.enabled = false;
                // Only monsters that are not type 9 fire this event.
                GameEntry.Event.Fire(this, MonsterDeathEvent.Create());
            }
            else
            {
                // 生成掉落物
                if (isKilled)
                {
                    DropItemFactory.CreateDropItem(StageInfoId, _gameObject.transform.position);
                }
                // Type 9 skips the dissolve and unregisters at once.
                Destroy();
            }

            // Counts kills of this specific Tid, including type 9 ones.
            if (isKilled && Tid == 10107)
            {
                NowGameData.Instance.PlayerKillLight++;
            }
        }

        /// <summary>
        /// Ignored once dead, so a second lethal hit cannot run Death twice.
        /// </summary>
        public void OnHit(float damage, bool isCrit)
        {
            if (IsDead)
                return;
            Hp -= damage;
            // The damage number appears at the HpPoint child if it exists, otherwise at the root.
            Vector3 position = _hpPoint != null ? _hpPoint.position : GetRoot().position;
            // The damage is shown negated and rounded; for example, 12.6 damage is shown as -13.
            GameEntry.Event.Fire(this, HpChangeEvent.Create(position, Mathf.RoundToInt(-damage), isCrit, false, false));

            // Clamps Hp to 0 and calls Death with isKilled true, so a drop is spawned.
            if (Hp <= 0)
            {
                // 死亡
                Hp = 0;
                Death();
            }
            else
            {
                // 受击闪白效果
                if (_render != null)
                {
                    _render.GetPropertyBlock(_block);
                    _block.SetFloat("_HitEffectEnabled", 1f);
                    _block.SetFloat("_HitEffectProgress", 0);
                    _render.SetPropertyBlock(_block);
                    float progress = 0;
                    // A 0.3 s flash. Its updates stop once the monster is dead, so they cannot
                    // overwrite the death dissolve's block values.
                    TweenerCore<float, float, FloatOptions> tweener = DOTween.To(() => progress, (v) =>
                    {
                        if (!IsDead && _render != null)
                        {
                            _render.GetPropertyBlock(_block);
                            _block.SetFloat("_HitEffectProgress", v);
                            _render.SetPropertyBlock(_block);
                        }
                    }, 1f, 0.3f);

                    // completed 自动kill
                    tweener.OnComplete(() =>
                    {
                        tweener.SetAutoKill(true);
                        if (!IsDead && _render != null)
                        {
                            _render.GetPropertyBlock(_block);
                            _block.SetFloat("_HitEffectEnabled", 0f);
                            _block.SetFloat("_HitEffectProgress", 0f);
                            _render.SetPropertyBlock(_block);
                        }
                    });
                }
            }
        }

        float knockBackTime = 0;
        /// <summary>
        /// The force is scaled by 30 × ResistKnockBack. A resistance result of 0.8 gives 24 ×
        /// force, and the old velocity is cleared first.
        /// </summary>
        public void KnockBack(Vector3 force)
        {
            if (MonsterType == 9)
            {
                return;
            }
            if (_rigidbody != null)
            {
                // Starts the window during which Move does not reposition the body.
                knockBackTime = 0.08f;
                _rigidbody.velocity = Vector2.zero;
                _rigidbody.AddForce(force * 30 * ResistKnockBack);
            }
        }

        /// <summary>
        /// Passing 0 or a negative time unfreezes at once.
        /// </summary>
        public void OnFrozen(float time)
        {
            FrozenTime = time;
        }

        /// <summary>
        /// After this call the attributes are null and the computed stats read 0.
        /// </summary>
        public void Destroy()
        {
            _attribute = null;
            _stageAttribute = null;
            if (_render != null)
            {
                _render.GetPropertyBlock(_block);
                _block.SetFloat("_HitEffectEnabled", 0f);
                _block.SetFloat("_DeathEffectEnabled", 0f);
                _render.SetPropertyBlock(_block);
            }

            if (_spawnRuler != null)
            {
                // Removes the monster from its spawn ruler's tracking.
                _spawnRuler.RemoveMonster(this);
            }
        }

    }
}
