/*
 * Maps business object types onto PostgreSQL tables by reflection and reads and writes them
 * through parameterised SQL built on the fly. Reads go through Select, which uses TableName and
 * BuildCriteria to form the query and Query to load a DataTable; ToObjects or ToTypedTable then
 * turn the rows back into objects or a typed table, using FromDb for each value. Writes go through
 * Insert and Update, which convert property values with ToDb. Each public call opens and disposes
 * its own connection from OpenConnection; the collection saves run all their rows on one
 * connection inside one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Npgsql;

namespace framework_business
{
    /// <summary>
    /// Generic data access for the business objects. A business object oName lives in the table
    /// prefix + Name (pal_User for oUser); its public properties are the columns.
    /// Criteria are a comma-separated field list with a matching comma-separated value list; a value
    /// may start with an operator: ~&lt;&gt;, ~&lt;=, ~&gt;=, ~&lt;, ~&gt;, or ~() which takes the rest of the
    /// values (separated by commas or |) as an IN list. An empty value compares a number or flag with 0.
    /// </summary>
    public static partial class xData
    {
        /// <summary>
        /// The trailing flag of the callers picks the core database, which holds what is shared by all
        /// sites (the users); otherwise the site's own database is used.
        /// </summary>
        public static NpgsqlConnection OpenConnection(bool isCoreDatabase)
        {
            // The core setting is looked up only when the core database is asked for; if
            // web.config lacks it, the site connection is used instead, so the site setting must
            // always exist.
            ConnectionStringSettings setting = isCoreDatabase ? ConfigurationManager.ConnectionStrings[xConstants.coreConnection] : null;
            if (setting == null)
                setting = ConfigurationManager.ConnectionStrings[xConstants.siteConnection];
            NpgsqlConnection connection = new NpgsqlConnection(setting.ConnectionString);
            // The connection comes back already open, and the caller owns it and must dispose it,
            // as every caller here does with using.
            connection.Open();
            return connection;
        }

        public static string TableName(Type type, string prefix)
        {
            // Only a leading lower-case "o" is dropped: oUser with "pal_" gives pal_User, while
            // User also gives pal_User. The name is not quoted, so PostgreSQL folds it to
            // pal_user.
            return prefix + (type.Name.StartsWith("o") ? type.Name.Substring(1) : type.Name);
        }

        private static PropertyInfo[] Columns(Type type)
        {
            // Only public instance properties with both a getter and a setter and a simple type
            // count as columns; lists or nested objects are skipped. Their order here also sets
            // the column order of Insert.
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.CanWrite && IsSimple(p.PropertyType)).ToArray();
        }

        private static bool IsSimple(Type t)
        {
            // A Nullable such as int? is judged by its inner type, so it counts as a column like
            // int.
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime) || t == typeof(Guid);
        }

        /// <summary>A column name as PostgreSQL folds it, quoted so that words such as "end" can be columns.</summary>
        public static string Quote(string name)
        {
            // Quoted identifiers are case sensitive in PostgreSQL, so the name is lower-cased to
            // match columns created unquoted: UserName becomes "username". Trim lets criteria
            // lists be written as "a, b".
            return "\"" + name.Trim().ToLowerInvariant() + "\"";
        }

        private static PropertyInfo Column(Type type, string name)
        {
            // Matches without case and gives null when the type has no such column; the column
            // list is rebuilt by reflection on each call.
            return Columns(type).FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Turns a property value into what is stored: flags as 0/1, missing values as NULL.</summary>
        private static object ToDb(object value)
        {
            // Null becomes DBNull, a bool becomes a short 0 or 1, and an enum becomes its int
            // value; anything else is passed to Npgsql unchanged.
            if (value == null) return DBNull.Value;
            if (value is bool b) return (short)(b ? 1 : 0);
            if (value.GetType().IsEnum) return Convert.ToInt32(value);
            return value;
        }

        /// <summary>Turns a criteria text into the type of the column it is compared with.</summary>
        private static object ParseValue(Type type, string field, string text)
        {
            PropertyInfo p = Column(type, field);
            // A field that is not a column of the type keeps its raw text, so it is compared as a
            // string.
            if (p == null) return text;
            Type t = Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType;
            text = text.Trim();
            if (t == typeof(string)) return text;
            // An empty value means zero for numbers, enums and flags; empty text for a date is not
            // caught here and reaches DateTime.Parse, which throws.
            if (text == string.Empty && t != typeof(DateTime))
                return t == typeof(bool) ? (object)(short)0 : Convert.ChangeType(0, t.IsEnum ? typeof(int) : t);
            if (t == typeof(bool))
                return (short)(text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1 : 0);
            // Dates are read in the current culture, while numbers below use the invariant
            // culture, so "1.5" is one and a half on any server.
            if (t == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.CurrentCulture);
            // Enum criteria must be given as their number, since int.Parse rejects a member name.
            if (t.IsEnum) return int.Parse(text);
            return Convert.ChangeType(text, t, CultureInfo.InvariantCulture);
        }

        private static object FromDb(object value, Type target)
        {
            Type t = Nullable.GetUnderlyingType(target) ?? target;
            // A missing value becomes an empty string for strings, the default (0, false,
            // DateTime.MinValue) for plain value types, and null for nullable and other reference
            // types.
            if (value == null || value == DBNull.Value)
                return t == typeof(string) ? string.Empty : (target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null);
            // Reverses ToDb: any nonzero number reads as true.
            if (t == typeof(bool)) return Convert.ToInt32(value) != 0;
            if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt32(value));
            if (t == typeof(string)) return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Other values are converted without culture, such as a bigint column into an int
            // property; a value too large for the property throws OverflowException.
            return Convert.ChangeType(value, t, CultureInfo.InvariantCulture);
        }

        /// <summary>Builds the WHERE clause of the criteria, adding each value as a parameter.</summary>
        private static string BuildCriteria(Type type, string fields, string values, bool begins, NpgsqlCommand command)
        {
            // No fields means no WHERE clause, so every row is returned.
            if (string.IsNullOrEmpty(fields)) return string.Empty;
            string[] fieldList = fields.Split(',');
            // A missing or short value list leaves later fields with empty values, which
            // ParseValue turns into 0 for numbers.
            string[] valueList = (values ?? string.Empty).Split(',');
            List<string> clauses = new List<string>();
            for (int i = 0; i < fieldList.Length; i++)
            {
                string field = fieldList[i].Trim();
                string value = i < valueList.Length ? valueList[i] : string.Empty;
                // Names are numbered from the command's current parameter count so they stay
                // unique across IN items. Fields "Active,Role" with values "1,~>2" give WHERE
                // "active" = @c0 AND "role" > @c1.
                string name = "@c" + command.Parameters.Count;
                // The IN operator takes its own value and every later value, split again on |, all
                // parsed by this field's type. Fields "Role,SiteId" with values "1,~()3|4" give
                // "role" = @c0 AND "siteid" IN (@c1, @c2).
                if (value.StartsWith("~()"))
                {
                    List<string> items = new List<string> { value.Substring(3) };
                    items.AddRange(valueList.Skip(i + 1));
                    items = items.SelectMany(x => x.Split('|')).ToList();
                    List<string> names = new List<string>();
                    foreach (string item in items.Where(x => x.Trim() != string.Empty))
                    {
                        string itemName = "@c" + command.Parameters.Count;
                        command.Parameters.AddWithValue(itemName.Substring(1), ParseValue(type, field, item));
                        names.Add(itemName);
                    }
                    // With no items left the clause is "1 = 0", so no rows match.
                    clauses.Add(names.Count == 0 ? "1 = 0" : Quote(field) + " IN (" + string.Join(", ", names) + ")");
                    // The rest of the values have been consumed, so the loop stops and any later
                    // fields are ignored; an IN must be the last field.
                    break;
                }
                string op = "=";
                // The two-character operators are tried first so that "~<=5" reads as <= with 5,
                // not < with "=5".
                foreach (string candidate in new[] { "<>", "<=", ">=", "<", ">" })
                    if (value.StartsWith("~" + candidate))
                    {
                        op = candidate;
                        value = value.Substring(1 + candidate.Length);
                        break;
                    }
                object parsed = ParseValue(type, field, value);
                // Begins-with applies only to plain equality on string values, including fields
                // that are not columns: "Jo" becomes LIKE 'Jo%'. A % or _ inside the value also
                // acts as a wildcard.
                if (begins && op == "=" && parsed is string)
                {
                    command.Parameters.AddWithValue(name.Substring(1), parsed + "%");
                    clauses.Add(Quote(field) + " LIKE " + name);
                }
                else
                {
                    command.Parameters.AddWithValue(name.Substring(1), parsed);
                    clauses.Add(Quote(field) + " " + op + " " + name);
                }
            }
            return " WHERE " + string.Join(" AND ", clauses);
        }

        private static DataTable Query(NpgsqlCommand command, bool isCoreDatabase)
        {
            // The connection is disposed once the reader is loaded; the DataTable holds its own
            // copy of the rows and stays usable.
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            {
                command.Connection = connection;
                DataTable table = new DataTable();
                using (NpgsqlDataReader reader = command.ExecuteReader())
                    table.Load(reader);
                return table;
            }
        }

        /// <summary>Rows that tie on orderBy come in key order, as SQL Server gives them from a table clustered on its key.</summary>
        private static DataTable Select(string keyField, Type type, string fields, string values, string orderBy, string prefix, bool begins, bool isCoreDatabase)
        {
            NpgsqlCommand command = new NpgsqlCommand();
            // orderBy is put into the SQL as written, and the key is appended as a tie-breaker:
            // orderBy "Name" with key "UserId" gives ORDER BY Name, "userid". Without orderBy
            // there is no ORDER BY, and row order is up to the database.
            command.CommandText = "SELECT * FROM " + TableName(type, prefix) + BuildCriteria(type, fields, values, begins, command)
                + (string.IsNullOrEmpty(orderBy) ? string.Empty : " ORDER BY " + orderBy + ", " + Quote(keyField));
            return Query(command, isCoreDatabase);
        }

        /// <summary>Fills a new business object of the type from each row, matching columns to properties without case.</summary>
        public static ArrayList ToObjects(Type type, DataTable table)
        {
            ArrayList list = new ArrayList();
            // Columns that have no property are skipped, and properties with no column keep the
            // values the constructor gave them. The type needs a public parameterless constructor
            // for Activator.CreateInstance.
            List<KeyValuePair<DataColumn, PropertyInfo>> matches = Matches(type, table).Where(m => m.Value != null).ToList();
            foreach (DataRow row in table.Rows)
            {
                object item = Activator.CreateInstance(type);
                foreach (KeyValuePair<DataColumn, PropertyInfo> match in matches)
                    match.Value.SetValue(item, FromDb(row[match.Key], match.Value.PropertyType), null);
                list.Add(item);
            }
            return list;
        }

        /// <summary>Each column of the table with the property of its name (without case), or null when the type has none.</summary>
        private static Dictionary<DataColumn, PropertyInfo> Matches(Type type, DataTable table)
        {
            PropertyInfo[] columns = Columns(type);
            // Matching ignores case, so a folded column such as username fills the property
            // UserName.
            return table.Columns.Cast<DataColumn>().ToDictionary(c => c,
                c => columns.FirstOrDefault(p => string.Equals(p.Name, c.ColumnName, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>A table with the business object's property names and types, plus any other column the query returned.</summary>
        public static DataTable ToTypedTable(Type type, DataTable raw)
        {
            DataTable table = new DataTable(type.Name);
            foreach (PropertyInfo p in Columns(type))
                table.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
            Dictionary<DataColumn, PropertyInfo> matches = Matches(type, raw);
            // Columns that no property matches, such as computed ones from a function, are kept
            // with their own name and type.
            foreach (DataColumn c in matches.Where(m => m.Value == null).Select(m => m.Key))
                table.Columns.Add(c.ColumnName, c.DataType);
            foreach (DataRow row in raw.Rows)
            {
                DataRow target = table.NewRow();
                foreach (KeyValuePair<DataColumn, PropertyInfo> match in matches)
                {
                    if (match.Value != null)
                        target[match.Value.Name] = FromDb(row[match.Key], match.Value.PropertyType) ?? DBNull.Value;
                    else
                        target[match.Key.ColumnName] = row[match.Key];
                }
                table.Rows.Add(target);
            }
            return table;
        }

        /// <summary>
        /// keyField here only serves as the tie-breaker of orderBy.
        /// </summary>
        public static ArrayList GetTypedByCriteriaSpecific(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            return ToObjects(type, Select(keyField, type, fields, values, orderBy, prefix, false, isCoreDatabase));
        }

        public static DataTable GetTypedByCriteriaSpecificTable(string keyField, Type type, string fields = "", string values = "", string orderBy = "", string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            return ToTypedTable(type, Select(keyField, type, fields, values, orderBy, prefix, false, isCoreDatabase));
        }

        /// <summary>Like GetTypedByCriteriaSpecific, but a text value matches the start of the field.</summary>
        public static ArrayList GetTypedByCriteriaBegins(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            return ToObjects(type, Select(keyField, type, fields, values, orderBy, prefix, true, isCoreDatabase));
        }

        public static DataTable GetTypedByCriteriaBeginsTable(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            return ToTypedTable(type, Select(keyField, type, fields, values, orderBy, prefix, true, isCoreDatabase));
        }

        /// <summary>
        /// With no criteria this returns every row of the table.
        /// </summary>
        public static ArrayList GetTypedCollection(string keyField, Type type, string orderBy = "", string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            return ToObjects(type, Select(keyField, type, string.Empty, string.Empty, orderBy, prefix, false, isCoreDatabase));
        }

        /// <summary>The rows of the criteria with only the named columns (all of them when none are named).</summary>
        public static DataTable GetDynamicByCriteriaSpecific(string keyField, Type type, string fields, string values, string orderBy, string prefix, List<string> columns, bool isCoreDatabase = false)
        {
            DataTable table = GetTypedByCriteriaSpecificTable(keyField, type, fields, values, orderBy, prefix, isCoreDatabase);
            // ToTable with distinct false keeps every row, and the columns come in the order they
            // are named.
            if (columns != null && columns.Count > 0)
                table = table.DefaultView.ToTable(false, columns.ToArray());
            return table;
        }

        /// <summary>Runs the given SELECT as it is.</summary>
        public static DataTable GetCustomTypedTable(string sql, bool isCoreDatabase = false)
        {
            // The SQL runs without parameters, so any values must already be part of the text.
            return Query(new NpgsqlCommand(sql), isCoreDatabase);
        }

        private static NpgsqlCommand ProcCommand(string procName, List<oDynamicParam> parameters)
        {
            NpgsqlCommand command = new NpgsqlCommand();
            List<string> arguments = new List<string>();
            foreach (oDynamicParam parameter in parameters ?? new List<oDynamicParam>())
            {
                // Arguments use PostgreSQL named notation, so paramDisplayName must match the
                // function's parameter name: two parameters give SELECT * FROM fn(a => @p0, b =>
                // @p1). A flag is passed as a smallint 0 or 1 through ToDb.
                string name = "p" + command.Parameters.Count;
                command.Parameters.AddWithValue(name, ToDb(parameter.paramObject));
                arguments.Add(parameter.paramDisplayName + " => @" + name);
            }
            command.CommandText = "SELECT * FROM " + procName + "(" + string.Join(", ", arguments) + ")";
            return command;
        }

        /// <summary>Calls the set-returning function procName with the parameters as named arguments.</summary>
        public static DataTable GetTypedTableByProc(string keyField, Type type, string procName, List<oDynamicParam> parameters, string prefix, bool isCoreDatabase = false)
        {
            // The function's result columns are matched to the type's properties by name; other
            // columns are added as they come.
            return ToTypedTable(type, Query(ProcCommand(procName, parameters), isCoreDatabase));
        }

        public static ArrayList GetTypedCollectionByProc(string keyField, Type type, string procName, List<oDynamicParam> parameters, string prefix, bool isCoreDatabase = false)
        {
            return ToObjects(type, Query(ProcCommand(procName, parameters), isCoreDatabase));
        }

        /// <summary>Inserts the object and returns the key the database gave it.</summary>
        public static int SaveTyped(string keyField, Type type, object item, string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            // Runs on its own connection without a transaction.
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
                return Insert(connection, keyField, type, item, prefix);
        }

        private static int Insert(NpgsqlConnection connection, string keyField, Type type, object item, string prefix)
        {
            NpgsqlCommand command = new NpgsqlCommand { Connection = connection };
            List<string> names = new List<string>();
            // The key column is left out so the database generates it, and RETURNING hands it
            // back. Convert.ToInt32 means the key must fit an int.
            foreach (PropertyInfo p in Columns(type).Where(x => !string.Equals(x.Name, keyField, StringComparison.OrdinalIgnoreCase)))
            {
                names.Add(Quote(p.Name));
                command.Parameters.AddWithValue("v" + command.Parameters.Count, ToDb(p.GetValue(item, null)));
            }
            command.CommandText = "INSERT INTO " + TableName(type, prefix) + " (" + string.Join(", ", names) + ") VALUES ("
                + string.Join(", ", Enumerable.Range(0, names.Count).Select(i => "@v" + i)) + ") RETURNING " + Quote(keyField);
            return Convert.ToInt32(command.ExecuteScalar());
        }

        /// <summary>Writes every property of the object to the row whose key field holds keyValue.</summary>
        public static bool UpdateTyped(string keyField, string keyValue, Type type, object item, string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
                return Update(connection, keyField, keyValue, type, item, prefix);
        }

        private static bool Update(NpgsqlConnection connection, string keyField, string keyValue, Type type, object item, string prefix)
        {
            NpgsqlCommand command = new NpgsqlCommand { Connection = connection };
            List<string> sets = new List<string>();
            // Every column but the key is written, including properties still at their default or
            // null, so the object must be fully loaded first or those columns are overwritten.
            foreach (PropertyInfo p in Columns(type).Where(x => !string.Equals(x.Name, keyField, StringComparison.OrdinalIgnoreCase)))
            {
                string name = "v" + command.Parameters.Count;
                command.Parameters.AddWithValue(name, ToDb(p.GetValue(item, null)));
                sets.Add(Quote(p.Name) + " = @" + name);
            }
            // The key text is parsed by the key property's type; if keyField is not a property it
            // is sent as text.
            command.Parameters.AddWithValue("key", ParseValue(type, keyField, keyValue));
            command.CommandText = "UPDATE " + TableName(type, prefix) + " SET " + string.Join(", ", sets) + " WHERE " + Quote(keyField) + " = @key";
            // True only when at least one row had the key.
            return command.ExecuteNonQuery() > 0;
        }

        /// <summary>Deletes the rows whose key field holds keyValue; true when the delete ran.</summary>
        public static bool DeleteTyped(string keyField, string keyValue, Type type, string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            {
                NpgsqlCommand command = new NpgsqlCommand("DELETE FROM " + TableName(type, prefix) + " WHERE " + Quote(keyField) + " = @key", connection);
                command.Parameters.AddWithValue("key", ParseValue(type, keyField, keyValue));
                // The affected row count is not checked, so a key with no row still gives true; an
                // error from the database propagates as an exception.
                command.ExecuteNonQuery();
                return true;
            }
        }

        public static bool VerifyExists(string keyField, Type type, string fields, string values, string orderBy = "", string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            // All matching rows are loaded just to be counted; orderBy only affects their order.
            return Select(keyField, type, fields, values, orderBy, prefix, false, isCoreDatabase).Rows.Count > 0;
        }

        /// <summary>Inserts every object of the collection in one transaction, setting each one's key.</summary>
        public static bool SaveTypedCollection(string keyField, Type type, IEnumerable items, string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            // When keyField is not a property, key is null and the new ids are not written back to
            // the objects.
            PropertyInfo key = Column(type, keyField);
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                foreach (object item in items)
                {
                    int id = Insert(connection, keyField, type, item, prefix);
                    if (key != null) key.SetValue(item, FromDb(id, key.PropertyType), null);
                }
                // Commit comes only after every insert; an exception leaves the using block
                // without it and the transaction is rolled back when disposed.
                transaction.Commit();
                return true;
            }
        }

        /// <summary>Updates every object of the collection by its key in one transaction; one not saved yet (key 0) is inserted.</summary>
        public static bool UpdateTypedCollection(string keyField, Type type, IEnumerable items, string prefix = xConstants.palDatabase, bool isCoreDatabase = false)
        {
            PropertyInfo key = Column(type, keyField);
            using (NpgsqlConnection connection = OpenConnection(isCoreDatabase))
            using (NpgsqlTransaction transaction = connection.BeginTransaction())
            {
                bool all = true;
                foreach (object item in items)
                {
                    // The key property must exist, since it is read for each item; its value is
                    // turned into invariant text, so an int key of 0 gives "0" and is inserted.
                    string keyValue = Convert.ToString(key.GetValue(item, null), CultureInfo.InvariantCulture);
                    if (keyValue == "0")
                        key.SetValue(item, FromDb(Insert(connection, keyField, type, item, prefix), key.PropertyType), null);
                    else
                        all &= Update(connection, keyField, keyValue, type, item, prefix);
                }
                transaction.Commit();
                return all;
            }
        }
    }
}
