/*
 * Runs the level-up choice panel. On open it reads the level from userData, shows the player's
 * current weapons, builds weighted pools of weapons, equips and a chicken-and-money fallback,
 * draws three or four cards and lays them out; picking a card records the upgrade and closes the
 * panel. Each pool entry holds a rarity weight and a running total, and WeightChooseID rolls
 * against the last running total to pick an ID. RefreshToolData decides which IDs are eligible,
 * RandomTool draws from those pools and removes each pick from all of them, and ShowTool turns the
 * drawn IDs into cards. A rewarded ad can redraw the cards once per opening, and OnClose resumes
 * the game and empties the per-opening pools.
 */
using System.Collections.Generic;
using UnityEngine;
using GameFramework.Resource;
using GameFramework.Event;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using GameFramework.DataTable;
using Newtonsoft.Json;

namespace TelroDor
{
    public class LevelUpPanel : UGuiForm
    {	
		public GameObject Item;
		public GameObject ItemContent;
		public GameObject WeaponItem;
		public GameObject WeaponContent;
		public GameObject Content1;
		public GameObject Content2;
		public GameObject Content3;
		public GameObject Content4;	
		public Button Tip;	
		public Button VideoBtn;
		public RectTransform MessContent;
		public RectTransform MessTran;
		public Image NeedImagee1;
		public Image NeedImagee2;
		public Image FinalImage;
		public Text DescribeText;
		public Text TitleText;
		/// <summary>
		/// Cards built by ShowTool; the GameObjects of the previous cards are destroyed before each
		/// new layout.
		/// </summary>
		private List<LevelItem> _items;
		/// <summary>
		/// Fifteen value labels in the same order as the attribute names in RefreshAttribute: four
		/// each from Content1 to Content3, then three from Content4.
		/// </summary>
		private List<Text> _valueText;
		private List<string> _itemName;
		/// <summary>
		/// Weapon icons cloned in OnOpen and destroyed in OnClose.
		/// </summary>
		private List<GameObject> _weapons;	
		private int _level;
		private LoadAssetCallbacks _loadAssetCallbacks;
		private Player _player;
		private Game _game;
		/// <summary>
		/// Unlock pools filled by InitPlayerGetWeapon; the weapon pool keeps only weapons whose
		/// table Type is 1.
		/// </summary>
		private List<ToolData> _toolWeightWeapon;
		private List<ToolData> _toolWeightEquip;
		/// <summary>
		/// Fallback pool, filled only in OnOpen. Picks remove entries, and WeightChooseID can move
		/// all of it into an empty list, so a redraw after the ad may find it partly or fully used.
		/// </summary>
		private List<ToolData> _chickenAndGold;
		/// <summary>
		/// IDs of the cards drawn this round, in display order; an ID of 0 is never added.
		/// </summary>
		private List<int> _playerGetTools;
		private Camera _camera;
		/// <summary>
		/// Debounce timer for the video button, driven by OnUpdate while _onVideoBtn is set.
		/// </summary>
		private float _videoBtnTime;
		private bool _onVideoBtn;
		protected override void OnInit (object userData)
		{
			base.OnInit(userData);			
			_items=new List<LevelItem>();
			_valueText=new List<Text>();
			_weapons=new List<GameObject>();
			_loadAssetCallbacks=new LoadAssetCallbacks(OnLoadSuccess,OnLoadFailed);
			_playerGetTools=new List<int>();
			_chickenAndGold=new List<ToolData>();
			_itemName=new List<string> { "Item1", "Item2", "Item3", "Item4" };
			for (int i = 0; i < _itemName.Count; i++)
			{
				Text value=Content1.transform.Find(_itemName[i]+"/Value").GetComponent<Text>();
				_valueText.Add(value);
			}
			for (int i = 0; i < _itemName.Count; i++)
			{
				Text value=Content2.transform.Find(_itemName[i]+"/Value").GetComponent<Text>();
				_valueText.Add(value);
			}
			for (int i = 0; i < _itemName.Count; i++)
			{
				Text value=Content3.transform.Find(_itemName[i]+"/Value").GetComponent<Text>();
				_valueText.Add(value);
			}
			// Content4 has only Item1 to Item3, so the labels total fifteen, one per attribute in
			// RefreshAttribute.
			for (int i = 0; i < _itemName.Count-1; i++)
			{
				Text value=Content4.transform.Find(_itemName[i]+"/Value").GetComponent<Text>();
				_valueText.Add(value);
			}
			_toolWeightWeapon=new List<ToolData>();
			_toolWeightEquip=new List<ToolData>();
			VideoBtn.onClick.AddListener(OnClickVideo);
			Tip.onClick.AddListener(OnClickCloseTip);
			var procedure =(ProcedureMain)GameEntry.Procedure.CurrentProcedure;
			_game=procedure.GetGame();	
		}

		protected override void OnOpen (object userData)
		{
			base.OnOpen(userData);
			_videoBtnTime=0;
			_onVideoBtn=false;
			VideoBtn.enabled=true;
			// userData must be a string holding an integer. Any other object or text throws before
			// the panel is filled.
			_level=int.Parse((string)userData);
			RefreshTitle();
			// Must run before RefreshToolData, because it fills the unlock pools the draw uses.
			InitPlayerGetWeapon();
			var weapons=NowGameData.Instance.GetPlayerWeapon();
			var weaponData=GameEntry.DataTable.GetDataTable<TBWeaponBase>();
			// Paired with the true event fired in OnClose.
			GameEntry.Event.Fire(this,CanOpenPanelEventArgs.Create(false));
			foreach(var w in weapons)
			{
				var weaponItem=Instantiate(WeaponItem,WeaponContent.transform);
				var icon=weaponItem.transform.Find("Icon").GetComponent<Image>();
				var level=weaponItem.transform.Find("Text").GetComponent<Text>();
				weaponItem.SetActive(true);
				var name=weaponData.GetDataRow(w.Key).Icon;
				var loadPath="Public/"+name;
				LoadImage(icon,loadPath,name,new Vector3(0.5f,0.5f,0.5f));
				level.text=w.Value.ToString();
				_weapons.Add(weaponItem);
			}
			var scene=_game.GetScene();
			// Without a scene, the method returns before _player is set and before any cards are
			// drawn, so only the title and the weapon row are shown.
			if(scene==null)
			{
				return;
			}
			_player=scene.GetPlayer();
			var dataTableItmeBase=GameEntry.DataTable.GetDataTable<TBItemBase>();
			// Seeds the chicken and money entries as a fallback pool. Money's running total is
			// stored cumulatively on top of the chicken's weight.
			var chicken=new ToolData();
			chicken.ID=dataTableItmeBase.GetDataRow(60004).Id;
			chicken.ToolWeight=int.Parse(dataTableItmeBase.GetDataRow(60004).Rarity);
			chicken.AddToolWeight=chicken.ToolWeight;
			var money=new ToolData();
			money.ID=dataTableItmeBase.GetDataRow(60006).Id;
			money.ToolWeight=int.Parse(dataTableItmeBase.GetDataRow(60006).Rarity);
			money.AddToolWeight=money.ToolWeight+chicken.ToolWeight;
			_chickenAndGold.Add(chicken);
			_chickenAndGold.Add(money);
			// _chickenAndGold has to be seeded first, because the draws fall back to it when the
			// other pools are empty.
			RefreshToolData();	
			RefreshAttribute();		
			VideoBtn.gameObject.SetActive(true);	
			_camera=GameObject.Find("UICamera").GetComponent<Camera>();
			var strWeapon=JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerWeapon());
			var strEquip=JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerEquip());
			// Reports the level-up to the ad manager with gold, player, scene, level, game time,
			// kills, the weapon and equip dictionaries as JSON, the player attributes and the
			// difficulty index.
			MelneTec.AdManager.Instance.SendLevelUpEvent(NowGameData.Instance.GoldNum, _player.GetPlayerID(),_game.GetScene().SceneId, _level, _game.GetScene().GameTime, NowGameData.Instance.KillNum,strWeapon, strEquip, _player.PlayerAttributeToJson(),_game.HardIndex);
		}
		protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
			// After a video click, the button is re-enabled once more than 0.2 s of Time.deltaTime
			// has built up, so quick repeated taps cannot request several ads.
			if(_onVideoBtn)
			{
				_videoBtnTime+=Time.deltaTime;
				if(_videoBtnTime>0.2f)
				{
					_videoBtnTime=0;
					_onVideoBtn=false;
					VideoBtn.enabled=true;
				}
			}
        }
		protected override void OnClose (bool isShutdown, object userData)
		{
			base.OnClose(isShutdown, userData);
			// The pools are cleared because InitPlayerGetWeapon and OnOpen append to them on every
			// opening.
			_game.Resume();
			_playerGetTools.Clear();
			_chickenAndGold.Clear();
			_toolWeightWeapon.Clear();
			_toolWeightEquip.Clear();
			GameEntry.Event.Fire(this,CanOpenPanelEventArgs.Create(true));
			if(_weapons!=null)
			{
				for(int i=0;i<_weapons.Count;i++)
				{
					if(_weapons[i]!=null)
					{
						Destroy(_weapons[i]);
					}
				}
			}	
		}
		private void OnLoadSuccess(string assetName, object asset, float duration, object userData)
		{
			LoadContent content= (LoadContent)userData;
			if(content==null)
			{
				Debug.LogError("GetToolPanel LoadContent is null ");
				return;
			}
			if(content.Node==null)
			{
				Debug.LogError("GetToolPanel LoadContent Node is null");
				return;
			}
			Sprite tempSprite = null;
			// A Texture2D is wrapped in a sprite that covers the whole texture with a centred
			// pivot, and a Sprite is used as it is.
			if (asset as Texture2D)
			{
				Texture2D texture = (Texture2D)asset;
				tempSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				tempSprite.name = texture.name;
			}
			else if (asset as Sprite)
			{
				tempSprite = (Sprite)asset;
			}			
			if(tempSprite!=null)
			{
				content.Node.sprite=tempSprite;
				content.Node.SetNativeSize();
				content.Node.transform.localScale=content.Double;
				// Another load for the same name may have finished first, so the sprite is added
				// to the cache only when it is absent.
				if(!Global.Instance.LoadedImage.ContainsKey(content.Name))
				{
					Global.Instance.LoadedImage.Add(content.Name,tempSprite);
				}
			}
			else
			{
				Debug.LogError("GetToolPanel tempSprite is null");
			}
		}
		private void OnLoadFailed(string assetName, LoadResourceStatus status, string errorMessage, object userData)
		{
			Debug.Log("加载失败+"+assetName);
		}
		private void LoadImage(Image node,string loadPath,string resourceName, Vector3 iconScale)
		{
			var loadedImag=Global.Instance.LoadedImage;
			if(loadedImag.ContainsKey(resourceName))
			{
				loadedImag.TryGetValue(resourceName,out Sprite sprite);
				node.sprite=sprite;
				node.SetNativeSize();
				node.transform.localScale=iconScale;
			}
			else
			{
				LoadContent loadContent=new LoadContent();
				loadContent.Node=node;
				loadContent.Name=resourceName;
				loadContent.Double=iconScale;
				GameEntry.Resource.LoadAsset(AssetUtility.GetUIAtlas(loadPath), _loadAssetCallbacks,loadContent);
			}
		}
		private void InitPlayerGetWeapon()
		{
			var weaponData=GameEntry.DataTable.GetDataTable<TBWeaponBase>();
			var equipData=GameEntry.DataTable.GetDataTable<TBEquipBase>();
			var playerHasWeapon=Global.Instance.GetWeapons();
			var playerHasEquip=Global.Instance.GetEquips();
            for (var i = 0; i < playerHasWeapon.Count; i++)
            {
				var weapon=weaponData.GetDataRow(playerHasWeapon[i]);
				if(weapon.Type==1)
				{
					var tool=new ToolData();
					tool.ID=weapon.Id;
					tool.ToolWeight=int.Parse(weapon.Rarity);
					_toolWeightWeapon.Add(tool);
				}
            }
            for (var i = 0; i < playerHasEquip.Count; i++)
            {
				var equip=equipData.GetDataRow(playerHasEquip[i]);
				var tool=new ToolData();
				tool.ID=equip.Id;
				tool.ToolWeight=int.Parse(equip.Rarity);
				_toolWeightEquip.Add(tool);
            }
			// Equip 50009 is added whenever the run data holds it, separately from Global's equip
			// list.
			if(NowGameData.Instance.HasEquipId(50009))
			{
				var equip=equipData.GetDataRow(50009);
				var tool=new ToolData();
				tool.ID=equip.Id;
				tool.ToolWeight=int.Parse(equip.Rarity);
				_toolWeightEquip.Add(tool);
			}
		}
		private void RefreshAttribute()
		{	
			if(_player==null)
			{
				Debug.LogError("Player is null");
				return;
			}
			List<string> attributeStr=new List<string>{"MaxHp","Armor","Recovery","MoveSpeed","Power","Cooldown","Amount","Area","Duration","BulletSpeed","Luck","Magnitue","Greed","Curse","Growth"};
			for (var i = 0; i < attributeStr.Count; i++)
			{
				var value=_player.GetAttributeFieldValue(attributeStr[i]);
				if(attributeStr[i]=="MaxHp")
				{
					// MaxHp is shown floored, with no sign or percent.
					value=Mathf.FloorToInt(value);
					_valueText[i].text=value.ToString();
				}
				else if(attributeStr[i]=="Recovery")
				{
					// Recovery is rounded to two decimals, for example 0.456 becomes 0.46.
					value=Mathf.Round(value*100)/100;
					if(value!=0)
					{
						_valueText[i].text=value.ToString();
					}
					else
					{
						_valueText[i].text="一";
					}
				}
				else if(attributeStr[i]=="Armor"||attributeStr[i]=="Amount")
				{
					value=Mathf.FloorToInt(value);
					if(value!=0)
					{
						_valueText[i].text="+"+value.ToString();
					}
					else
					{
						_valueText[i].text="一";
					}
				}
				else if(attributeStr[i]=="Cooldown")
				{
					// Cooldown is measured from 1 and shown as a percent without a plus sign, for
					// example 0.9 becomes -0.1, then "-10%".
					value--;
					value=Mathf.Round(value*100);
					if(value!=0)
					{
						_valueText[i].text=value.ToString()+"%";
					}
					else
					{
						_valueText[i].text="一";
					}
				}
				else if(attributeStr[i]=="MoveSpeed")
				{
					// MoveSpeed is measured from 0.6, for example 0.66 becomes 0.06, then "+6%".
					value-=0.6f;
					value=Mathf.Round(value*100);
					if(value!=0)
					{
						_valueText[i].text="+"+value.ToString()+"%";
					}
					else
					{
						_valueText[i].text="一";
					}
				}
				else
				{
					// The remaining attributes are measured from 1, for example 1.25 becomes
					// "+25%".
					value--;
					value=Mathf.Round(value*100);
					if(value!=0)
					{
						_valueText[i].text="+"+value.ToString()+"%";
					}
					else
					{
						_valueText[i].text="一";
					}
				}
			}
		}
		private void RefreshTitle()
		{
			TitleText.text=_level.ToString();
		}
		private void RefreshTipMessage(int weaponId,Vector3 pos)
		{
			Tip.gameObject.SetActive(true);
			Vector3 vector3=RectTransformUtility.WorldToScreenPoint(_camera, pos);
			RectTransformUtility.ScreenPointToLocalPointInRectangle(MessContent,vector3,_camera, out Vector2 pos2);
			MessTran.anchoredPosition=pos2;
			var weaponData=GameEntry.DataTable.GetDataTable<TBWeaponBase>();
			var equipData=GameEntry.DataTable.GetDataTable<TBEquipBase>();
			var weapon=weaponData.GetDataRow(weaponId);
			var equip=equipData.GetDataRow(weapon.WeaponNeed);
			var evoed=weaponData.GetDataRow(weapon.EvolveTo);
			var name=weapon.Icon;
			var loadPath="Public/"+name;
			LoadImage(NeedImagee1,loadPath,name,new Vector3(0.5f,0.5f,0.5f));
			var name2=equip.Icon;
			var loadPath2="Public/"+name2;
			LoadImage(NeedImagee2,loadPath2,name2,new Vector3(0.5f,0.5f,0.5f));
			var name3=evoed.Icon;
			var loadPath3="Public/"+name3;
			LoadImage(FinalImage,loadPath3,name3,new Vector3(0.5f,0.5f,0.5f));
			DescribeText.text=weapon.Name+"满级，且拥有"+equip.Name+"可以在宝箱中将"+evoed.Name+"进化";
		}
		private void OnClickCloseTip()
		{
			Game.PlaySound("UI",5,false);
			Tip.gameObject.SetActive(false);		
		}
		private void OnClickVideo()
		{
			Game.PlaySound("UI",5,false);
			_onVideoBtn=true;
			VideoBtn.enabled=false;
			// Ad results are passed to GetReward. The button stays disabled until OnUpdate turns
			// it back on.
			MelneTec.AdManager.Instance.ShowRewardedAd("10002",MelneTec.ADType.GetNext,(s)=>GetReward(s));			
		}
		private void GetReward(string result)
		{
			switch (result)
			{
				case "AdShow":
					MelneTec.AdManager.Instance.SendRewardAdShowEvent(MelneTec.ADType.GetNext);					
					break;
				case "AdClick":					
					MelneTec.AdManager.Instance.SendRewardAdClickEvent(MelneTec.ADType.GetNext);
					break;
				// Only a successful ad hides the button and redraws the cards; the other results
				// just report events.
				case "AdSuccess":
					VideoBtn.gameObject.SetActive(false);
					RefreshToolData();
					MelneTec.AdManager.Instance.SendRewardAdSuccessEvent(MelneTec.ADType.GetNext);
					break;
				case "AdFail":				
					MelneTec.AdManager.Instance.SendRewardAdFailEvent(MelneTec.ADType.GetNext);
					break;
				default:
					break;
			}	

		}
		private void RefreshToolData()
		{
			// The chance of a fourth card is 1 - 1/Luck, for example Luck 1.25 gives 0.2 and Luck
			// 1 gives 0.
			var roll=UnityEngine.Random.Range(0f,1f);
			var fourthCardChance=1f-1f/_player.GetAttributeFieldValue("Luck");
			bool haveTreasureFive=roll<fourthCardChance;
			int count=0;
			if(haveTreasureFive)
			{
				count=4;
			}
			else
			{
				count=3;
			}
			var playerWeapon=NowGameData.Instance.GetPlayerWeapon();
			var playerEquip=NowGameData.Instance.GetPlayerEquip();
			List<ToolData> toolWeightHas=new List<ToolData>();
			List<ToolData> tempWeaponData=new List<ToolData>();
			List<int> weaponEvoed=new List<int>();
			List<ToolData> tempEquipData=new List<ToolData>();
			List<int> equipEvoed=new List<int>();
			var weaponData=GameEntry.DataTable.GetDataTable<TBWeaponBase>();
			var equipData=GameEntry.DataTable.GetDataTable<TBEquipBase>();
			// An owned weapon at or above MaxLevel goes to weaponEvoed and is excluded. Otherwise
			// the same ToolData object goes into both tempWeaponData and toolWeightHas.
			foreach(var w in playerWeapon)
			{
				var weapon=weaponData.GetDataRow(w.Key);
				if(w.Value>=int.Parse(weapon.MaxLevel))
				{
					weaponEvoed.Add(w.Key);
				}
				else
				{
					var tool=new ToolData();
					tool.ID=w.Key;
					tool.ToolWeight=int.Parse(weapon.Rarity);
					tempWeaponData.Add(tool);
					toolWeightHas.Add(tool);
				}
			}
			foreach(var e in playerEquip)
			{
				var equip=equipData.GetDataRow(e.Key);
				if(e.Value>=int.Parse(equip.MaxLevel))
				{
					equipEvoed.Add(e.Key);
				}
				else
				{
					var tool=new ToolData();
					tool.ID=e.Key;
					tool.ToolWeight=int.Parse(equip.Rarity);
					tempEquipData.Add(tool);
					toolWeightHas.Add(tool);
				}
			}
			// Each entry added to tools takes the previous entry's total plus its own weight, for
			// example weights 10, 5 and 20 give totals 10, 15 and 35.
			List<ToolData> tools=new List<ToolData>();
			// With six weapons and six equips all at max level, only the chicken and money
			// remain. Their totals are cumulative, so money's total is money's rarity plus the
			// chicken's rarity.
			if(toolWeightHas.Count==0&&playerWeapon.Count>=6&&playerEquip.Count>=6)
			{
				var dataTableItmeBase=GameEntry.DataTable.GetDataTable<TBItemBase>();
				var chicken=new ToolData();
				chicken.ID=dataTableItmeBase.GetDataRow(60004).Id;
				chicken.ToolWeight=int.Parse(dataTableItmeBase.GetDataRow(60004).Rarity);
				chicken.AddToolWeight=int.Parse(dataTableItmeBase.GetDataRow(60004).Rarity);
				var money=new ToolData();
				money.ID=dataTableItmeBase.GetDataRow(60006).Id;
				money.ToolWeight=int.Parse(dataTableItmeBase.GetDataRow(60006).Rarity);
				money.AddToolWeight=int.Parse(dataTableItmeBase.GetDataRow(60006).Rarity)+chicken.ToolWeight;
				tools.Add(chicken);
				tools.Add(money);
			}
			else if(playerWeapon.Count>=6&&playerEquip.Count>=6)
			{
				for(var i=0;i<tempWeaponData.Count;i++)
				{
					var tool=new ToolData();
					if(tools.Count==0)
					{
						tool.ID=tempWeaponData[i].ID;
						tool.AddToolWeight=tempWeaponData[i].ToolWeight;
					}
					else
					{
						tool.ID=tempWeaponData[i].ID;
						tool.AddToolWeight=tools[tools.Count-1].AddToolWeight+tempWeaponData[i].ToolWeight;
					}
					tools.Add(tool);
				}
				for(var i=0;i<tempEquipData.Count;i++)
				{
					var tool=new ToolData();
					if(tools.Count==0)
					{
						tool.ID=tempEquipData[i].ID;
						tool.AddToolWeight=tempEquipData[i].ToolWeight;
					}
					else
					{
						tool.ID=tempEquipData[i].ID;
						tool.AddToolWeight=tools[tools.Count-1].AddToolWeight+tempEquipData[i].ToolWeight;
					}
					tools.Add(tool);
				}
			}
			else if(playerWeapon.Count>=6)
			{
				for(var i=0;i<tempWeaponData.Count;i++)
				{
					var tool=new ToolData();
					if(tools.Count==0)
					{
						tool.ID=tempWeaponData[i].ID;
						tool.AddToolWeight=tempWeaponData[i].ToolWeight;
					}
					else
					{
						tool.ID=tempWeaponData[i].ID;
						tool.AddToolWeight=tempWeaponData[i].ToolWeight+tools[tools.Count-1].AddToolWeight;
					}
					tools.Add(tool);
				}
				for(var i=0;i<_toolWeightEquip.Count;i++)
				{
					if(!equipEvoed.Contains(_toolWeightEquip[i].ID))
					{
						var tool=new ToolData();
						if(tools.Count==0)
						{
							tool.ID=_toolWeightEquip[i].ID;
							tool.AddToolWeight=_toolWeightEquip[i].ToolWeight;
						}
						else
						{
							tool.ID=_toolWeightEquip[i].ID;
							tool.AddToolWeight=_toolWeightEquip[i].ToolWeight+tools[tools.Count-1].AddToolWeight;
						}
						tools.Add(tool);
					}
				}
			}
			else if(playerEquip.Count>=6)
			{
				for(var i=0;i<tempEquipData.Count;i++)
				{
					var tool=new ToolData();
					if(tools.Count==0)
					{
						tool.ID=tempEquipData[i].ID;
						tool.AddToolWeight=tempEquipData[i].ToolWeight;
					}
					else
					{
						tool.ID=tempEquipData[i].ID;
						tool.AddToolWeight=tempEquipData[i].ToolWeight+tools[tools.Count-1].AddToolWeight;
					}
					tools.Add(tool);
				}
				for(var i=0;i<_toolWeightWeapon.Count;i++)
				{
					if(!weaponEvoed.Contains(_toolWeightWeapon[i].ID))
					{
						var tool=new ToolData();
						if(tools.Count==0)
						{
							tool.ID=_toolWeightWeapon[i].ID;
							tool.AddToolWeight=_toolWeightWeapon[i].ToolWeight;
						}
						else
						{
							tool.ID=_toolWeightWeapon[i].ID;
							tool.AddToolWeight=_toolWeightWeapon[i].ToolWeight+tools[tools.Count-1].AddToolWeight;
						}
						tools.Add(tool);
					}
				}
			}
			else
			{
				for(var i=0;i<_toolWeightWeapon.Count;i++)
				{
					if(!weaponEvoed.Contains(_toolWeightWeapon[i].ID))
					{
						var tool=new ToolData();
						if(tools.Count==0)
						{
							tool.ID=_toolWeightWeapon[i].ID;
							tool.AddToolWeight=_toolWeightWeapon[i].ToolWeight;
						}
						else
						{
							tool.ID=_toolWeightWeapon[i].ID;
							tool.AddToolWeight=_toolWeightWeapon[i].ToolWeight+tools[tools.Count-1].AddToolWeight;
						}
						tools.Add(tool);
					}
				}
				for(var i=0;i<_toolWeightEquip.Count;i++)
				{
					if(!equipEvoed.Contains(_toolWeightEquip[i].ID))
					{
						var tool=new ToolData();
						if(tools.Count==0)
						{
							tool.ID=_toolWeightEquip[i].ID;
							tool.AddToolWeight=_toolWeightEquip[i].ToolWeight;
						}
						else
						{
							tool.ID=_toolWeightEquip[i].ID;
							tool.AddToolWeight=_toolWeightEquip[i].ToolWeight+tools[tools.Count-1].AddToolWeight;
						}
						tools.Add(tool);
					}
				}
			}
			// For each evolved ID, the first matching entry is removed; the running totals are not
			// rebuilt.
			var evoedWeapons=NowGameData.Instance.GetPlayerEvoed();
			for(var j=0;j<evoedWeapons.Count;j++)
			{
				for(var i=0;i<tools.Count;i++)
				{
					if(tools[i].ID==evoedWeapons[j])
					{
						tools.RemoveAt(i);
						break;
					}
				}
			}
			// An owned item can be in both lists, which is why RandomTool removes each pick from
			// every list.
			RandomTool(count,toolWeightHas,tools);
		}
		private void OnClickItemBtn(int tid,int toolClass)
		{
			Game.PlaySound("UI",5,false);
			List<ToolSendMessage> tools=new List<ToolSendMessage>();
			ToolSendMessage tool=new ToolSendMessage();
			tool.Tid=tid;
			tool.ToolClass=toolClass;
			tools.Add(tool);
			GameEntry.Event.Fire(this,GetWeaponAndEquipEventArgs.Create(tools,false));
			if(toolClass==1)
			{
				NowGameData.Instance.AddPlayerWeapon(tid,1,false);
				if(NowGameData.Instance.GetPlayerWeapon().Count>6)
				{
					Debug.LogError("武器越界");
				}
			}
			else if(toolClass==2)
			{
				NowGameData.Instance.AddPlayerEquip(tid,1);
				if(NowGameData.Instance.GetPlayerEquip().Count>6)
				{
					Debug.LogError("装备越界");
				}
			}
			var strWeapon=JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerWeapon());
			var strEquip=JsonConvert.SerializeObject(NowGameData.Instance.GetPlayerEquip());
			var str=JsonConvert.SerializeObject(_playerGetTools);
			MelneTec.AdManager.Instance.SendSelectWeaponEvent(NowGameData.Instance.GoldNum, _player.GetPlayerID(),_game.GetScene().SceneId, _level, _game.GetScene().GameTime, NowGameData.Instance.KillNum,_playerGetTools.Count,strWeapon, strEquip,str,tid,_game.HardIndex);
			Close(true);

		}
		private void RandomTool(int count,List<ToolData> tools,List<ToolData> playerCanChoose)
		{
			if(_playerGetTools==null)
			{
				_playerGetTools=new List<int>();
			}
			else
			{
				_playerGetTools.Clear();
			}
			var toolId= GetToolId(tools,playerCanChoose,out List<ToolData> tempTools);		
			for(int i=0;i<playerCanChoose.Count;i++)
			{
				if(playerCanChoose[i].ID==toolId)
				{
					playerCanChoose.RemoveAt(i);
					break;
				}
			}
			for(int i=0;i<tempTools.Count;i++)
			{
				if(tempTools[i].ID==toolId)
				{
					tempTools.RemoveAt(i);
					break;
				}
			}
			for(int i=0;i<_chickenAndGold.Count;i++)
			{
				if(_chickenAndGold[i].ID==toolId)
				{
					_chickenAndGold.RemoveAt(i);
					break;
				}
			}
			if(toolId!=0)
			{
				_playerGetTools.Add(toolId);
			}

			// tempTools is the list the first draw took from, minus that pick, or a new empty list
			// when the first draw came from _chickenAndGold.
			var toolId2= GetToolId(tempTools,playerCanChoose,out List<ToolData> tempTools2);
			for(int i=0;i<playerCanChoose.Count;i++)
			{
				if(playerCanChoose[i].ID==toolId2)
				{
					playerCanChoose.RemoveAt(i);
					break;
				}
			}
			for(int i=0;i<tempTools.Count;i++)
			{
				if(tempTools[i].ID==toolId2)
				{
					tempTools.RemoveAt(i);
					break;
				}
			}
			for(int i=0;i<_chickenAndGold.Count;i++)
			{
				if(_chickenAndGold[i].ID==toolId2)
				{
					_chickenAndGold.RemoveAt(i);
					break;
				}
			}
			if(toolId2!=0)
			{
				_playerGetTools.Add(toolId2);
			}
			// When both pools are empty there is nothing left to draw, so the cards are shown
			// early.
			if(playerCanChoose.Count==0&&_chickenAndGold.Count==0)
			{
				ShowTool();
				return;
			}
			var toolId3=WeightChooseID(playerCanChoose,8);
			for(int i=0;i<playerCanChoose.Count;i++)
			{
				if(playerCanChoose[i].ID==toolId3)
				{
					playerCanChoose.RemoveAt(i);
					break;
				}
			}
			for(int i=0;i<_chickenAndGold.Count;i++)
			{
				if(_chickenAndGold[i].ID==toolId3)
				{
					_chickenAndGold.RemoveAt(i);
					break;
				}
			}
			if(toolId3!=0)
			{
				_playerGetTools.Add(toolId3);
			}
			if(playerCanChoose.Count==0&&_chickenAndGold.Count==0)
			{
				ShowTool();
				return;
			}
			// Only when RefreshToolData rolled for four cards.
			if(count>3)
			{
				for(int i=0;i<playerCanChoose.Count;i++)
				{
					if(playerCanChoose[i].ID==toolId3)
					{
						playerCanChoose.RemoveAt(i);
						break;
					}
				}
				var toolId4=WeightChooseID(playerCanChoose,9);
				if(toolId4!=0)
				{
					_playerGetTools.Add(toolId4);
				}
			}
			ShowTool();
		}
		private void ShowTool()
		{
			var weaponData=GameEntry.DataTable.GetDataTable<TBWeaponBase>();
			var equipData=GameEntry.DataTable.GetDataTable<TBEquipBase>();
			var itemData=GameEntry.DataTable.GetDataTable<TBItemBase>();
			var weapons=NowGameData.Instance.GetPlayerWeapon();
			var equips=NowGameData.Instance.GetPlayerEquip();
			if(_items!=null)
			{
				for(var i=0;i<_items.Count;i++)
				{
					Destroy(_items[i].ItemEntity);
				}
			}	
			for(var i=0;i<_playerGetTools.Count;i++)
			{
				var toolItem=Instantiate(Item,ItemContent.transform);
				var name=toolItem.transform.Find("Name").GetComponent<Text>();
				var messBtn=toolItem.transform.Find("EvoSign").GetComponent<Button>();
				var icon=toolItem.transform.Find("Icon").GetComponent<Image>();
				var describe=toolItem.transform.Find("Describe").GetComponent<Text>();
				var level=toolItem.transform.Find("Icon/Text").GetComponent<Text>();
				var newSign=toolItem.transform.Find("Icon/Sign").gameObject;
				toolItem.SetActive(true);
				var levelItem=new LevelItem();
				levelItem.ItemID=_playerGetTools[i];
				levelItem.NameText=name;
				levelItem.ItemMessage=messBtn;
				levelItem.ItemImage=icon;
				levelItem.DescribeText=describe;
				levelItem.ItemEntity=toolItem;
				levelItem.ItemButton=toolItem.GetComponent<Button>();
				levelItem.LevelText=level;
				levelItem.NewSign=newSign;
				if(weaponData.GetDataRow(_playerGetTools[i])!=null)
				{
					levelItem.ToolClass=1;
					levelItem.Name=weaponData.GetDataRow(_playerGetTools[i]).Name;
					var temLevel=1;
					if(weapons.TryGetValue(_playerGetTools[i], out int currentLv))
					{
						temLevel=currentLv+1;
						levelItem.NewSign.SetActive(false);
					}
					else
					{
						levelItem.NewSign.SetActive(true);
					}
					levelItem.level=temLevel;
					// A weapon description has one '|'-separated part per level, so level 3 uses
					// the third part. With too few parts the last one is used and an error is
					// logged.
					var des=weaponData.GetDataRow(_playerGetTools[i]).Desc.Split(new char[1]{'|'});
					if(des.Length<temLevel)
					{
						Debug.LogError(levelItem.ItemID+"+"+des.Length+"+"+temLevel);
						levelItem.Describe=des[des.Length-1];
					}
					else
					{
						levelItem.Describe=des[temLevel-1];
					}
					var weapon=weaponData.GetDataRow(_playerGetTools[i]);
					// The evolve hint is shown only for a Type 1 weapon whose required equip is
					// owned and whose evolved row has Skillseection 1.
					if(weapon.Type==1)
					{
						var needId=weapon.WeaponNeed;
						var evoed=weaponData.GetDataRow(weapon.EvolveTo);
						if(equips.ContainsKey(needId)&&weaponData.GetDataRow(weapon.EvolveTo).Skillseection==1)
						{
							var name1=weaponData.GetDataRow(levelItem.ItemID).Name;
							var name2=equipData.GetDataRow(needId).Name;
							levelItem.ItemMessage.gameObject.SetActive(true);
							// levelItem is declared inside the loop, so each closure refers to its
							// own card.
							levelItem.ItemMessage.onClick.AddListener(()=>{
									RefreshTipMessage(levelItem.ItemID,levelItem.ItemMessage.transform.position);
							});
						}
						else
						{
							levelItem.ItemMessage.gameObject.SetActive(false);
						}
					}
					else
					{
						levelItem.ItemMessage.gameObject.SetActive(false);
					}
					var iconName=weaponData.GetDataRow(_playerGetTools[i]).Icon;
					var loadPath="Public/"+iconName;
					LoadImage(levelItem.ItemImage,loadPath,iconName,new Vector3(1f,1f,1f));
				}
				else if(equipData.GetDataRow(_playerGetTools[i])!=null)
				{
					var equip=equipData.GetDataRow(_playerGetTools[i]);
					levelItem.ToolClass=2;
					levelItem.Name=equip.Name;
					var temLevel=1;
					if(equips.TryGetValue(_playerGetTools[i], out int currentLv))
					{
						temLevel=currentLv+1;
						levelItem.NewSign.SetActive(false);
					}
					else
					{
						levelItem.NewSign.SetActive(true);
					}
					levelItem.level=temLevel;
					levelItem.Describe=equip.Desc;
					var needId=0;
					// needId stays 0 unless RelatedWeapon has text, which is then parsed as the
					// weapon ID.
					if(equip.RelatedWeapon!="")
					{
						needId=int.Parse(equip.RelatedWeapon);
					}
					if(weapons.TryGetValue(needId, out int needLv))
					{
						var evoed=weaponData.GetDataRow(needId);
						// Whether the hint shows depends on the EvolveWeapon row, while the tip
						// itself shows the recipe of the related weapon.
						if(weaponData.GetDataRow(int.Parse(equip.EvolveWeapon)).Skillseection==1)
						{
							var name1=weaponData.GetDataRow(needId).Name;
							var name2=equipData.GetDataRow(levelItem.ItemID).Name;
							levelItem.ItemMessage.gameObject.SetActive(true);
							levelItem.ItemMessage.onClick.AddListener(()=>{
									RefreshTipMessage(needId,levelItem.ItemMessage.transform.position);
							});
						}
						else
						{
							levelItem.ItemMessage.gameObject.SetActive(false);
						}
					}
					else
					{
						levelItem.ItemMessage.gameObject.SetActive(false);
					}
					var iconName=equip.Icon;
					var loadPath="Public/"+iconName;
					LoadImage(levelItem.ItemImage,loadPath,iconName,new Vector3(1f,1f,1f));
				}
				else
				{
					// IDs in neither the weapon nor the equip table are treated as class 3 items
					// at level 1, with no hint.
					levelItem.NewSign.SetActive(false);
					levelItem.level=1;
					var item=itemData.GetDataRow(_playerGetTools[i]);
					if(item==null)
					{
						Debug.LogError(_playerGetTools[i]);
					}
					levelItem.ToolClass=3;
					levelItem.Name=item.Name;
					levelItem.Describe=item.Desc;
					levelItem.ItemMessage.gameObject.SetActive(false);
					var iconName=item.Icon;
					var loadPath="Public/"+iconName;
					LoadImage(levelItem.ItemImage,loadPath,iconName,new Vector3(1f,1f,1f));
				}
				levelItem.ItemButton.onClick.RemoveAllListeners();
				// Passes the card's ID and class, so OnClickItemBtn knows whether to add a weapon,
				// an equip or only fire the event.
				levelItem.ItemButton.onClick.AddListener(()=>{
					OnClickItemBtn(levelItem.ItemID,levelItem.ToolClass);
				});
				levelItem.Init();
				_items.Add(levelItem);
			}
		}
		private int GetToolId(List<ToolData> tools,List<ToolData> playerCanChoose,out List<ToolData> tempTools)
		{
			if(tools.Count>0)
			{
				var chooseWeapon=UnityEngine.Random.Range(0f,1f);
				var offset=0;
				if(_level/2==0)
				{
					offset=2;
				}
				else
				{
					offset=1;
				}
				// For example, with Luck 2 and offset 1 the threshold is 1 + 0.3 - 0.5 = 0.8, so
				// an owned upgrade is chosen 80% of the time.
				var chooseWeaponWeight=1f+0.3f*offset-1f/_player.GetAttributeFieldValue("Luck");
				if(chooseWeapon<chooseWeaponWeight)
				{
					// The running totals are rebuilt on every call, so they stay valid after
					// earlier removals from this list.
					for(var i=0;i<tools.Count;i++)
					{
						if(i==0)
						{
							tools[i].AddToolWeight=tools[i].ToolWeight;
						}
						else
						{
							tools[i].AddToolWeight=tools[i - 1].AddToolWeight+tools[i].ToolWeight;
						}
					}
					var toolId=WeightChooseID(tools,10);
					int toolIndex=0;
					// Searches from the end for the chosen ID; when nothing matches, toolIndex
					// stays 0 and the first entry is removed.
					for(int i=tools.Count-1;i>=0;i--)
					{
						if(toolId==tools[i].ID)
						{
							toolIndex=i;
							toolId=tools[i].ID;
							break;
						}
					}
					// The drawn entry is removed so the second call cannot return it again.
					tools.RemoveAt(toolIndex);
					tempTools=tools;
					return toolId;
				}
				else
				{
					tempTools=tools;
					// tempTools keeps the upgrade list unchanged for the second draw.
					return WeightChooseID(playerCanChoose,3);
				}
			}
			else if(tools.Count==0&&playerCanChoose.Count!=0)
			{
				tempTools=tools;
				return WeightChooseID(playerCanChoose,2);
			}
			else
			{
				// Both lists are empty, so the draw comes straight from the fallback pool.
				tempTools=new List<ToolData>();
				return WeightChooseID(_chickenAndGold,1);
			}
		}
		private int WeightChooseID(List<ToolData> toolWeight,int idex)
		{
			// An empty list takes in all of the fallback pool, and the shared pool is then
			// cleared. The caller's list is changed, and the fallback can fill only one list.
			if(toolWeight.Count==0&&_chickenAndGold.Count!=0)
			{
				for(int i=0;i<_chickenAndGold.Count;i++)
				{
					toolWeight.Add(_chickenAndGold[i]);
				}
				_chickenAndGold.Clear();
			}
			// With the shared list already used up, nothing is left to draw: 0 means no pick.
			if(toolWeight.Count==0)
			{
				return 0;
			}
			int toolId=0;
			// The roll is taken from 0 up to the last running total, so the list must already hold
			// cumulative totals in order.
			var roll= UnityEngine.Random.Range(0,toolWeight[toolWeight.Count-1].AddToolWeight);
			for(int i=toolWeight.Count-1;i>=0;i--)
			{
				if(i==0)
				{
					toolId=toolWeight[i].ID;
				}
				if(roll>toolWeight[i].AddToolWeight)
				{
					var nextIndex=i+1;
					if(nextIndex>=toolWeight.Count)
					{
						nextIndex=toolWeight.Count-1;
						// A roll above the last total is clamped to the last entry.
						toolId=toolWeight[nextIndex].ID;
						break;

					}
					toolId=toolWeight[nextIndex].ID;
					break;
				}
			}			
			return toolId;
		}
         
        private class LevelItem
        {
			public int ItemID;
			public int ToolClass;
			public Text NameText;
			public string Name;
			public GameObject ItemEntity;
			public Button ItemButton;
			public Button ItemMessage;
			public Image ItemImage;
			public Text DescribeText;
			public string Describe;
			public Text LevelText;
			public int level;
			public GameObject NewSign;
			public void Init()
			{
				NameText.text=Name;
				DescribeText.text=Describe.Replace("\\n","\n");
				LevelText.text="Lv"+level.ToString();
			}
        }
    }
}
