// Stand-in for UnityGameFramework's data table component and data row base, written for this project: tables created by row type, looked up by row type.
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.DataTable;

namespace UnityGameFramework.Runtime
{
    public abstract class DataRowBase : IDataRow
    {
        public abstract int Id
        {
            get;
        }

        public abstract bool ParseDataRow(string dataRowString, object userData);

        public virtual bool ParseDataRow(byte[] dataRowBytes, int startIndex, int length, object userData)
        {
            return false;
        }
    }

    public sealed class DataTableComponent : GameFrameworkComponent
    {
        private readonly Dictionary<Type, DataTableBase> m_DataTables = new Dictionary<Type, DataTableBase>();

        internal IEnumerable<DataTableBase> DataTables
        {
            get
            {
                return m_DataTables.Values;
            }
        }

        public IDataTable<T> GetDataTable<T>() where T : IDataRow
        {
            DataTableBase table;
            return m_DataTables.TryGetValue(typeof(T), out table) ? table as IDataTable<T> : null;
        }

        public DataTableBase CreateDataTable(Type dataRowType)
        {
            if (dataRowType == null || !typeof(DataRowBase).IsAssignableFrom(dataRowType) || dataRowType.IsAbstract)
            {
                throw new GameFrameworkException(string.Format("Data row type '{0}' is invalid.", dataRowType));
            }
            // A second table of the same row type always throws here, while UnityGameFramework
            // allows it when the tables get different names, which this stub has no overload for.
            if (m_DataTables.ContainsKey(dataRowType))
            {
                throw new GameFrameworkException(string.Format("Data table '{0}' already exists.", dataRowType.Name));
            }
            DataTableBase table = (DataTableBase)Activator.CreateInstance(typeof(DataTable<>).MakeGenericType(dataRowType));
            m_DataTables.Add(dataRowType, table);
            return table;
        }
    }
}
