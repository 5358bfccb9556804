/*
 * A dropped item in the world: InitData reads its table row by Tid, computes Count, registers it
 * with the scene and parents it under the object tagged World. While alive it listens for
 * BombEventsArgs, and on that event AddXP items get a FollowTaget component aimed at the player.
 * DestroyOwer fires MeetDropItemEventArgs, unregisters the item and hands it back through the
 * scene's Recycle entry for its Tid, falling back to Destroy; DestroyOnly unregisters and recycles
 * without the event.
 */
using TelroDor;
using UnityEngine;
/*
 * 符石类
 */
public class DropItem : MonoBehaviour
{
    public int Tid;
    public Vector3 StartPos;
    public float Count;
    public string ItemClass;
    public float value;
    private GameObject Node;
    private Game _game;
    protected Scene _scene;

    protected float radiusBase;

    private void Start()
    {
        Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
        _scene = game.GetScene();

        GameEntry.Event.Subscribe(BombEventsArgs.EventId, SetStart);
    }

    private void OnDestroy()
    {
        GameEntry.Event.Unsubscribe(BombEventsArgs.EventId, SetStart);
    }

    /// <summary>
    /// Tid and StartPos are read here, so set them before calling.
    /// </summary>
    public void InitData()
    {
        Node = GameObject.FindGameObjectWithTag("World");

        //程序表里边获取这个数据
        TBItemBase RecordData = GameEntry.DataTable.GetDataTable<TBItemBase>().GetDataRow(Tid);

        ItemClass = RecordData.UseEffect;
        gameObject.transform.position = StartPos;
        float xishuvalue;

        if (_scene == null)
        {
            Game game = ((ProcedureMain)GameEntry.Procedure.CurrentProcedure).GetGame();
            _game = game;
            _scene = _game.GetScene();
        }
        xishuvalue = _scene.GetPlayer().GetAttributeFieldValue("Growth");

        if (RecordData.UseEffect == "AddXP")
        {
            // XP amount is value × BonusValue × the player's Growth; value 2, BonusValue "5" and
            // Growth 1.5 give 15.
            Count = value * int.Parse(RecordData.BonusValue) * xishuvalue;
        }
        else if (RecordData.BonusValue != "")
        {
            // Other items take only the first '|' entry: "3|8" gives 3.
            string[] RangeStr = RecordData.BonusValue.Split('|');
            Count = int.Parse(RangeStr[0]);
        }
        else
        {
            Count = 0;
        }
        _scene.AddDropItem(this);
        if (Node == null)
        {
            Node = GameObject.FindGameObjectWithTag("World");
        }
        gameObject.transform.parent = Node.transform;
        gameObject.transform.position = StartPos;
    }

    public GameObject GetGameObject()
    {
        return gameObject;
    }

    /// <summary>
    /// 拿到道具后修改UI
    /// </summary>
    public void DestroyOwer()
    {
        GameEntry.Event.Fire(this, MeetDropItemEventArgs.Create(true, this));

        _scene.RemoveDropItem(this);

        //先关脚本
        var ic = gameObject.GetComponent<FollowTaget>();
        if (ic != null)
        {
            // The follower and this script are disabled before recycling so a reused object does
            // not keep following the player.
            ic.enabled = false;
        }
        this.enabled = false;

        if (_scene.GetDropItem().ContainsKey(Tid))
        {
            _scene.GetDropItem()[Tid].Recycle(gameObject);
        }
        else
        {
            if (gameObject != null)
                Destroy(gameObject);
        }
    }

    public void DestroyOnly()
    {
        _scene.RemoveDropItem(this);

        //先关脚本
        this.enabled = false;
        // Indexed directly, with no Destroy fallback: a Tid with no entry makes the indexer throw.
        _scene.GetDropItem()[Tid].Recycle(gameObject);
    }

    private void SetStart(object sender, GameFramework.Event.GameEventArgs e)
    {
        // Unity's overloaded check: false once this component has been destroyed, so a late event
        // is ignored.
        if (this != null)
        {
            if (ItemClass == "AddXP")
            {
                if (gameObject != null)
                {
                    var ic = gameObject.GetOrAddComponent<FollowTaget>();
                    if (ic != null)
                    {
                        // IsStart keeps a repeated event from re-targeting an item that is already
                        // following.
                        if (!ic.IsStart)
                        {
                            ic.enabled = true;
                            ic.Target = _game.GetScene().GetPlayer().GetRoot();
                            ic.Ower = this;
                            ic.Duration = 0.5f;
                            ic._game = _game;
                            ic.IsStart = true;
                        }
                    }
                }
            }
        }

    }
}
