/*
 * Declares what a log store offers over two tables, a system log and a user log: creating and
 * dropping each table, adding and deleting records, counting them, and reading them back as
 * DataTable results, with filters and sort orders passed as clause strings.
 */
using System.Collections.Generic;
using System.Data;

namespace Utilities;

/// <summary>
/// Logs database interface.
/// </summary>
public interface ILogsDb
{
    void AddSystemLogTable();

    void DeleteSystemLogTable();

    void AddRecordToSystemLogTable(FieldValue[] fieldValues);

    void DeleteRecordFromSystemLogTable(string whereClause);

    void DeleteAllRecordsFromSystemLogTable();

    long SelectCountSystemLogTable();

    DataTable SelectRecordsFromSystemLogTable(string whereClause);

    DataTable SelectOrderedRecordsFromSystemLogTable(string orderClause);

    DataTable SelectRecordsFromSystemLogTable();

    void AddUserLogTable();

    void DeleteUserLogTable();

    void AddRecordToUserLogTable(FieldValue[] fieldValues);

    void DeleteRecordFromUserLogTable(string whereClause);

    long SelectCountUserLogTable();

    DataTable SelectRecordsFromUserLogTable(string whereClause);

    DataTable SelectOrderedRecordsFromUserLogTable(string orderClause);

    DataTable SelectRecordsFromUserLogTable();

    /// <summary>
    /// Only the user log has an edit operation, and it takes any sequence of field values rather
    /// than the array the add methods take.
    /// </summary>
    void EditUserLogRecord(IEnumerable<FieldValue> fieldValues);

    void AddLogsTables();
}
