/*
 * Keeps a health slider pinned over the player and spawns floating damage and heal numbers. The
 * form waits for an add-player event to take the player, camera and pool parent from the current
 * scene, and until then updates and hit events do nothing. Each frame it projects the player's
 * health anchor from the scene camera into this form's rect through the UI camera, refreshing
 * value and text roughly every 0.2 seconds. Hit events become pooled text objects that are
 * coloured, scaled and floated upward before going back to the pool.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace TelroDor
{
    public class UIHpBar : UGuiForm
    {
        /// <summary>
        /// Damage text prefab handed to the pool created in OnAddPlayer.
        /// </summary>
        public GameObject _damageGo;
        public Slider HpSlider;
        public Text HpText;

        private float _maxHp;
        private float _curHp;
        private SPool _pool;//伤害文本对象池
        private Camera _mainCamera;
        private Camera _UICamere;//UI摄像机
        private RectTransform _rt;
        private Player _player;
        /// <summary>
        /// Seconds since the slider value and text were last refreshed.
        /// </summary>
        private float _refreshTime;
        private RectTransform _hpRt;
        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            _rt = gameObject.GetComponent<RectTransform>();
            _hpRt = HpSlider.gameObject.GetComponent<RectTransform>();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            _refreshTime = 0;
            // These subscriptions are undone in OnClose; the player, cameras and pool arrive only
            // with the add-player event.
            GameEntry.Event.Subscribe(HpChangeEvent.EventId, OnHpChanged);
            GameEntry.Event.Subscribe(AddPlayerEvent.EventId, OnAddPlayer);
            _UICamere = GameObject.Find("UICamera").GetComponent<Camera>();
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            // Does nothing until OnAddPlayer has set the player, and then only while the player
            // exposes a health anchor.
            if(_player!=null&&_player.GetHpSlider())
            {
                _refreshTime += Time.deltaTime;
                // Throttles the value and text refresh to once per 0.2 seconds of accumulated
                // frame time; 80 of 100 health gives a slider at 0.8 and the text "80:100".
                if(_refreshTime>0.2f)
                {
                    _maxHp = _player.GetAttributeFieldValue("MaxHp");
                    _curHp = _player.CurHp;
                    HpSlider.value = _curHp / _maxHp;
                    HpText.text = _curHp.ToString() + ":" + _maxHp.ToString();
                    _refreshTime = 0;
                }
                // The position still updates every frame: the anchor's world position goes to
                // screen space through the scene camera, then into this form's rect through the UI
                // camera.
                Vector3 sp = _mainCamera.WorldToScreenPoint(_player.GetHpSlider().position);
                Vector2 localPos;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(_rt, sp, _UICamere, out localPos);
                _hpRt.anchoredPosition = localPos;
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            GameEntry.Event.Unsubscribe(HpChangeEvent.EventId, OnHpChanged);
            GameEntry.Event.Unsubscribe(AddPlayerEvent.EventId, OnAddPlayer);
            // A pool exists only if an add-player event arrived while the form was open.
            if (_pool != null)
            {
                _pool.Destroy();
            }
            base.OnClose(isShutdown, userData);
        }


        private void OnAddPlayer(object sender, GameFramework.Event.GameEventArgs e)
        {
            // Casts the current procedure to ProcedureMain, so this event has to arrive while that
            // procedure runs.
            Scene scene = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame().GetScene();
            _player = scene.GetPlayer();
            Transform tPool = scene.GetPool();
            _pool = SimplePool.Instance.CreatePool(_damageGo, 0, 100, tPool, true);
            _mainCamera=scene.GetCamera();
        }

        /// <summary>
        /// 伤害改变
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnHpChanged(object sender, GameFramework.Event.GameEventArgs e)
        {
            // OnAddPlayer sets the camera right after creating the pool, so this check also keeps
            // Spawn from running without a pool.
            if (_mainCamera == null) return;
            HpChangeEvent ev = e as HpChangeEvent;
            bool isPlayer = ev.IsPlayer;
            float damage = 0;
            // Enemy hits get a jitter of -4 to 4, since Unity's integer Random.Range excludes its
            // upper bound, and are then clamped to -1000..0; -30 with a jitter of 3 shows -27.
            // Player events show only heals, with their value unchanged.
            if (!isPlayer)
            {
                damage = Mathf.Clamp((ev.Damage + Random.Range(-4, 5)), -1000, 0);
            }
            else
            {
                if(!ev.IsCurl)
                {
                    return;
                }
                damage = ev.Damage;
            }
            
            Vector3 pos = ev.WorldPos;
            Vector2 spot = RectTransformUtility.WorldToScreenPoint(_mainCamera, pos);
            Vector2 localPos;
            // Drops the number when the screen point cannot be mapped into this form's rect.
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rt, spot, _UICamere, out localPos)) return;

            // White by default, yellow when the value is -35 or lower, otherwise green for heals;
            // a crit turns it red regardless.
            Color color = Color.white;
            if (damage <= -35)
            {
                color = Color.yellow;
            }
            else if (ev.IsCurl)
            {
                color = Color.green;
            }
            if (ev.IsCirt)
            {
                color = Color.red;
            }
            // 使用简单对象池 产生伤害文本实体
            GameObject go = _pool.Spawn();
            // Spawned objects are reparented under this form and reset in scale and rotation
            // before being positioned.
            go.transform.SetParent(transform);
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;

            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchoredPosition3D = new Vector3(localPos.x, localPos.y, 0);
            Animator anim = go.GetComponent<Animator>();
            if (!ev.IsCirt)
            {
                anim.Play("Tex_Nomal", 0, 0);
            }
            else
            {
                anim.Play("Tex_BaoJi", 0, 0);
            }
            TextMeshProUGUI text = go.GetComponentInChildren<TextMeshProUGUI>();

            if (text != null)
            {
                
                text.text = damage.ToString();
                text.color = color;
            }

            // 判断是否暴击
            float scale = ev.IsCirt==true ?1.8f: 1.2f;
            // Crits grow to 1.8 and other numbers to 1.2 over 0.4 seconds, while rising 10 units
            // over 0.5 seconds.
            go.transform.DOScale(scale, 0.4f);
            Tween move = rt.DOLocalMoveY(localPos.y + 10, 0.5f).SetEase(Ease.OutCubic).OnComplete(() => 
            {
                _pool.Recycle(go);
            });
            // Completes the 0.5-second move after 1 second as a fallback, so its callback recycles
            // the object once, and a finished move leaves a reused object alone.
            StartCoroutine(Recycle(move));
        }

        /// <summary>
        /// WaitForSeconds counts scaled time, and Kill(true) completes the tween so that its
        /// OnComplete recycles the object.
        /// </summary>
        IEnumerator Recycle(Tween move)
        {
            yield return new WaitForSeconds(1);
            move.Kill(true);
        }
        private void RefreshHp(object sender, GameFramework.Event.GameEventArgs e)
        {
        }
    }
}
