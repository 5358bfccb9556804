/*
 * Models the controllable hero: its stats, hit points, movement, damage reactions and the prefab
 * instance it drives. Stats come from four PlayerAttribute layers (base row plus passive bonuses,
 * talents, equipment, stage), which GetAttributeFieldValue combines under three rules that depend
 * on the field. The constructor reads the data tables, applies talents, fills CurHp to the maximum
 * and starts a recovery timer; LoadModel then instantiates the prefab asynchronously. Init must
 * run before that load completes, because OnLoadSuccess parents the model under Parent and
 * reparents the camera. GetRoot, Move, the weapon calls, the pickup radius and the screen walls
 * depend on the loaded object, and Destroy cancels the timer and drops the event subscription.
 * VisibleCtrl lets a monster's rigidbody sleep while it is off-screen.
 */
using DG.Tweening;
using DG.Tweening.Core;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Resource;
using GameFramework.Event;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using System;
using System.Globalization;

namespace TelroDor
{
    public class Player
    {
        /// <summary>
        /// Base layer: table values plus the passive bonuses CalculateTalent writes into it;
        /// talent, equipment and stage layers sit on top of it.
        /// </summary>
        private PlayerAttribute _attribute;
        private PlayerAttribute _talentAttribute;
        private PlayerAttribute _equipAttribute;
        /// <summary>
        /// The stage layer is passed in by the caller; a null layer reads as 0 in GetPropertyValue.
        /// </summary>
        private PlayerAttribute _stageAttribute;

        private LoadAssetCallbacks _loadAssetCallbacks;
        private GameObject _gameObject;
        private Transform _camera;
        /// <summary>
        /// Pickup radius before scaling; OnLoadSuccess and RefreshArea multiply it by the Magnitue
        /// stat.
        /// </summary>
        private float _areaBase;
        private Animator _animator;
        private int _tid;
        /// <summary>
        /// Whether the walk animation is frozen, so StopMove and Move change the animator speed
        /// only when moving starts or stops.
        /// </summary>
        private bool _isStop;
        public bool IsLoaded
        {
            get;
            set;
        }
        private SpriteRenderer _render;
        private MaterialPropertyBlock _block;
        /// <summary>
        /// While true, OnHit ignores damage; it is set during the hit flash and the revive grace
        /// period.
        /// </summary>
        private bool _invincible;
        private Transform _hpPoint;
        private Transform _hpSlider;
        private int _recoveryTimerId;

        private SPool _ghostPool;
        /// <summary>
        /// Static, so the last direction passed to Move is shared by every Player instance.
        /// </summary>
        public static Vector2 moveDirection;
        public HeroWeapons heroWeapons;

        public bool IsDead { get; private set; }
        public Transform Parent { get; set; }
        /// <summary>
        /// Full camera view size in world units, set by AddScreenWall.
        /// </summary>
        public Vector2 screenBox;

        public bool frozenProp;// 冰冻道具
        private CircleCollider2D _pickUpArea;

        public string Name { get; private set; }
        private int _level;

        private List<TBPassiveBase> _passiveList;
        /// <summary>
        /// Bonus each passive last added to its base field, taken off again before the next one.
        /// </summary>
        private List<float> _passiveBonus;

        /// <summary>
        /// Only raises take effect; an equal or lower value is ignored. Raising from 3 to 5 runs
        /// LevelUp once, at level 5.
        /// </summary>
        public int Level
        {
            get
            {
                return _level;
            }
            set
            {
                if (value > Level)
                {
                    _level = value;
                    LevelUp();
                }
            }
        }

        public float CurHp { get; set; }

        /// <summary>
        /// Monster id of the hit that brought HP to 0, read through GetKillPlayerId.
        /// </summary>
        private int _killPlayerID;

        public Player(int tid, PlayerAttribute stageAttribute)
        {
            _tid = tid;
            // _level starts at 0 and nothing here raises it, so passives add nothing until Level
            // is first set higher.
            _attribute = new PlayerAttribute();
            _equipAttribute = new PlayerAttribute();
            _stageAttribute = stageAttribute;
            _talentAttribute = new PlayerAttribute();
            //初始化五大属性
            InitAttribute();
            _loadAssetCallbacks = new LoadAssetCallbacks(OnLoadSuccess, OnLoadFailure);
        }

        public void LevelUp()
        {
            CalculateTalent();
        }

        TBCharacterBase _playerRow;
        private void InitAttribute()
        {
            // The character row is kept as _playerRow; LoadModel needs its Prefab later.
            TBCharacterBase attributeRow = GameEntry.DataTable.GetDataTable<TBCharacterBase>().GetDataRow(_tid);
            _playerRow = attributeRow;
            _attribute.MaxHp = attributeRow.MaxHP;
            _attribute.Armor = attributeRow.Armor;
            _attribute.Recovery = attributeRow.Recover;
            _attribute.MoveSpeed = attributeRow.MoveSpd;
            _attribute.Power = attributeRow.Power;
            _attribute.Area = attributeRow.Area;
            _attribute.BulletSpeed = attributeRow.BulletSpeed;
            _attribute.Duration = attributeRow.Duration;
            _attribute.Amount = attributeRow.Amount;
            _attribute.Cooldown = attributeRow.Cooldown;
            _attribute.Luck = attributeRow.Luck;
            _attribute.Growth = attributeRow.Growth;
            _attribute.Curse = attributeRow.Curse;
            _attribute.Greed = attributeRow.Greed;
            _attribute.Magnitue = attributeRow.Magnitude;// 吸引力
            _attribute.Revive = attributeRow.Revive;
            _attribute.Reroll = attributeRow.Reroll;
            _attribute.Skip = attributeRow.Skip;
            _passiveList = new List<TBPassiveBase>();
            _passiveBonus = new List<float>();

            IDataTable<TBPassiveBase> talentDt = GameEntry.DataTable.GetDataTable<TBPassiveBase>();
            // Passive is a '|'-separated list of ids, such as "3|7" for rows 3 and 7. int.Parse
            // throws on any non-numeric piece.
            string[] passiveIds = attributeRow.Passive.Split('|');
            foreach (string passiveId in passiveIds)
            {
                int baseId = int.Parse(passiveId);
                TBPassiveBase row = talentDt.GetDataRow(baseId);
                _passiveList.Add(row);
                // Kept index-aligned with _passiveList, and starts at 0 because no bonus has been
                // applied yet.
                _passiveBonus.Add(0);
            }


            // Talents are applied before CurHp is set, so starting HP already includes the talent
            // multiplier on MaxHp.
            AddTalent();
            // 当前生命值 = PlayerBase.MaxHp * 血量属性*被动*特质*装备
            CurHp = GetAttributeFieldValue("MaxHp");
            // The timer id is kept so Destroy can cancel the recovery callback.
            _recoveryTimerId = TimerManager.Instance.AddTimer(1f, 0, 1f, () =>
            {
                // 每秒回复
                Recovery();
            });
        }

        void Recovery()
        {
            // 每秒回复的量 = 回复量
            float recovery = GetAttributeFieldValue("Recovery");
            // 最大生命值
            float maxHp = GetAttributeFieldValue("MaxHp");
            // At or above the maximum nothing is added. Otherwise CurHp grows and is clamped; with
            // max 100, CurHp 98 and recovery 5, the result is 100.
            if (CurHp >= maxHp)
                return;
            CurHp += recovery;
            if (CurHp > maxHp)
                CurHp = maxHp;
        }

        #region Weapon
        /// <summary>
        /// 添加武器
        /// </summary>
        /// <param name="id">武器ID</param>
        public void AddWeapon(int id, int lv = 1)
        {
            // heroWeapons is created in OnLoadSuccess, so before the model loads this call only
            // logs.
            if (heroWeapons != null)
            {
                heroWeapons.AddWeapon(id, lv);
            }
            else
            {

                Debug.LogError("heroWeapons尚未初始化");
            }
        }

        public void AddProp(int id)
        {
            if (heroWeapons != null)
            {
                heroWeapons.AddProp(id);
            }
            else
            {
                Debug.LogError("heroWeapons尚未初始化");
            }
        }

        public void SetPause(bool isPause)
        {
            if (heroWeapons != null)
            {
                heroWeapons.SetPause(isPause);
            }
        }

        public List<Weapon> GetAllWeapons()
        {
            // Relies on heroWeapons, which exists only after OnLoadSuccess.
            return heroWeapons.GetAllWeapons();
        }
        #endregion
        /// <summary>
        /// 根据角色被动计算特质带来的属性变化
        /// </summary>
        private void CalculateTalent()
        {
            for (int i = 0; i < _passiveList.Count; i++)
            {
                TBPassiveBase talent = _passiveList[i];
                int trait = Level - talent.StartLevel;
                // At or below StartLevel the passive contributes nothing.
                if (trait > 0)
                {
                    // Example: StartLevel 2, LevelInterval 2, AttributeNum 3, MaxNum 10. Level 6
                    // gives trait 4 and a bonus of 6; level 10 gives 12, capped to 10.
                    float bonus = System.Math.Min(trait / talent.LevelInterval * talent.AttributeNum, talent.MaxNum);
                    // The passive value is added to the base field; the bonus added last time is
                    // taken off first, so rerunning on each level-up does not stack.
                    GetPropertyValue(_attribute, talent.AttributeMod, out float value);
                    // Continuing the example: a field holding 11 (base 5 plus old bonus 6) becomes
                    // 11 - 6 + 10 = 15.
                    SetPropertyValue(_attribute, talent.AttributeMod, value - _passiveBonus[i] + bonus);
                    _passiveBonus[i] = bonus;
                }
            }
        }

        public Transform GetHpSlider()
        {
            return _hpSlider;
        }

        /// <summary>
        /// 初始化加载
        /// </summary>
        public void Init(Transform parent, Transform camera)
        {
            Parent = parent;
            _camera = camera;
        }

        public Transform GetRoot()
        {
            // Null until OnLoadSuccess has created the model.
            if (_gameObject == null)
                return null;
            return _gameObject.transform;
        }

        /// <summary>
        /// 设置玩家特有属性
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="value">值</param>
        public void SetTalentAttribute(string propertyName, float value)
        {
            // Overwrites rather than adds, so two talents on the same property leave only the last
            // one written.
            SetPropertyValue(_talentAttribute, propertyName, value);
        }

        /// <summary>
        /// 设置装备属性
        /// </summary>
        /// <param name="propertyName">属性名</param>
        /// <param name="value">值</param>
        public void SetEquipmentAttribute(string propertyName, float value)
        {
            // The old maximum is read before the write so the difference can be carried into
            // CurHp.
            float oldValue = GetAttributeFieldValue("MaxHp");
            SetPropertyValue(_equipAttribute, propertyName, value);
            if (propertyName == "MaxHp")
            {
                float newValue = GetAttributeFieldValue("MaxHp");
                // If max HP drops below current HP, current HP is clamped down; a rise in max adds
                // the same amount to current HP. For example, max 100 to 120 with CurHp 80 gives
                // CurHp 100.
                if (CurHp > newValue)
                {
                    CurHp = newValue;
                }
                else if (newValue > oldValue)
                {
                    CurHp += newValue - oldValue;
                }
            }
        }

        /// <summary>
        /// 获取玩家属性
        /// </summary>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        public float GetAttributeFieldValue(string propertyName)
        {
            // Each layer contributes one value per field; a null layer contributes 0.
            GetPropertyValue(_attribute, propertyName, out float baseValue);
            GetPropertyValue(_talentAttribute, propertyName, out float talentValue);
            GetPropertyValue(_equipAttribute, propertyName, out float equipValue);
            GetPropertyValue(_stageAttribute, propertyName, out float stageValue);
            // 一定程度上需要1乘，比方说equip = 0，为了不让equip这个条件吃掉乘法，就限定一下equip，当然这里也可以用三元也可以。
            // 血量默认值原本为0，因为基础血量=百分比属性 * 这个默认值，所以要设置一下默认值为1
            // 其他值都是纯加法，所以不会影响
            // 这样判断和三元差不多，只不过一个是临时变量判断，一个是使用本身变量判断
            if (propertyName == "MaxHp")
            {
                talentValue = talentValue == 0 ? 1 : talentValue;
                equipValue = equipValue == 0 ? 1 : equipValue;
                stageValue = stageValue == 0 ? 1 : stageValue;
                // Example: base 20, talent 1.1, equipment and stage 0 (treated as 1) gives (100 +
                // 20) × 1.1 = 132. A base of 0 gives 100.
                return  (100+baseValue) * talentValue * equipValue * stageValue;
            }
            else if (propertyName == "Armor" || propertyName == "Recovery" || propertyName == "Amount"
                || propertyName == "Revive" || propertyName == "Reroll" || propertyName == "Skip")
            {
                // 以上属性应该是直接相加
                return baseValue + talentValue + equipValue + stageValue;
            }
            else
            {
                // All other fields start from 1. MoveSpeed base 0.5 plus talent 0.1 gives 1.6.
                return 1 + baseValue + talentValue + equipValue + stageValue;
            }

        }

        private bool GetPropertyValue(PlayerAttribute attribute, string propertyName, out float value)
        {
            if (attribute == null)
            {
                value = 0;
                return false;
            }
            // Callers here ignore the returned bool; they rely on the 0 written for a null layer.
            value = attribute.GetValue(propertyName);
            return true;
        }

        private void SetPropertyValue(PlayerAttribute attribute, string propertyName, float value)
        {
            if (attribute == null)
                return;
            attribute.SetValue(propertyName, value);
        }

        public string PlayerAttributeToJson()
        {
            // Only the base layer, including passive bonuses, is serialized; talent, equipment and
            // stage values are left out.
            return _attribute.ToJson();
        }

        public void LoadModel()
        {
            // _playerRow is set in InitAttribute during construction, so this can run any time
            // after the constructor.
            GameEntry.Resource.LoadAsset(AssetUtility.GetPlayerAsset(_playerRow.Prefab), _loadAssetCallbacks);
        }

        private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
        {
            IsLoaded = true;
            // The model starts in the stopped state to match the frozen animator below.
            _isStop = true;
            _gameObject = UnityEngine.Object.Instantiate(asset as GameObject);
            _gameObject.transform.SetParent(Parent);
            _gameObject.transform.localPosition = Vector3.zero;
            _gameObject.transform.localRotation = Quaternion.identity;
            _gameObject.transform.localScale = Vector3.one;

            _animator = _gameObject.GetComponentInChildren<Animator>();
            _animator.Play("Walk", 0, 0);
            // Walk is held at frame 0 with speed 0, giving an idle pose until the first Move.
            _animator.speed = 0f;

            Transform camAttach = _gameObject.transform.Find("CamAttach");
            // The camera follows the player by becoming a child of CamAttach, so _camera must
            // already be set by Init.
            _camera.SetParent(camAttach);

            _render = _gameObject.GetComponentInChildren<SpriteRenderer>();
            _block = new MaterialPropertyBlock();

            // An existing HeroWeapons is kept and re-initialized rather than replaced.
            if (heroWeapons == null)
            {
                heroWeapons = _gameObject.AddComponent<HeroWeapons>();
                heroWeapons.attackRound = ProcedurePreload.attackRound;
                heroWeapons._prop = ProcedurePreload.propObj;
            }
            heroWeapons.Init(this);

            HurtChecker hurt = _gameObject.GetOrAddComponent<HurtChecker>();
            hurt.Owner = this;

            // Destroy removes this same subscription.
            GameEntry.Event.Subscribe(RefreshAreaRadiusEventsArgs.EventId, RefreshArea);
            _areaBase = 0.8f;

            // 吸引物范围的创建
            Transform pickUpEffect = _gameObject.transform.Find("Model");
            pickUpEffect.gameObject.AddComponent<DropItemTriggerArea>();
            // The pickup collider is the CircleCollider2D on the Model child, resized here and in
            // RefreshArea.
            _pickUpArea = pickUpEffect.gameObject.GetComponent<CircleCollider2D>();

            float magnitude = GetAttributeFieldValue("Magnitue");
            // Magnitue goes through the 1 + sum rule, so a base of 0.5 gives 1.5 and a radius of
            // 0.8 × 1.5 = 1.2.
            _pickUpArea.radius = _areaBase * magnitude;

            _hpSlider = _gameObject.transform.Find("HP");
            _hpPoint = _gameObject.transform.Find("HpPoint");
            // Walls are built after _gameObject is set, because AddScreenWall parents them under
            // GetRoot.
            AddScreenWall();
            // 角色创建完成
            GameEntry.Event.Fire(this, AddPlayerEvent.Create());
        }

        private void OnLoadFailure(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            // A failed load only clears IsLoaded. Move then stays inert and no weapons are
            // created.
            IsLoaded = false;
        }

        public void StopMove()
        {
            // The animator is frozen only on the change from moving to stopped.
            if (_isStop == false)
            {
                _isStop = true;
                _animator.speed = 0f;
            }
        }

        public void Move(Vector2 dir)
        {
            if (IsLoaded == false || _gameObject == null)
                return;
            moveDirection = dir;
            // Any x that is not positive, including straight up or down, faces the model left.
            int scaleX = dir.x > 0 ? 1 : -1;
            _gameObject.transform.localScale = new Vector3(scaleX, 1, 1);
            Vector3 moveDir = new Vector3(dir.x, dir.y);
            // Normalizing keeps diagonal input from moving faster than straight input.
            moveDir.Normalize();
            float moveSpeed = GetAttributeFieldValue("MoveSpeed");
            // Distance scales with frame time, so the speed is per second.
            moveDir = moveDir * Time.deltaTime * moveSpeed;
            _gameObject.transform.Translate(moveDir);

            if (_isStop == true)
            {
                _isStop = false;
                _animator.speed = 1f;
            }
        }

        /// <summary>
        /// 死亡
        /// </summary>
        public void Death()
        {
            // Only flags death and plays effects. HP has already reached 0 in OnHit, and Revive
            // resets the flag.
            IsDead = true;
            if (_render != null)
            {
                _render.GetPropertyBlock(_block);
                _block.SetFloat("_DeathEffectEnabled", 1);
                _render.SetPropertyBlock(_block);
                _render.material.SetFloat("_DissolveProgress", 0);
                // Dissolve runs from 0 to 1 over 0.5 s; when it completes, the death flag on the
                // property block is turned off again.
                Tweener t = _render.material.DOFloat(1, "_DissolveProgress", 0.5f);
                t.OnComplete(() =>
                {
                    t.SetAutoKill(true);
                    _render.GetPropertyBlock(_block);
                    _block.SetFloat("_DeathEffectEnabled", 0);
                    _render.SetPropertyBlock(_block);
                });
            }

            // 玩家死亡声音
            Game.PlaySound("UI", (int)UISoundID.Dead, false);
            // The death event fires whether or not a renderer was found.
            GameEntry.Event.Fire(this, PlayerDeathEventArgs.Create());
        }

        public void Curl(float hp)
        {
            // The shown amount is the requested heal, not the clamped gain. CurHp 99 of 100 healed
            // by 10 ends at 100 but reports 10, and 2.6 is shown as 3.
            CurHp += hp;
            float max = GetAttributeFieldValue("MaxHp");
            if (CurHp > max)
            {
                CurHp = max;
            }
            // Falls back to the root position when the prefab has no HpPoint.
            Vector3 pos = _hpPoint != null ? _hpPoint.position : GetRoot().position;
            GameEntry.Event.Fire(this, HpChangeEvent.Create(pos, Mathf.RoundToInt(hp), false, true, true));
        }

        public void Revive()
        {
            // Revives at half the current maximum; for example, a maximum of 132 gives 66.
            CurHp = GetAttributeFieldValue("MaxHp") / 2;
            IsDead = false;
            if (_render != null)
            {
                Color c = _render.color;
                _render.color = new Color(c.r, c.g, c.b, 0.5f);
                _invincible = true;
                // For the grace period the sprite is half transparent and hits are ignored; the
                // callback restores full alpha and clears _invincible.
                TimerManager.Instance.AddTimer(3f, 1, 3, () =>
                {
                    _render.color = new Color(c.r, c.g, c.b, 1f);
                    _invincible = false;
                });
            }

        }

        public void OnHit(float damage, int monsterId)
        {
            if (_invincible)
                return;
            Game.PlaySound("UI", (int)UISoundID.PlayerHp, false);
            CurHp -= damage;
            // Set on every hit that lands; on the surviving path it is cleared when the flash
            // tween completes.
            _invincible = true;
            Vector3 pos = _hpPoint != null ? _hpPoint.position : GetRoot().position;
            GameEntry.Event.Fire(this, HpChangeEvent.Create(pos, Mathf.RoundToInt(-damage), false, false, true));
            if (CurHp <= 0)
            {
                // HP never shows below 0, and the lethal monster's id is kept before Death runs.
                CurHp = 0;
                _killPlayerID = monsterId;
                Death();
            }
            else // 播放被攻击之闪光灯
            {
                if (_render != null)
                {

                    _render.GetPropertyBlock(_block);
                    _block.SetFloat("_HitEffectEnabled", 1);
                    _block.SetFloat("_HitEffectProgress", 0);
                    _render.SetPropertyBlock(_block);

                    float t0 = 0f;
                    // The getter always returns 0 and the tween drives _HitEffectProgress from 0
                    // to 1 over 0.3 s.
                    var t = DOTween.To(() => { return t0; }, (v) =>
                    {
                        // Skips updates if the player died or lost its renderer while the flash
                        // was running.
                        if (IsDead == false && _render != null)
                        {
                            _render.GetPropertyBlock(_block);
                            _block.SetFloat("_HitEffectProgress", v);
                            _render.SetPropertyBlock(_block);
                        }
                    }, 1, 0.3f);
                    t.OnComplete(() =>
                    {
                        t.SetAutoKill(true);
                        // Invincibility lasts as long as the 0.3 s flash.
                        _invincible = false;
                        if (IsDead == false && _render != null)
                        {
                            _render.GetPropertyBlock(_block);
                            _block.SetFloat("_HitEffectEnabled", 0);
                            _block.SetFloat("_HitEffectProgress", 0);
                            _render.SetPropertyBlock(_block);
                        }
                    });
                }
            }
        }

        public void Destroy()
        {
            // After this, every attribute read sees null layers: MaxHp reads as (100 + 0) × 1 × 1
            // × 1 = 100, and other fields read as 0 or 1.
            GameObject.Destroy(_gameObject);
            _gameObject = null;
            // 清理玩家数据
            _attribute = null;
            _talentAttribute = null;
            _equipAttribute = null;
            _stageAttribute = null;
            // Stops the recovery timer from running on this player after teardown.
            TimerManager.Instance.CancelTimer(_recoveryTimerId);
            GameEntry.Event.Unsubscribe(RefreshAreaRadiusEventsArgs.EventId, RefreshArea);
        }

        private void RefreshArea(object sender, GameEventArgs e)
        {
            float magnitude = GetAttributeFieldValue("Magnitue");
            // Recomputed from the current Magnitue each time the area-refresh event fires.
            _pickUpArea.radius = _areaBase * magnitude;
        }


        /// <summary>
        /// 创建墙体
        /// </summary>
        private void AddScreenWall()
        {
            // Viewport (1,1) at the camera's distance from z = 0 gives the world point at the
            // top-right corner of the view.
            Vector3 topRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, Mathf.Abs(Camera.main.transform.position.z)));
            // Left and bottom edges mirror the top-right corner around the camera position.
            float leftBoundary = Camera.main.transform.position.x - (topRight.x - Camera.main.transform.position.x);
            float rightBoundary = topRight.x;
            float topBoundary = topRight.y;
            float bottomBoundary = Camera.main.transform.position.y - (topRight.y - Camera.main.transform.position.y);

            // Walls sit 0.1 inside each edge. A 10 × 6 view puts them at ±4.9 and ±2.9, with top
            // and bottom walls 9.8 wide.
            float width = (rightBoundary - leftBoundary) - 0.2f;
            float height = (topBoundary - bottomBoundary) - 0.2f;
            screenBox.x = rightBoundary - leftBoundary;
            screenBox.y = topBoundary - bottomBoundary;
            GameObject box = new GameObject("ScreenWall");
            // Parented under the player root at its origin, so the walls move with the player.
            box.transform.SetParent(GetRoot());
            box.transform.localPosition = Vector3.zero;

            for (int i = 0; i < 4; i++)
            {
                GameObject go = new GameObject();
                go.transform.SetParent(box.transform);
                go.layer = LayerMask.NameToLayer("Wall");
                BoxCollider2D wall = go.AddComponent<BoxCollider2D>();
                // Triggers on the Wall layer: they report overlaps but do not block movement
                // physically.
                wall.isTrigger = true;
                if (i == 0)
                {
                    go.name = "top";
                    go.transform.localPosition = new Vector3(0, height / 2, 0);
                    wall.size = new Vector2(width, 0.2f);
                }
                else if (i == 1)
                {
                    go.name = "bottom";
                    go.transform.localPosition = new Vector3(0, -height / 2, 0);
                    wall.size = new Vector2(width, 0.2f);
                }
                else if (i == 2)
                {
                    go.name = "left";
                    go.transform.localPosition = new Vector3(-width / 2, 0, 0);
                    wall.size = new Vector2(0.2f, height);
                }
                else if (i == 3)
                {
                    go.name = "right";
                    go.transform.localPosition = new Vector3(width / 2, 0, 0);
                    wall.size = new Vector2(0.2f, height);
                }
            }

        }

        public int GetPlayerID()
        {
            return _tid;
        }

        public int GetKillPlayerId()
        {
            return _killPlayerID;
        }

        /// <summary>
        /// 天赋设置
        /// </summary>
        private void AddTalent()
        {
            // Maps talent id to unlocked level.
            Dictionary<int, int> talents = Global.Instance.GetTalents();
            IDataTable<TBTalent> dt_talent = GameEntry.DataTable.GetDataTable<TBTalent>();
            foreach (var kv in talents)
            {
                TBTalent talentUnlockInfo = dt_talent.GetDataRow(kv.Key);
                // BonusValue lists one value per level, '|'-separated, and the level picks its
                // entry: "0.1|0.2|0.3" at level 2 gives 0.2. Invariant culture keeps '.' as the
                // decimal point on every locale.
                float value = float.Parse(talentUnlockInfo.BonusValue.Split('|')[kv.Value - 1], CultureInfo.InvariantCulture);
                string property = talentUnlockInfo.BonusProp;
                // The value is written straight into the talent layer; see SetTalentAttribute for
                // what happens when two talents share a property.
                SetTalentAttribute(property, value);
            }

        }

        public TBCharacterBase GetplayerInitData()
        {
            return _playerRow;
        }

    }

    /// <summary>
    /// Unity calls these hooks when a renderer on the same GameObject enters or leaves every
    /// camera's view; they wake the owner's rigidbody when it is seen and let it sleep otherwise.
    /// </summary>
    public class VisibleCtrl : MonoBehaviour
    {
        public Monster Owner { get; set; }
        public void OnBecameVisible()
        {
            // Without an Owner assigned, visibility changes have no effect.
            if (Owner != null)
            {
                Owner.SetRigidbodySleep(false);
            }
        }

        public void OnBecameInvisible()
        {
            if (Owner != null)
            {
                Owner.SetRigidbodySleep(true);
            }
        }
    }
}
