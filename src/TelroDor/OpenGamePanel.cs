/*
 * Main menu form. Each opening refreshes the gold text and two badges and subscribes to
 * RefreshOpenGameEventArgs for later refreshes until close. It also restarts the background sound
 * when Global.Instance.MusicBgID differs from the id this form last started, fires
 * LoadStartGameOkEventArgs and clears click lockouts. The start, strengthen and achievement
 * buttons each disable themselves, play a UI sound, open their panel in the tip group and close
 * this form, and OnUpdate re-enables a disabled button after 0.2 seconds. RefreshPoint decides
 * both badges from Global.Instance data and the TBTalent table.
 */
using GameFramework.Event;
using UnityEngine;
using UnityEngine.UI;

namespace TelroDor
{
    public class OpenGamePanel : UGuiForm
    {
        public Button StartBtn;
        private float _startBtnTime;
        public Button StrengBtn;
        private float _strengBtnTime;
        public Button AChievementBtn;
        private float _achievementBtnTime;
        public Button CollectBtn;
        public GameObject StrengPoint;
        public GameObject AchievementPoint;
        private Animator _achieveAnimator;
        public Text Gold;
        /// <summary>
        /// Starts at 1 and then holds the id returned by this form's last PlaySound. OnOpen
        /// compares it with Global.Instance.MusicBgID, which PausePanel overwrites when it restarts
        /// the music, so a changed global id makes this form stop that sound and start its own.
        /// </summary>
        private int MusicID = 1;
        private bool _onStartBtn;
        private bool _onStrengBtn;
        private bool _onAChievementBtn;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            StartBtn.onClick.AddListener(StartGame);
            StrengBtn.onClick.AddListener(OpenStreng);
            AChievementBtn.onClick.AddListener(OpenAchievement);
            CollectBtn.onClick.AddListener(OpenCollect);
            _achieveAnimator = AChievementBtn.gameObject.GetComponent<Animator>();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshPoint();
            Gold.text = Global.Instance.GetPlayerGold.ToString();
            GameEntry.Event.Subscribe(RefreshOpenGameEventArgs.EventId, Refresh);
            if (Global.Instance.MusicBgID != MusicID)
            {
                GameEntry.Sound.StopSound(Global.Instance.MusicBgID);
                Global.Instance.MusicBgID = Game.PlaySound("Bg", 1, true);
                MusicID = Global.Instance.MusicBgID;
            }

            GameEntry.Event.Fire(this, LoadStartGameOkEventArgs.Create());

            // OnOpen runs on each opening, so lockout state left by a click just before the last
            // Close is cleared here.
            _startBtnTime = 0f;
            _strengBtnTime = 0f;
            _achievementBtnTime = 0f;
            _onStartBtn = false;
            _onStrengBtn = false;
            _onAChievementBtn = false;
            StartBtn.enabled = true;
            StrengBtn.enabled = true;
            AChievementBtn.enabled = true;
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            if (_onStartBtn)
            {
                // Time.deltaTime is used, not elapseSeconds; at 60 frames a second the button
                // comes back after about 13 frames, once the total exceeds 0.2.
                _startBtnTime += Time.deltaTime;
                if (_startBtnTime > 0.2f)
                {
                    StartBtn.enabled = true;
                    _startBtnTime = 0f;
                    _onStartBtn = false;
                }
            }

            if (_onStrengBtn)
            {
                _strengBtnTime += Time.deltaTime;
                if (_strengBtnTime > 0.2f)
                {
                    StrengBtn.enabled = true;
                    _strengBtnTime = 0f;
                    _onStrengBtn = false;
                }
            }

            if (_onAChievementBtn)
            {
                _achievementBtnTime += Time.deltaTime;
                if (_achievementBtnTime > 0.2f)
                {
                    AChievementBtn.enabled = true;
                    _achievementBtnTime = 0f;
                    _onAChievementBtn = false;
                }
            }
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            GameEntry.Event.Unsubscribe(RefreshOpenGameEventArgs.EventId, Refresh);
        }


        private void Refresh(object sender, GameEventArgs e)
        {
            RefreshPoint();
            Gold.text = Global.Instance.GetPlayerGold.ToString();
        }

        private void StartGame()
        {
            // The button stays disabled until OnUpdate's 0.2-second timer or the next OnOpen turns
            // it back on.
            _onStartBtn = true;
            StartBtn.enabled = false;
            Game.PlaySound("UI", 5);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("SelectRolePanel"), Constant.UIGroupNames.TipGroup,
                true);
            Close(true);
        }

        private void OpenStreng()
        {
            _onStrengBtn = true;
            StrengBtn.enabled = false;
            Game.PlaySound("UI", 5);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("StrongerPanel"), Constant.UIGroupNames.TipGroup,
                true);
            Close(true);
        }

        /// <summary>
        /// Unlike the other three buttons, this one plays no click sound and is not locked out.
        /// </summary>
        private void OpenCollect()
        {
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("CollectionPanel"), Constant.UIGroupNames.TipGroup,
                true);
            Close(true);
        }

        private void OpenAchievement()
        {
            _onAChievementBtn = true;
            AChievementBtn.enabled = false;
            Game.PlaySound("UI", 5);
            GameEntry.UI.OpenUIForm(AssetUtility.GetUIFormAsset("AchievementPanel"), Constant.UIGroupNames.TipGroup,
                true);
            Close(true);
        }

        /// <summary>
        /// Both badges are switched off and the achievement animation is reset first, so each call
        /// shows only what the current data supports.
        /// </summary>
        private void RefreshPoint()
        {
            StrengPoint.SetActive(false);
            AchievementPoint.SetActive(false);
            _achieveAnimator.Play("Achievement_nomal", 0, 0f);

            // The first achievement whose value is false turns the badge on and restarts the
            // active animation from time 0; the loop stops there.
            foreach (var achievement in Global.Instance.GetAchievementList())
            {
                if (achievement.Value == false)
                {
                    AchievementPoint.SetActive(true);
                    _achieveAnimator.Play("Achievement_active", 0, 0f);
                    break;
                }
            }

            var allDataRows = GameEntry.DataTable.GetDataTable<TBTalent>().GetAllDataRows();
            var gold = Global.Instance.GetPlayerGold;
            var talents = Global.Instance.GetTalents();
            var havePoint = false;
            for (var i = 0; i < allDataRows.Length; ++i)
            {
                // Rows with Talentseection 0 never count toward the badge.
                if (allDataRows[i].Talentseection == 0)
                {
                    continue;
                }
                // Price holds one '|'-separated cost per level, e.g. "100|200|300"; int.Parse
                // throws on any entry that isn't an integer.
                var prices = allDataRows[i].Price.Split('|');
                if (talents.TryGetValue(allDataRows[i].Id, out var level))
                {
                    // A stored level at or past the price count, e.g. level 3 with three prices,
                    // leaves no further cost, so the row is skipped; level 1 checks prices[1] =
                    // 200.
                    if (level >= prices.Length)
                    {
                        continue;
                    }

                    // For an owned talent the price at the current level is checked; gold that
                    // covers it, equality included, shows the badge, as StrongerPanel allows.
                    if (gold >= int.Parse(prices[level]))
                    {
                        havePoint = true;
                        break;
                    }
                }
                else
                {
                    // For a talent not yet in the dictionary, any level's price within the gold
                    // counts, e.g. 150 gold against "100|200|300" matches 100.
                    for (var j = 0; j < prices.Length; ++j)
                    {
                        if (gold >= int.Parse(prices[j]))
                        {
                            havePoint = true;
                            break;
                        }
                    }
                }

                // Ends the row scan once one payable price is found.
                if (havePoint)
                {
                    break;
                }
            }

            if (havePoint)
            {
                StrengPoint.SetActive(true);
            }
        }
    }
}
