// Stand-in for the Welririx platform's business components: mapping by reflection onto the tables
// of the platform's database. Written from what the Bond module calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Welririx.Core.Data;

namespace Welririx.Core.Business
{
    public interface IComponent
    {
        object PrimaryKey { get; set; }
        Result LoadByKey();
        Result Clear();
    }

    /// <summary>
    /// Names the column of a property where the table's SQL fixes another name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public ColumnAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    /// <summary>
    /// Marks a settable property that is not a column.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NotStoredAttribute : Attribute
    {
    }

    /// <summary>
    /// A coded value, stored as its code.
    /// </summary>
    public class CodeValue
    {
        public string Code { get; set; }
    }

    /// <summary>
    /// Base of the business components. The table is the class name, a column is a property name
    /// (or its [Column] name), the key column is the class name plus "Key", and a reference to
    /// another component is stored as that component's key.
    /// </summary>
    public abstract class Component : IComponent
    {
        private static readonly Dictionary<Type, List<PropertyInfo>> s_Columns = new Dictionary<Type, List<PropertyInfo>>();
        private object m_LoadedKey;

        protected virtual string KeyName
        {
            get { return GetType().Name + "Key"; }
        }

        public object PrimaryKey
        {
            get { return GetType().GetProperty(KeyName).GetValue(this, null); }
            set { GetType().GetProperty(KeyName).SetValue(this, value == null ? 0 : Convert.ToInt32(value), null); }
        }

        public virtual Result LoadByKey()
        {
            return LoadBy(KeyName, PrimaryKey);
        }

        /// <summary>
        /// Empties every column, the key included.
        /// </summary>
        public virtual Result Clear()
        {
            foreach (PropertyInfo property in Columns(GetType()))
            {
                property.SetValue(this, DefaultOf(property, Reference(property)), null);
            }
            return Result.Success;
        }

        /// <summary>
        /// Loads the first row whose column equals the value; no row gives a no-data success.
        /// </summary>
        protected Result LoadBy(string column, object value)
        {
            DataTable table = DataProvider.Current.Query("select * from " + GetType().Name + " where " + column + " = @p0", value);
            m_LoadedKey = PrimaryKey;
            if (table.Rows.Count == 0)
            {
                return Result.NoDataFound(this);
            }
            Fill(table.Rows[0]);
            return Result.Success;
        }

        /// <summary>
        /// Loads the component once for each key it is given, for members that show stored data.
        /// </summary>
        protected void EnsureLoaded()
        {
            if (!Equals(m_LoadedKey, PrimaryKey))
            {
                LoadBy(KeyName, PrimaryKey);
            }
        }

        /// <summary>
        /// Stores a new row; the key becomes the one the database gives.
        /// </summary>
        protected internal Result InsertRow()
        {
            List<PropertyInfo> columns = Columns(GetType()).Where(p => ColumnName(p) != KeyName).ToList();
            string names = string.Join(", ", columns.Select(ColumnName));
            string values = string.Join(", ", columns.Select((p, i) => "@p" + i));
            DataProvider.Current.Execute("insert into " + GetType().Name + " (" + names + ") values (" + values + ")",
                columns.Select(p => ToColumn(p.GetValue(this, null))).ToArray());
            PrimaryKey = (int)DataProvider.Current.LastKey();
            m_LoadedKey = PrimaryKey;
            return Result.Success;
        }

        protected internal Result UpdateRow()
        {
            List<PropertyInfo> columns = Columns(GetType()).Where(p => ColumnName(p) != KeyName).ToList();
            string sets = string.Join(", ", columns.Select((p, i) => ColumnName(p) + " = @p" + i));
            List<object> values = columns.Select(p => ToColumn(p.GetValue(this, null))).ToList();
            values.Add(PrimaryKey);
            int count = DataProvider.Current.Execute("update " + GetType().Name + " set " + sets + " where " + KeyName + " = @p" + columns.Count, values.ToArray());
            return count == 0 ? Result.NoDataFound(this) : Result.Success;
        }

        protected internal Result DeleteRow()
        {
            int count = DataProvider.Current.Execute("delete from " + GetType().Name + " where " + KeyName + " = @p0", PrimaryKey);
            return count == 0 ? Result.NoDataFound(this) : Result.Success;
        }

        internal void Fill(DataRow row)
        {
            foreach (PropertyInfo property in Columns(GetType()))
            {
                object value = row[ColumnName(property)];
                object current = Reference(property);
                if (value == DBNull.Value)
                {
                    property.SetValue(this, DefaultOf(property, current), null);
                }
                else if (typeof(IComponent).IsAssignableFrom(property.PropertyType))
                {
                    IComponent reference = (IComponent)DefaultOf(property, current);
                    reference.PrimaryKey = value;
                    property.SetValue(this, reference, null);
                }
                else if (property.PropertyType == typeof(CodeValue))
                {
                    property.SetValue(this, new CodeValue { Code = value.ToString() }, null);
                }
                else
                {
                    property.SetValue(this, ConvertTo(value, property.PropertyType), null);
                }
            }
            m_LoadedKey = PrimaryKey;
        }

        public static string ColumnName(PropertyInfo property)
        {
            ColumnAttribute column = (ColumnAttribute)Attribute.GetCustomAttribute(property, typeof(ColumnAttribute));
            return column != null ? column.Name : property.Name;
        }

        /// <summary>
        /// The properties a type stores: settable, of a storable type, and not marked NotStored.
        /// </summary>
        internal static List<PropertyInfo> Columns(Type type)
        {
            lock (s_Columns)
            {
                if (!s_Columns.ContainsKey(type))
                {
                    s_Columns[type] = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.CanRead && p.CanWrite && p.Name != "PrimaryKey"
                            && !Attribute.IsDefined(p, typeof(NotStoredAttribute))
                            && (p.PropertyType.IsPrimitive || p.PropertyType.IsEnum
                                || p.PropertyType == typeof(string) || p.PropertyType == typeof(decimal)
                                || p.PropertyType == typeof(DateTime) || p.PropertyType == typeof(CodeValue)
                                || typeof(IComponent).IsAssignableFrom(p.PropertyType)))
                        .ToList();
                }
                return s_Columns[type];
            }
        }

        /// <summary>
        /// Converts a typed or stored value to a property's type; an empty text gives the default.
        /// </summary>
        public static object ConvertTo(object value, Type type)
        {
            if (value == null || value == DBNull.Value || (value is string && ((string)value).Length == 0 && type != typeof(string)))
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsEnum && value is string)
            {
                return Enum.Parse(type, (string)value, true);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt32(value, CultureInfo.InvariantCulture));
            }
            if (type == typeof(bool) && value is string)
            {
                string text = ((string)value).Trim().ToLowerInvariant();
                return text == "true" || text == "yes" || text == "1";
            }
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        private static object ToColumn(object value)
        {
            if (value is IComponent)
            {
                return ((IComponent)value).PrimaryKey;
            }
            if (value is CodeValue)
            {
                return ((CodeValue)value).Code;
            }
            if (value is Enum)
            {
                return Convert.ToInt32(value);
            }
            if (value is DateTime && (DateTime)value == DateTime.MinValue)
            {
                return null;
            }
            return value;
        }

        /// <summary>
        /// The component a reference property holds; other properties are not read, so that no
        /// member that loads on demand runs while the component is being filled.
        /// </summary>
        private object Reference(PropertyInfo property)
        {
            return typeof(IComponent).IsAssignableFrom(property.PropertyType) ? property.GetValue(this, null) : null;
        }

        private static object DefaultOf(PropertyInfo property, object current)
        {
            if (typeof(IComponent).IsAssignableFrom(property.PropertyType))
            {
                return CompList.Create(current != null ? current.GetType() : property.PropertyType);
            }
            if (property.PropertyType == typeof(CodeValue))
            {
                return new CodeValue();
            }
            return property.PropertyType.IsValueType ? Activator.CreateInstance(property.PropertyType) : null;
        }
    }

    /// <summary>
    /// Components of one class held by key; Load reads the rows whose owner column equals Owner.
    /// </summary>
    public class ComponentCollection : IEnumerable
    {
        private readonly List<IComponent> m_Items = new List<IComponent>();

        public ComponentCollection(Type itemType, string ownerColumn)
        {
            ItemType = itemType;
            OwnerColumn = ownerColumn;
        }

        public Type ItemType { get; private set; }
        public string OwnerColumn { get; private set; }
        public int Owner { get; set; }

        public Result FindByKey(int key, ref IComponent comp)
        {
            comp = m_Items.FirstOrDefault(c => Convert.ToInt32(c.PrimaryKey) == key);
            return comp == null ? Result.NoDataFound(this) : Result.Success;
        }

        public Result Add(IComponent comp)
        {
            m_Items.Add(comp);
            return Result.Success;
        }

        public Result RemoveByKey(int key)
        {
            return m_Items.RemoveAll(c => Convert.ToInt32(c.PrimaryKey) == key) == 0 ? Result.NoDataFound(this) : Result.Success;
        }

        public Result Clear()
        {
            m_Items.Clear();
            return Result.Success;
        }

        public Result Load()
        {
            return LoadWhere(OwnerColumn + " = @p0", Owner);
        }

        /// <summary>
        /// Replaces the items with the rows that meet the condition, in key order.
        /// </summary>
        public Result LoadWhere(string condition, params object[] values)
        {
            m_Items.Clear();
            foreach (DataRow row in DataProvider.Current.Query("select * from " + ItemType.Name + " where " + condition
                + " order by " + ItemType.Name + "Key", values).Rows)
            {
                Component item = (Component)Activator.CreateInstance(ItemType);
                item.Fill(row);
                m_Items.Add(item);
            }
            return Result.Success;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Items.ToArray().GetEnumerator();
        }
    }

    /// <summary>
    /// The components of an applet by ID.
    /// </summary>
    public class CompList
    {
        private readonly Dictionary<string, IComponent> m_Items = new Dictionary<string, IComponent>();

        public Result Add(string moniker, string id)
        {
            return Add((IComponent)Create(FindType(moniker)), id);
        }

        public Result Add(IComponent comp, string id)
        {
            m_Items[id] = comp;
            return Result.Success;
        }

        public IComponent GetByID(string id)
        {
            IComponent comp;
            return m_Items.TryGetValue(id, out comp) ? comp : null;
        }

        public Result RemoveByID(string id)
        {
            return m_Items.Remove(id) ? Result.Success : Result.NoDataFound(this);
        }

        /// <summary>
        /// Reads "Id.A.B": the component of that ID, then its properties in turn.
        /// </summary>
        public object GetValue(string path)
        {
            string[] parts = path.Split('.');
            object target = GetByID(parts[0]);
            for (int i = 1; i < parts.Length && target != null; i++)
            {
                target = target.GetType().GetProperty(parts[i]).GetValue(target, null);
            }
            return target;
        }

        /// <summary>
        /// Sets "Id.A.B" to the value, converted to the property's type.
        /// </summary>
        public void SetValue(string path, object value)
        {
            int last = path.LastIndexOf('.');
            object target = GetValue(path.Substring(0, last));
            PropertyInfo property = target.GetType().GetProperty(path.Substring(last + 1));
            property.SetValue(target, Component.ConvertTo(value, property.PropertyType), null);
        }

        public static Type FindType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null) return type;
            }
            return null;
        }

        /// <summary>
        /// Creates a class, or the one class that implements an interface.
        /// </summary>
        public static object Create(Type type)
        {
            if (type.IsInterface || type.IsAbstract)
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name.StartsWith("Welririx"))
                    .SelectMany(a => a.GetTypes())
                    .Single(t => type.IsAssignableFrom(t) && !t.IsInterface && !t.IsAbstract);
            }
            return Activator.CreateInstance(type);
        }
    }
}
