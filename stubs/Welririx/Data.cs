// Stand-in for the Welririx platform's data layer: SQLite through Mono.Data.Sqlite stands where the
// real deployment has its database server. Written from what the Bond module calls.
using System;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;
using Welririx.Core.Business;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
    public enum PlatformVendor
    {
        SQLite,
        Oracle
    }

    public enum ComparisonOperator
    {
        Equal,
        In
    }

    /// <summary>
    /// The database the platform works on. Values always go in as parameters @p0, @p1, ...
    /// </summary>
    public class DataProvider
    {
        public static DataProvider Current;

        private readonly SqliteConnection m_Connection;

        public DataProvider(string file)
        {
            m_Connection = new SqliteConnection("Data Source=" + file);
            m_Connection.Open();
        }

        public PlatformVendor PlatformVendor
        {
            get { return PlatformVendor.SQLite; }
        }

        public void ExecuteScript(string sql)
        {
            using (SqliteCommand command = new SqliteCommand(sql, m_Connection))
            {
                command.ExecuteNonQuery();
            }
        }

        public int Execute(string sql, params object[] values)
        {
            using (SqliteCommand command = Command(sql, values))
            {
                return command.ExecuteNonQuery();
            }
        }

        public long LastKey()
        {
            using (SqliteCommand command = Command("select last_insert_rowid()"))
            {
                return (long)command.ExecuteScalar();
            }
        }

        public DataTable Query(string sql, params object[] values)
        {
            DataTable table = new DataTable();
            using (SqliteCommand command = Command(sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                table.Load(reader);
            }
            return table;
        }

        private SqliteCommand Command(string sql, params object[] values)
        {
            SqliteCommand command = new SqliteCommand(sql, m_Connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }
    }

    /// <summary>
    /// A condition or a selected column of a query.
    /// </summary>
    public abstract class DBOperative
    {
    }

    public class DBOperativeCollection : List<DBOperative>
    {
    }

    /// <summary>
    /// Free text appended to a query's conditions as it is written.
    /// </summary>
    public class IDOpFreeForm : DBOperative
    {
        public IDOpFreeForm(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    /// <summary>
    /// A column named by its common ID: "CDR.Building" and "BuildingApplication.ApplicationNumber"
    /// name the ApplicationNumber column of class Welririx.CDR.Building.BuildingApplication.
    /// </summary>
    public class IDOperativeByCommonID : DBOperative
    {
        public IDOperativeByCommonID(string nameSpace, string id)
            : this(nameSpace, id, ComparisonOperator.Equal, null)
        {
        }

        public IDOperativeByCommonID(string nameSpace, string id, ComparisonOperator comparison, object value)
        {
            string[] parts = id.Split('.');
            Type type = CompList.FindType("Welririx." + nameSpace + "." + parts[0]);
            Table = parts[0];
            Column = Component.ColumnName(type.GetProperty(parts[1]));
            Comparison = comparison;
            Value = value;
        }

        public string Table { get; private set; }
        public string Column { get; private set; }
        public ComparisonOperator Comparison { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// Builds one select from common IDs and runs it.
    /// </summary>
    public class SqlBuilder
    {
        private readonly DataProvider m_Provider;
        private readonly List<string> m_Tables = new List<string>();
        private readonly List<string> m_Columns = new List<string>();
        private readonly List<string> m_Where = new List<string>();
        private readonly List<object> m_Values = new List<object>();

        public SqlBuilder(DataProvider provider)
        {
            m_Provider = provider;
        }

        public void InitializeQuery()
        {
            m_Tables.Clear();
            m_Columns.Clear();
            m_Where.Clear();
            m_Values.Clear();
        }

        public void AddTableToQuery(string nameSpace, string entity)
        {
            m_Tables.Add(entity);
        }

        public void AddSelectOperativeByCommonID(IDOperativeByCommonID op)
        {
            m_Columns.Add(op.Table + "." + op.Column);
        }

        public void AddWhereIDOperativeByCommonID(IDOperativeByCommonID op)
        {
            List<string> names = new List<string>();
            object[] values = op.Comparison == ComparisonOperator.In
                ? Array.ConvertAll(op.Value.ToString().Split(','), v => (object)v.Trim())
                : new[] { op.Value };
            foreach (object value in values)
            {
                names.Add("@p" + m_Values.Count);
                m_Values.Add(value);
            }
            m_Where.Add(op.Table + "." + op.Column + (op.Comparison == ComparisonOperator.In
                ? " in (" + string.Join(",", names) + ")" : " = " + names[0]));
        }

        public Result ExecuteSql(ref DataSetPager pager)
        {
            string sql = "select " + string.Join(", ", m_Columns) + " from " + string.Join(", ", m_Tables);
            if (m_Where.Count > 0)
            {
                sql += " where " + string.Join(" and ", m_Where);
            }
            pager = new DataSetPager();
            pager.Tables.Add(m_Provider.Query(sql, m_Values.ToArray()));
            return Result.Success;
        }
    }
}

namespace Welririx.Core.Data.Paging
{
    /// <summary>
    /// The tables a query returned.
    /// </summary>
    public class DataSetPager : DataSet
    {
    }
}
