/*
 * Static helpers around System.Data.SQLite that create database files, open connections when
 * needed, run plain and parameterized commands, read tables into DataTables, and map rows to and
 * from objects by reflection. Most query helpers first call ConnectToSqLiteDb, which opens a
 * closed or broken connection and leaves it open, so closing or disposing it is up to the caller.
 * Most helpers wrap SQLiteExceptions in DravirixNetException with a localized message.
 * GetDbFieldsFromProperties flattens Db-marked properties into name/string pairs, and
 * SetPropertiesValue parses such pairs back through SetPropertyValue, StringToArray and
 * StringToObject. The antenna and statistics readers at the end combine these pieces for specific
 * tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using LocalResources.Properties;

namespace Utilities
{
    public static class HubDbUtilities
    {
        /// <summary>
        /// ArrayToString joins array elements with this whole string, but StringToArray splits on
        /// each of its three characters separately and drops the empty pieces between them. For
        /// example {1, 2} is stored as "1|\r\n2", which splits into "1", "", "", "2" and parses
        /// back to {1, 2}.
        /// </summary>
        private const string StringArraySeparator = "|\r\n";

        /// <summary>
        /// Create an empty database
        /// </summary>
        /// <param name="dbName">path and name of Db;</param>
        public static void CreateDb(string dbName)
        {
            // Any existing file at the path is deleted first, so the call replaces it with an
            // empty database.
            if (string.IsNullOrEmpty(dbName)) throw new ArgumentNullException("dbName");
            try
            {
                if (File.Exists(dbName)) File.Delete(dbName);
                SQLiteConnection.CreateFile(dbName);
            }
            catch (DravirixNetException)
            {
                // Rethrown unchanged so the general Exception handler below does not wrap it a
                // second time.
                throw;
            }
            catch (SQLiteException e)
            {
                // SQLite failures report DbCreatingError, while other failures, such as a file
                // that cannot be deleted, reach the next handler and report FileCreatingError.
                var ex = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.DbCreatingError, dbName), e);
                throw ex;
            }
            catch (Exception e)
            {
                var ex = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.FileCreatingError, dbName), e);
                throw ex;
            }
        }

        /// <summary>
        /// Opens the connection only when it is Closed or Broken and leaves it open afterwards. The
        /// result is true for any state in which the connection is open or busy. Open failures
        /// become a DravirixNetException that carries the connection string.
        /// </summary>
        public static bool ConnectToSqLiteDb(SQLiteConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");

            try
            {
                if (connection.State == ConnectionState.Broken || connection.State == ConnectionState.Closed) connection.Open();
                return
                connection.State == ConnectionState.Open ||
                connection.State == ConnectionState.Connecting ||
                connection.State == ConnectionState.Executing ||
                connection.State == ConnectionState.Fetching;
            }
            catch (SQLiteException e)
            {
                var ex = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.DbOpenningError, connection.ConnectionString), e);
                throw ex;
            }
        }

        /// <summary>
        /// Closes through the IDbConnection interface, and SQLite close errors are wrapped the same
        /// way as open errors.
        /// </summary>
        internal static void CloseSqLiteDb(IDbConnection connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            try
            {
                connection.Close();
            }
            catch (SQLiteException e)
            {
                var ex = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.DbOpenningError, connection.ConnectionString), e);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the affected-row count from SQLite, or -1 when the connection cannot be brought
        /// into a usable state. The connection stays open after the call.
        /// </summary>
        public static int ExecuteNonQuery(SQLiteConnection sqLiteConnection, string query)
        {
            if (sqLiteConnection == null) throw new ArgumentNullException("sqLiteConnection");
            if (string.IsNullOrEmpty(query)) throw new ArgumentNullException("query");

            if (!ConnectToSqLiteDb(sqLiteConnection)) return -1;

            try
            {
                using (var sqLiteCommand = new SQLiteCommand(sqLiteConnection))
                {
                    sqLiteCommand.CommandText = query;
                    sqLiteCommand.CommandType = CommandType.Text;
                    return sqLiteCommand.ExecuteNonQuery();
                }
            }
            catch (SQLiteException e)
            {
                var ex = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.ParamQueryExecutingError, query), e);
                throw ex;
            }
        }

        #region SELECT OPERATIONS

        public static SQLiteParameter CreateParameter(string columnName, DbType dbType, int length)
        {
            if (string.IsNullOrEmpty(columnName)) throw new ArgumentNullException("columnName");
            return new SQLiteParameter(string.Format(CultureInfo.CurrentCulture, "@{0}", columnName), dbType, length, columnName);
        }


        /// <summary>
        /// Uses the same naming as CreateParameter, but the DbType is derived from the column's
        /// .NET type through SystemToSqLiteType and no size is set.
        /// </summary>
        public static SQLiteParameter CreateParameterByColumn(DataColumn dataColumn)
        {
            if (dataColumn == null) throw new ArgumentNullException("dataColumn");
            return new SQLiteParameter
                {
                    ParameterName = string.Format(CultureInfo.CurrentCulture, "@{0}", dataColumn.ColumnName),
                    DbType = SystemToSqLiteType(dataColumn.DataType),
                    SourceColumn = dataColumn.ColumnName
                };
        }

        public static SQLiteCommand CreateInsertCommandByColumns(SQLiteConnection sqLiteConnection, string insertQuery, DataColumnCollection dataColumnCollection)
        {
            if (dataColumnCollection == null) throw new ArgumentNullException("dataColumnCollection");

            var sqLiteCommand = new SQLiteCommand(insertQuery, sqLiteConnection);
            foreach (var param in
                from DataColumn dc in dataColumnCollection
                where !dc.AutoIncrement
                select CreateParameterByColumn(dc)) sqLiteCommand.Parameters.Add(param);

            return sqLiteCommand;
        }

        /// <summary>
        /// Parameters are built the same way as for inserts, skipping auto-increment columns, so an
        /// auto-increment key in the update's WHERE clause gets no parameter from this method.
        /// </summary>
        public static SQLiteCommand CreateUpdateCommandByColumns(SQLiteConnection sqLiteConnection, string updateQuery, DataColumnCollection dataColumnCollection)
        {
            if (dataColumnCollection == null) throw new ArgumentNullException("dataColumnCollection");
            var sqLiteCommand = new SQLiteCommand(updateQuery, sqLiteConnection);
            foreach (var param in
                from DataColumn dc in dataColumnCollection
                where !dc.AutoIncrement
                select CreateParameterByColumn(dc)) sqLiteCommand.Parameters.Add(param);

            return sqLiteCommand;
        }

        /// <summary>
        /// Add new empty table to DB
        /// </summary>
        /// <param name="sqLiteConnection">Db connection</param>
        /// <param name="tableName">Table name</param>
        /// <param name="fields">List of fields</param>
        public static void AddTable(SQLiteConnection sqLiteConnection, string tableName, Collection<Field> fields)
        {
            if (sqLiteConnection == null) throw new ArgumentNullException("sqLiteConnection");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");
            if (fields == null) throw new ArgumentNullException("fields");

            // The table name is bracketed so names with spaces work. The column definitions are
            // the text Field.FieldCollectionToString returns for the collection.
            var query = string.Format(CultureInfo.CurrentCulture, "CREATE TABLE [{0}] ({1});", tableName, Field.FieldCollectionToString(fields));
            // The row count is discarded. When the connection cannot be opened, ExecuteNonQuery
            // returns -1 and nothing is created, with no error raised.
            ExecuteNonQuery(sqLiteConnection, query);
        }

        public static void DeleteTable(SQLiteConnection sqLiteConnection, string tableName)
        {
            if (sqLiteConnection == null) throw new ArgumentNullException("sqLiteConnection");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");

            // No IF EXISTS is used, so dropping a missing table fails with a SQLiteException,
            // which ExecuteNonQuery wraps.
            var query = string.Format(CultureInfo.CurrentCulture, "DROP TABLE [{0}];", tableName);
            ExecuteNonQuery(sqLiteConnection, query);
        }
        /// <summary>
        /// Each FieldValue becomes one parameter whose name is used exactly as given, so it must
        /// match the placeholder in the query. A null connection is rejected by ConnectToSqLiteDb.
        /// If the connection cannot be opened, the method returns without running anything.
        /// </summary>
        public static void ExecuteParamQuery(SQLiteConnection sqLiteConnection, string query, IEnumerable<FieldValue> fieldValues)
        {
            if (string.IsNullOrEmpty(query)) throw new ArgumentNullException("query");
            if (fieldValues == null) throw new ArgumentNullException("fieldValues");

            if (!ConnectToSqLiteDb(sqLiteConnection)) return;

            try
            {
                using (var sqLiteCommand = new SQLiteCommand(sqLiteConnection))
                {
                    foreach (var fieldValue in fieldValues)
                    {
                        var dbParameter = new SQLiteParameter { ParameterName = fieldValue.Name, Value = fieldValue.Value };
                        // The explicit type is applied only when one is supplied; otherwise the
                        // parameter keeps its default type.
                        if (fieldValue.DbType != null) dbParameter.DbType = SystemToSqLiteType(fieldValue.DbType);
                        sqLiteCommand.Parameters.Add(dbParameter);
                    }

                    sqLiteCommand.CommandText = query;
                    sqLiteCommand.CommandType = CommandType.Text;
                    sqLiteCommand.ExecuteNonQuery();
                }
            }
            catch (SQLiteException e)
            {
                // Errors are reported with UpdateRecordError whatever kind of statement was run.
                var ex = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.UpdateRecordError, query), e);
                throw ex;
            }
        }
        /// <summary>
        /// The where clause is appended verbatim after the table name and must include the WHERE
        /// keyword itself; an empty string counts every row. For ("Items", "WHERE Id &gt; 3") the
        /// query is "Select Count(*) from Items WHERE Id &gt; 3". Returns -1 when the connection
        /// cannot be opened.
        /// </summary>
        public static long ExecuteCountQuery(SQLiteConnection sqLiteConnection, string tableName, string whereClause)
        {
            if (sqLiteConnection == null) throw new ArgumentNullException("sqLiteConnection");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");
            if (whereClause == null) throw new ArgumentNullException("whereClause");

            var query = string.Format(CultureInfo.CurrentCulture, "Select Count(*) from {0} {1}", tableName, whereClause);

            if (!ConnectToSqLiteDb(sqLiteConnection)) return -1;

            try
            {
                using (var sqLiteCommand = new SQLiteCommand(sqLiteConnection))
                {
                    sqLiteCommand.CommandText = query;
                    sqLiteCommand.CommandType = CommandType.Text;
                    // The cast expects COUNT(*) to arrive as a 64-bit integer.
                    return (long)sqLiteCommand.ExecuteScalar();
                }
            }
            catch (SQLiteException e)
            {
                var ex = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.UpdateRecordError, query), e);
                throw ex;
            }
        }
        /// <summary>
        /// Select Records From specified SQLite table
        /// </summary>
        /// <param name="sqLiteConnection">Db Connection</param>
        /// <param name="selectCommand">Select query</param>
        /// <param name="tableName">Table Name</param>
        /// <returns>Selected record</returns>
        public static DataTable SelectRecordsFromTable(SQLiteConnection sqLiteConnection, string selectCommand, string tableName)
        {
            if (sqLiteConnection == null)
            {
                throw new ArgumentNullException("sqLiteConnection");
            }
            if (string.IsNullOrEmpty(selectCommand))
            {
                throw new ArgumentNullException("selectCommand");
            }
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentNullException("tableName");
            }
            try
            {
                // Returns null when the connection cannot be opened. On success the connection is
                // left open.
                if (!ConnectToSqLiteDb(sqLiteConnection))
                {
                    return null;
                }
                using (var sqLiteDataAdapter = new SQLiteDataAdapter(selectCommand, sqLiteConnection))
                {
                    // The DataSet starts without a schema, so Add lets Fill create the columns
                    // from the query result.
                    sqLiteDataAdapter.MissingSchemaAction = MissingSchemaAction.Add;
                    using (var dataSet = new DataSet())
                    {
                        dataSet.Locale = CultureInfo.InvariantCulture;
                        // Reset clears any tables, so the table filled under tableName is the only
                        // one and Tables[0] is that table.
                        dataSet.Reset();
                        sqLiteDataAdapter.Fill(dataSet, tableName);
                        return dataSet.Tables[0];
                    }
                }
            }
            catch (SQLiteException e)
            {
                var exception = new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.ErrorWhileSelectingRecords, tableName), e);
                throw exception;
            }
        }
        #endregion
        #region DELETE OPERATION

        /// <summary>
        /// The where clause follows WHERE verbatim and excludes the keyword, so ("Items", "Id = 5")
        /// gives "DELETE FROM Items WHERE Id = 5". A null clause formats as empty text and leaves a
        /// bare WHERE, which SQLite rejects and ExecuteNonQuery wraps in a DravirixNetException.
        /// </summary>
        public static void DeleteRecord(SQLiteConnection sqLiteConnection, string tableName, string whereClause)
        {
            if (sqLiteConnection == null) throw new ArgumentNullException("sqLiteConnection");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");
            var query = string.Format(CultureInfo.CurrentCulture, "DELETE FROM {0} WHERE {1}", tableName, whereClause);
            ExecuteNonQuery(sqLiteConnection, query);
        }

        public static void DeleteAllRecords(SQLiteConnection sqLiteConnection, string tableName)
        {
            if (sqLiteConnection == null) throw new ArgumentNullException("sqLiteConnection");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");
            // Without a WHERE clause every row is removed, while the table and its schema remain.
            var query = string.Format(CultureInfo.CurrentCulture, "DELETE FROM {0}", tableName);
            ExecuteNonQuery(sqLiteConnection, query);
        }
        #endregion

        #region DATA TYPE

        /// <summary>
        /// Uses short type names ("DateTime", "Int32"), unlike the full names in StringToObject,
        /// and any other name returns the value unchanged. Dates must match dbFormat exactly in the
        /// invariant culture. For example ("42", "Int32", f) gives 42, "4x" raises DataFormatError,
        /// and "3000000000" raises IntegerDataOverflowError. A null value passes through only on
        /// the default branch; the parse branches let the ArgumentNullException escape unwrapped.
        /// </summary>
        public static object CorrectTypeValue(string value, string dataType, string dbFormat)
        {
            if (string.IsNullOrEmpty(dataType)) throw new ArgumentNullException("dataType");
            try
            {
                switch (dataType)
                {
                    case "DateTime":
                        return DateTime.ParseExact(value, dbFormat, CultureInfo.InvariantCulture);
                    case "Int32":
                        return int.Parse(value, CultureInfo.InvariantCulture);
                    default:
                        return value;
                }
            }
            catch (FormatException fe)
            {
                throw new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.DataFormatError, value, dataType), fe);
            }
            catch (OverflowException oe)
            {
                throw new DravirixNetException(string.Format(CultureInfo.CurrentCulture, Resources.IntegerDataOverflowError, value), oe);
            }
        }

        /// <summary>
        /// Matches on the full type name. Only DateTime and Int32 get their own DbType, and every
        /// other type, including Int64 and Double, maps to DbType.String. The type must not be
        /// null, since ToString is called on it.
        /// </summary>
        public static DbType SystemToSqLiteType(Type dataType)
        {
            switch (dataType.ToString())
            {
                case "System.DateTime":
                    return DbType.DateTime;
                case "System.Int32":
                    return DbType.Int32;
                default:
                    return DbType.String;
            }
        }

        /// <summary>
        /// Checks for the table by running SELECT * against it, so the whole table is read. Any
        /// SQLiteException, not only a missing table, yields false, and so does a connection that
        /// cannot be opened.
        /// </summary>
        public static bool IsTableExists(SQLiteConnection sqLiteConnection, string tableName)
        {
            if (sqLiteConnection == null) throw new ArgumentNullException("sqLiteConnection");
            if (string.IsNullOrEmpty(tableName)) throw new ArgumentNullException("tableName");

            if (!ConnectToSqLiteDb(sqLiteConnection)) return false;

            var selectCommand = string.Format(CultureInfo.InvariantCulture, "Select * from {0}", tableName);

            using (var sqLiteDataAdapter = new SQLiteDataAdapter(selectCommand, sqLiteConnection))
            {
                sqLiteDataAdapter.MissingSchemaAction = MissingSchemaAction.Add;
                using (var dataSet = new DataSet())
                {
                    dataSet.Locale = CultureInfo.InvariantCulture;
                    dataSet.Reset();
                    try
                    {
                        sqLiteDataAdapter.Fill(dataSet, tableName);
                        return true;
                    }
                    catch (SQLiteException)
                    {
                        return false;
                    }
                }
            }
        }
        #endregion

        #region CONVERSION TO OBJECT

        /// <summary>
        /// Columns are matched by caption. Every value is turned into a string in the invariant
        /// culture, as StringToObject reads it, and DBNull becomes an empty string.
        /// </summary>
        static IEnumerable<FieldValue> GetFieldsFromDataRow(DataRow dataRow)
        {
            // SetPropertiesValue later matches these field names against property names ignoring
            // case, so captions must equal property names apart from case.
            return
                from DataColumn column in dataRow.Table.Columns
                select new FieldValue(column.Caption, Convert.ToString(dataRow[column.Caption], CultureInfo.InvariantCulture)) into fieldValue
                select fieldValue;
        }

        /// <summary>
        /// Reads only properties marked with the Db attribute. Null values become empty strings,
        /// arrays are joined by ArrayToString, and XmlField properties that have a value are
        /// serialized with XmlUtilities.ObjectToXml. Properties whose type carries DbObject are
        /// flattened by recursion into the same list under their own names. Any failure is wrapped
        /// with the object's type name.
        /// </summary>
        public static FieldValue[] GetDbFieldsFromProperties(object obj)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            var propertiesList = new List<FieldValue>();
            try
            {
                var properties = obj.GetType().GetProperties();

                foreach (var propertyInfo in properties)
                {
                    if (Attribute.GetCustomAttribute(propertyInfo, typeof(Db)) == null)
                    {
                        continue;
                    }
                    var value = propertyInfo.GetValue(obj, null);
                    var strVal = (value != null) ? Convert.ToString(value, CultureInfo.InvariantCulture) : String.Empty;
                    //Check for array
                    var baseType = propertyInfo.PropertyType.BaseType;
                    // The check uses the declared type's base type, so it holds for arrays such as
                    // int[] or string[], and the joined text replaces the plain Convert.ToString
                    // result.
                    if (baseType != null && (baseType.FullName == "System.Array" && value != null)) strVal = ArrayToString((Array)value);
                    // An XmlField property whose value is null skips this branch and falls through
                    // to the checks below.
                    if (propertyInfo.GetCustomAttributes(typeof(XmlField), true).Length != 0 && value != null)
                    {
                        propertiesList.Add(new FieldValue(propertyInfo.Name, XmlUtilities.ObjectToXml(propertyInfo.PropertyType, value)));
                        continue;
                    }
                    // A null value of a DbObject type makes the recursive call throw
                    // ArgumentNullException, which the handler below wraps with the outer type's
                    // name.
                    if (propertyInfo.PropertyType.GetCustomAttributes(typeof(DbObject), true).Length == 0) propertiesList.Add(new FieldValue(propertyInfo.Name, strVal));
                    else propertiesList.AddRange(GetDbFieldsFromProperties(value));
                }
            }
            catch (Exception exception)
            {
                throw new DravirixNetException(string.Format(CultureInfo.CurrentCulture, "Reading the fields of {0} failed.", obj.GetType().FullName), exception);
            }
            return propertiesList.ToArray();
        }

        /// <summary>
        /// Get object from DataRow
        /// </summary>
        /// <returns>object</returns>
        public static object GetObjectFromDataRow(object obj, DataRow dataRow)
        {
            // Fills the given instance in place and returns that same instance.
            if (obj == null) throw new ArgumentNullException("obj");
            if (dataRow == null) throw new ArgumentNullException("dataRow");
            return SetPropertiesValue(obj, GetFieldsFromDataRow(dataRow).ToList());
        }

        /// <summary>
        /// Get object from DataRow
        /// </summary>
        /// <param name="type">object type</param>
        /// <param name="dataRow">Data row</param>
        /// <returns>Object</returns>
        public static object GetObjectFromDataRow(Type type, DataRow dataRow)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (dataRow == null) throw new ArgumentNullException("dataRow");
            // Activator.CreateInstance needs the type to have a public parameterless constructor.
            var obj = Activator.CreateInstance(type);
            return SetPropertiesValue(obj, GetFieldsFromDataRow(dataRow).ToList());
        }

        public static object GetObjectsFromTable(Type type, DataTable dataTable)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (dataTable == null) throw new ArgumentNullException("dataTable");
            // The result is created at run time as a List of the given type and returned as
            // object, so callers cast it, as GetAntennas does with List<Antenna>.
            var res = Activator.CreateInstance(typeof(List<>).MakeGenericType(type)) as IList;
            if (res == null) throw new DravirixNetException(string.Format(CultureInfo.CurrentCulture, "Impossible to create list of object {0}", type.FullName));
            // Builds one object per row, in row order.
            foreach (DataRow row in dataTable.Rows) res.Add(GetObjectFromDataRow(type, row));
            return res;
        }

        /// <summary>
        /// DbObject-typed properties get a fresh instance filled recursively from the same flat
        /// list, mirroring the flattening in GetDbFieldsFromProperties. Other Db-marked properties
        /// take every field whose name matches ignoring case. With duplicate names the last one
        /// wins, and properties with no match keep their current value.
        /// </summary>
        public static object SetPropertiesValue(object obj, List<FieldValue> fieldValues)
        {
            if (obj == null) throw new ArgumentNullException("obj");
            if (fieldValues == null) throw new ArgumentNullException("fieldValues");
            var properties = obj.GetType().GetProperties();
            foreach (var propertyInfo in properties)
            {
                if (Attribute.GetCustomAttribute(propertyInfo, typeof(Db)) == null)
                {
                    continue;
                }
                if (propertyInfo.PropertyType.GetCustomAttributes(typeof(DbObject), true).Length != 0)
                    propertyInfo.SetValue(obj, SetPropertiesValue(Activator.CreateInstance(propertyInfo.PropertyType), fieldValues), null);
                else
                {
                    var prInfo = propertyInfo;
                    foreach (FieldValue fieldValue in fieldValues.Where(fv => fv.Name.Equals(prInfo.Name, StringComparison.OrdinalIgnoreCase))) SetPropertyValue(propertyInfo, obj, fieldValue.Value);
                }
            }
            return obj;
        }

        /// <summary>
        /// The order of checks matters: array types are handled first, then XmlField properties,
        /// then scalar parsing, so an array marked XmlField is still read as separated text.
        /// </summary>
        public static void SetPropertyValue(PropertyInfo propertyInfo, object obj, string fieldValue)
        {
            if (propertyInfo == null) throw new ArgumentNullException("propertyInfo");
            if (obj == null) throw new ArgumentNullException("obj");
            if (fieldValue == null) throw new ArgumentNullException("fieldValue");

            //Check for array
            var type = propertyInfo.PropertyType.BaseType;
            // For an int[] property the stored text is split and each piece parsed as int. An
            // empty string, as produced for DBNull, gives an empty array here, whereas the scalar
            // path fails on an empty string for numeric, boolean and date types.
            if (type != null && (type.FullName == "System.Array" && propertyInfo.PropertyType.HasElementType)) propertyInfo.SetValue(obj, StringToArray(fieldValue, propertyInfo.PropertyType.GetElementType(), StringArraySeparator.ToCharArray()), null);
            //Check for XML
            else if (propertyInfo.GetCustomAttributes(typeof(XmlField), true).Length != 0) propertyInfo.SetValue(obj, XmlUtilities.GetObjectFromXml(propertyInfo.PropertyType, fieldValue), null);
            else propertyInfo.SetValue(obj, StringToObject(fieldValue, propertyInfo.PropertyType), null);
        }

        /// <summary>
        /// Each element is converted with the invariant culture, matching the invariant parsing in
        /// StringToObject. An empty array gives an empty string.
        /// </summary>
        public static string ArrayToString(Array array)
        {
            if (array == null) throw new ArgumentNullException("array");
            return String.Join(StringArraySeparator.ToString(CultureInfo.InvariantCulture), array.Cast<object>().Select(obj => Convert.ToString(obj, CultureInfo.InvariantCulture)).ToArray());
        }

        /// <summary>
        /// Empty pieces are skipped, so consecutive, leading or trailing separators produce no
        /// elements. Each remaining piece is parsed by StringToObject for the element type.
        /// </summary>
        public static Array StringToArray(string str, Type type, char[] separator)
        {
            if (str == null) throw new ArgumentNullException("str");
            if (type == null) throw new ArgumentNullException("type");
            if (separator == null || separator.Length == 0) throw new ArgumentNullException("separator");

            var res = str.Split(separator);
            var list = Activator.CreateInstance(typeof (List<>).MakeGenericType(type)) as IList;
            if (list == null) throw new DravirixNetException(string.Format(CultureInfo.CurrentCulture, "Impossible to create list of object {0}", type.FullName));
            foreach (var s in res.Where(s => !String.IsNullOrEmpty(s))) list.Add(StringToObject(s, type));
            return ListToArray(list, type);
        }

        /// <summary>
        /// Supports only string, int, double, bool and UUID element types. Any other type, even one
        /// StringToObject can parse such as long, reaches the default branch and is reported as an
        /// unknown type. The casts hold because StringToArray created the list as List of that
        /// type.
        /// </summary>
        static Array ListToArray(IList list, Type type)
        {
            if (list == null) throw new ArgumentNullException("list");
            if (type == null) throw new ArgumentNullException("type");
            try
            {
                switch (type.FullName)
                {
                    case "System.String":
                        return ((List<string>)list).ToArray();
                    case "System.Int32":
                        return ((List<int>)list).ToArray();
                    case "System.Double":
                        return ((List<double>)list).ToArray();
                    case "System.Boolean":
                        return ((List<bool>)list).ToArray();
                    case "Utilities.UUID":
                        return ((List<UUID>)list).ToArray();
                    default:
                        // This bare exception only routes control to the handler below, which adds
                        // the type name.
                        throw new Exception();
                }
            }
            catch (Exception exception)
            {
                throw new DravirixNetException(string.Format(CultureInfo.CurrentCulture, "Unknown type {0}.", type), exception);
            }
        }

        /// <summary>
        /// Convert string to object accordingly type  
        /// </summary>
        /// <param name="val">Data string</param>
        /// <param name="type">type</param>
        /// <returns>Data object</returns>
        public static object StringToObject(string val, Type type)
        {
            // Dispatches on the full type name, and unlisted types, including enums and nullable
            // types, get the string back unchanged. bool.Parse accepts "True" and "False" in any
            // case, matching what Convert.ToString writes. Only FormatException is wrapped; an
            // OverflowException, such as "3000000000" for Int32, escapes as is.
            if (val == null) throw new ArgumentNullException("val");
            if (type == null) throw new ArgumentNullException("type");
            try
            {
                switch (type.FullName)
                {
                    case "System.Int32":
                        // Numbers and dates use invariant culture, as they are written, so "1.5"
                        // always parses as one and a half.
                        return int.Parse(val, CultureInfo.InvariantCulture);
                    case "System.Int64":
                        return long.Parse(val, CultureInfo.InvariantCulture);
                    case "System.Double":
                        return double.Parse(val, CultureInfo.InvariantCulture);
                    case "System.Boolean":
                        return bool.Parse(val);
                    case "System.DateTime":
                        return DateTime.Parse(val, CultureInfo.InvariantCulture);
                    case "Utilities.UUID":
                        return new UUID(val);
                    default:
                        return val;
                }
            }
            catch (FormatException formatException)
            {
                throw new DravirixNetException(string.Format(CultureInfo.CurrentCulture, "Parse {0} value of type{1} exception.", val, type), formatException);
            }
        }
        #endregion


        /// <summary>
        /// Builds the connection string from the path with Version=3, and the using disposes the
        /// connection once the table has been filled. Returns null when SelectRecordsFromTable
        /// cannot open the connection.
        /// </summary>
        static public DataTable SelectAntennas(string dbPath)
        {
            var strConnexion = string.Format(CultureInfo.InvariantCulture, "Data Source={0};Version=3;", dbPath);
            using (var connection = new SQLiteConnection(strConnexion))
            {
                var selectQuery = "Select Id, Radius, MeasurePointHeight from tab_Antennas ORDER BY Id";
                var tableAnteenas = SelectRecordsFromTable(connection, selectQuery, "tab_Antennas");
                return tableAnteenas;
            }
        }

        /// <summary>
        /// Each antenna is rendered with its own ToString. Any failure is replaced by a
        /// DravirixNetException with AntennaTypesListGetError and no inner exception.
        /// </summary>
        static public string[] GetAntennasType(string dbPath)
        {
            try
            {
                return GetAntennas(dbPath).Select(antenna => antenna.ToString()).ToArray();
            }
            catch (Exception)
            {
                throw new DravirixNetException(Resources.AntennaTypesListGetError);
            }
        }

        /// <summary>
        /// A null table from SelectAntennas makes GetObjectsFromTable throw. That failure, like any
        /// other, is logged by Logger.TraceError and replaced by a DravirixNetException without the
        /// original as inner exception. Only Id, Radius and MeasurePointHeight are selected, so
        /// other Db-marked Antenna properties keep their defaults.
        /// </summary>
        static public Antenna[] GetAntennas(string dbPath)
        {
            try
            {
                var table = SelectAntennas(dbPath);
                return ((List<Antenna>)GetObjectsFromTable(typeof (Antenna), table)).ToArray();
            }
            catch (Exception exception)
            {
                Logger.TraceError(exception);
                throw new DravirixNetException(Resources.AntennaListGetError);
            }
        }

        /// <summary>
        /// Reads from a fixed database path and returns null when that file is missing, before any
        /// connection is attempted.
        /// </summary>
        static public DataTable GetNetViewConnections()
        {
            var dbPath = @"C:\ProgramData\DRAVIRIX NET\NetView\DravirixNetDb.db3";
            if (!File.Exists(dbPath)) return null;
            var strConnexion = string.Format(CultureInfo.InvariantCulture, "Data Source={0};Version=3;", dbPath);
            using (var connection = new SQLiteConnection(strConnexion))
            {
                return SelectRecordsFromTable(connection, "SELECT * FROM [Connections]", "Connections");
            }
        }

        /// <summary>
        /// Takes a complete connection string rather than a path. A connection that cannot be
        /// opened gives null through SelectRecordsFromTable.
        /// </summary>
        static public DataTable SelectAllRecordsFromSystemStatisticFTable(string conString)
        {
            using (var connection = new SQLiteConnection(conString))
            {
                return SelectRecordsFromTable(connection, "SELECT ID, Data FROM [SystemStatistic]", "SystemStatistic");
            }
        }
    }
}
