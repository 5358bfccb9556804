// Stand-in for Game Framework's procedure state machine (IFsm, IProcedureManager, ProcedureBase), written for this project.
using System;
using System.Collections.Generic;

namespace GameFramework.Fsm
{
    /// <summary>
    /// Has no members in this stub, while Game Framework's IFsm&lt;T&gt; exposes the machine's
    /// owner, states and data.
    /// </summary>
    public interface IFsm<T> where T : class
    {
    }
}

namespace GameFramework.Procedure
{
    using GameFramework.Fsm;

    public interface IProcedureManager
    {
    }

    public abstract class ProcedureBase
    {
        protected internal virtual void OnInit(IFsm<IProcedureManager> procedureOwner)
        {
        }

        protected internal virtual void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
        }

        protected internal virtual void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
        }

        /// <summary>
        /// Called here only on a state change, with isShutdown false; this stub has no shutdown and
        /// no OnDestroy, while Game Framework calls OnLeave with true and then each procedure's
        /// OnDestroy.
        /// </summary>
        protected internal virtual void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
        }

        protected void ChangeState<TState>(IFsm<IProcedureManager> fsmOwner) where TState : ProcedureBase
        {
            ProcedureFsm fsm = fsmOwner as ProcedureFsm;
            if (fsm == null)
            {
                throw new GameFrameworkException("FSM is invalid.");
            }
            fsm.ChangeState(typeof(TState));
        }
    }

    /// <summary>
    /// The one procedure state machine: holds every procedure, the current one, and switches between them.
    /// </summary>
    internal sealed class ProcedureFsm : IFsm<IProcedureManager>, IProcedureManager
    {
        private readonly List<ProcedureBase> m_Procedures = new List<ProcedureBase>();

        internal ProcedureFsm(IEnumerable<ProcedureBase> procedures)
        {
            m_Procedures.AddRange(procedures);
        }

        internal ProcedureBase Current
        {
            get;
            private set;
        }

        internal IReadOnlyList<ProcedureBase> Procedures
        {
            get
            {
                return m_Procedures;
            }
        }

        internal void Start(Type entranceType)
        {
            foreach (ProcedureBase procedure in m_Procedures)
            {
                procedure.OnInit(this);
            }
            Current = Find(entranceType);
            Current.OnEnter(this);
        }

        internal void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (Current != null)
            {
                Current.OnUpdate(this, elapseSeconds, realElapseSeconds);
            }
        }

        internal void ChangeState(Type stateType)
        {
            ProcedureBase next = Find(stateType);
            if (Current != null)
            {
                Current.OnLeave(this, false);
            }
            Current = next;
            next.OnEnter(this);
        }

        private ProcedureBase Find(Type type)
        {
            foreach (ProcedureBase procedure in m_Procedures)
            {
                if (procedure.GetType() == type)
                {
                    return procedure;
                }
            }
            throw new GameFrameworkException(string.Format("Procedure '{0}' is not available.", type.FullName));
        }
    }
}
