// Stand-in for UnityGameFramework's procedure component, written for this project: creates the procedures by type name, enters the entrance one on its first Update, updates the current one every frame.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Procedure;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class ProcedureComponent : GameFrameworkComponent
    {
        public string[] AvailableProcedureTypeNames;
        public string EntranceProcedureTypeName;

        private ProcedureFsm m_Fsm;
        private bool m_Started;

        public ProcedureBase CurrentProcedure
        {
            get
            {
                return m_Fsm == null ? null : m_Fsm.Current;
            }
        }

        internal static Type FindType(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike Game Framework, which logs an error and starts no procedure when a type name is
        /// unknown, this stub throws; it also enters the entrance procedure on the first Update,
        /// not at the end of the first frame.
        /// </summary>
        private void StartProcedures()
        {
            List<ProcedureBase> procedures = new List<ProcedureBase>();
            foreach (string typeName in AvailableProcedureTypeNames ?? new string[0])
            {
                Type type = FindType(typeName);
                if (type == null || !typeof(ProcedureBase).IsAssignableFrom(type))
                {
                    throw new GameFrameworkException(string.Format("Can not find procedure type '{0}'.", typeName));
                }
                procedures.Add((ProcedureBase)Activator.CreateInstance(type));
            }
            Type entrance = FindType(EntranceProcedureTypeName ?? string.Empty);
            if (entrance == null)
            {
                throw new GameFrameworkException(string.Format("Entrance procedure '{0}' is invalid.", EntranceProcedureTypeName));
            }
            m_Fsm = new ProcedureFsm(procedures);
            m_Fsm.Start(entrance);
        }

        private void Update()
        {
            if (!m_Started)
            {
                // The first Update comes after every object's Start (the engine's frame order).
                m_Started = true;
                StartProcedures();
                return;
            }
            if (m_Fsm != null)
            {
                m_Fsm.Update(Time.deltaTime, Engine.FrameTime);
            }
        }
    }
}
