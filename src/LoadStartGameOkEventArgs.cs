/*
 * Payload-free event argument; its Id is the type's hash code, the same for every instance, and
 * instances come from ReferencePool.Acquire, so with no fields Clear has nothing to reset.
 */
using UnityEngine;
using GameFramework.Event;
using GameFramework;

/**
 * 开始游戏
 */
public class LoadStartGameOkEventArgs : GameEventArgs
{
    /// <summary>
    /// 开始游戏加载完成事件编号。
    /// </summary>
    public static readonly int EventId = typeof(LoadStartGameOkEventArgs).GetHashCode();

    /// <summary>
    /// 获取开始游戏加载完成事件编号。
    /// </summary>
    public override int Id
    {
        get
        {
            return EventId;
        }
    }

    /// <summary>
    /// 创建开始游戏加载完成事件。
    /// </summary>
    /// <returns>创建的开始游戏加载完成事件。</returns>
    public static LoadStartGameOkEventArgs Create()
    {
         return ReferencePool.Acquire<LoadStartGameOkEventArgs>();
    }

    /// <summary>
    /// 清理开始游戏加载完成事件。
    /// </summary>
    public override void Clear()
    {
    }
}
