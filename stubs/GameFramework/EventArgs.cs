// Stand-in for Game Framework's event argument base classes, written for this project: pooled, identified by Id.
using System;

namespace GameFramework
{
    public abstract class GameFrameworkEventArgs : EventArgs, IReference
    {
        public abstract void Clear();
    }

    public abstract class BaseEventArgs : GameFrameworkEventArgs
    {
        public abstract int Id
        {
            get;
        }
    }
}

namespace GameFramework.Event
{
    public abstract class GameEventArgs : BaseEventArgs
    {
    }
}
