// Stand-in for Game Framework's data tables, written for this project: tab-separated text rows parsed into row objects kept by id.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityGameFramework.Runtime;

namespace GameFramework.DataTable
{
    public interface IDataRow
    {
    }

    public interface IDataTable<T> : IEnumerable<T> where T : IDataRow
    {
        T GetDataRow(int id);

        T[] GetAllDataRows();
    }

    public abstract class DataTableBase
    {
        internal DataTableBase()
        {
        }

        internal abstract Type RowType
        {
            get;
        }

        internal abstract int Count
        {
            get;
        }

        /// <summary>
        /// Every line that is not blank and does not start with '#' becomes one row.
        /// </summary>
        public bool ParseData(string dataTableString)
        {
            if (dataTableString == null)
            {
                return false;
            }
            string[] lines = dataTableString.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].TrimEnd('\r');
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                if (!AddDataRow(line))
                {
                    return false;
                }
            }
            return true;
        }

        internal abstract bool AddDataRow(string dataRowString);
    }

    internal sealed class DataTable<T> : DataTableBase, IDataTable<T> where T : DataRowBase, new()
    {
        private readonly List<T> m_Rows = new List<T>();
        private readonly Dictionary<int, T> m_RowsById = new Dictionary<int, T>();

        internal override Type RowType
        {
            get
            {
                return typeof(T);
            }
        }

        internal override int Count
        {
            get
            {
                return m_Rows.Count;
            }
        }

        internal override bool AddDataRow(string dataRowString)
        {
            T row = new T();
            try
            {
                if (!row.ParseDataRow(dataRowString, null))
                {
                    return false;
                }
            }
            catch (Exception exception)
            {
                throw new GameFrameworkException(string.Format("Can not parse data row of '{0}' from '{1}': {2}", typeof(T).Name, dataRowString, exception.Message), exception);
            }
            if (m_RowsById.ContainsKey(row.Id))
            {
                throw new GameFrameworkException(string.Format("Data row '{0}' of '{1}' already exists.", row.Id, typeof(T).Name));
            }
            m_Rows.Add(row);
            m_RowsById.Add(row.Id, row);
            return true;
        }

        public T GetDataRow(int id)
        {
            T row;
            return m_RowsById.TryGetValue(id, out row) ? row : null;
        }

        public T[] GetAllDataRows()
        {
            return m_Rows.ToArray();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_Rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
