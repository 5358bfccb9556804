using GameFramework;
using GameFramework.Event;

/*
 * 刷新球的大小
 */
public class RefreshAreaRadiusEventsArgs : GameEventArgs
{
    /// <summary>
    /// 刷新范围半径事件编号。
    /// </summary>
    public static readonly int EventId = typeof(RefreshAreaRadiusEventsArgs).GetHashCode();

    /// <summary>
    /// 获取刷新范围半径事件编号。
    /// </summary>
    public override int Id
    {
        get
        {
            return EventId;
        }
    }

    /// <summary>
    /// 创建刷新范围半径事件。
    /// </summary>
    /// <returns>创建的刷新范围半径事件。</returns>
    public static RefreshAreaRadiusEventsArgs Create()
    {
        // Taken from the reference pool; there is no state to reset in Clear.
        return ReferencePool.Acquire<RefreshAreaRadiusEventsArgs>();
    }

    /// <summary>
    /// 清理刷新范围半径事件。
    /// </summary>
    public override void Clear()
    {
    }
}
