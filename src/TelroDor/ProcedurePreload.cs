/*
 * Starts one load for each data table type and each weapon template on entry, marking every asset
 * name pending in a flag map. The success callbacks parse the table or keep the template's
 * component, then mark that name done. Each frame, OnUpdate waits until every flag is set and the
 * settings component exists, then runs Global.Instance.Init once and changes to ProcedureMain. A
 * load that fails leaves its flag false, so the procedure keeps waiting.
 */
using System;
using System.Collections.Generic;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using UnityEngine;

namespace TelroDor
{
    /// <summary>
    /// Loads every data table and the two weapon templates, then initialises the saved profile and
    /// moves on to ProcedureMain.
    /// </summary>
    public class ProcedurePreload : ProcedureBase
    {
        /// <summary>
        /// Templates handed to every new HeroWeapons; they are loaded assets, not scene objects.
        /// </summary>
        public static AttackRound attackRound;
        /// <summary>
        /// Filled by OnLoadPrefabSuccess; ProcedureMain is not entered until that load is flagged
        /// done.
        /// </summary>
        public static PropObj propObj;

        /// <summary>
        /// Each table's asset name is its type's Name, so each type needs a matching .txt under
        /// DataTables. A new table loads once its type is listed here.
        /// </summary>
        private static readonly Type[] DataRowTypes =
        {
            typeof(TBAchievement),
            typeof(TBAudio),
            typeof(TBCharacterBase),
            typeof(TBCollect),
            typeof(TBConst),
            typeof(TBEquipBase),
            typeof(TBItemBase),
            typeof(TBLevelExp),
            typeof(TBLootTable),
            typeof(TBMonsterBase),
            typeof(TBPassiveBase),
            typeof(TBSpecialItemBase),
            typeof(TBStageBase),
            typeof(TBStageInfo),
            typeof(TBTalent),
            typeof(TBWeaponBase),
        };

        /// <summary>
        /// These names also serve as userData, which lets the shared prefab callback tell the two
        /// loads apart.
        /// </summary>
        private const string AttackRoundAsset = "AttackRound";
        private const string PropObjAsset = "PropObj";

        /// <summary>
        /// Keys are full asset names; a value stays false until that asset's success callback.
        /// </summary>
        private Dictionary<string, bool> _loadedFlag = new Dictionary<string, bool>();
        private LoadAssetCallbacks _dataTableCallbacks;
        private LoadAssetCallbacks _prefabCallbacks;
        private bool _isDone;

        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            _isDone = false;
            // Cleared on every entry so a re-entry starts all loads afresh.
            _loadedFlag.Clear();
            _dataTableCallbacks = new LoadAssetCallbacks(OnLoadDataTableSuccess, OnLoadFailure);
            _prefabCallbacks = new LoadAssetCallbacks(OnLoadPrefabSuccess, OnLoadFailure);

            foreach (Type dataRowType in DataRowTypes)
            {
                string assetName = AssetUtility.GetDataTableAsset(dataRowType.Name);
                // The name is registered before its load starts, so the map lists every expected
                // asset and OnUpdate's check covers all of them.
                _loadedFlag[assetName] = false;
                GameEntry.Resource.LoadAsset(assetName, _dataTableCallbacks, dataRowType);
            }

            foreach (string prefabName in new string[] { AttackRoundAsset, PropObjAsset })
            {
                string assetName = AssetUtility.GetPlayerAsset(prefabName);
                _loadedFlag[assetName] = false;
                GameEntry.Resource.LoadAsset(assetName, _prefabCallbacks, prefabName);
            }
        }

        /// <summary>
        /// Waits until every load has succeeded and the settings component exists; Global.Init
        /// reads both.
        /// </summary>
        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // _isDone keeps the hand-off to a single time.
            if (_isDone || GameEntry.Setting == null)
            {
                return;
            }

            // One pending entry is enough to wait another frame.
            foreach (var kv in _loadedFlag)
            {
                if (!kv.Value)
                {
                    return;
                }
            }

            // Set before Init and the state change, so later frames do nothing.
            _isDone = true;
            Global.Instance.Init();
            ChangeState<ProcedureMain>(procedureOwner);
        }

        private void OnLoadDataTableSuccess(string assetName, object asset, float duration, object userData)
        {
            Type dataRowType = (Type)userData;
            // userData carries the row type, which picks the table to create. If parsing fails,
            // the error is logged and the flag stays false.
            if (!GameEntry.DataTable.CreateDataTable(dataRowType).ParseData(asset as string))
            {
                Debug.LogError("Parse data table failure: " + assetName);
                return;
            }
            _loadedFlag[assetName] = true;
        }

        private void OnLoadPrefabSuccess(string assetName, object asset, float duration, object userData)
        {
            GameObject template = asset as GameObject;
            if (template == null)
            {
                Debug.LogError("Load prefab failure: " + assetName);
                return;
            }

            // Any name other than AttackRoundAsset is treated as the PropObj template.
            if ((string)userData == AttackRoundAsset)
            {
                attackRound = template.GetComponent<AttackRound>();
            }
            else
            {
                propObj = template.GetComponent<PropObj>();
            }
            _loadedFlag[assetName] = true;
        }

        private void OnLoadFailure(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            // Only logs; the asset's flag stays false.
            Debug.LogError("Load asset failure: " + assetName + " " + errorMessage);
        }
    }
}
