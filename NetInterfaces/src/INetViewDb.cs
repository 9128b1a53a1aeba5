/*
 * Declares the data-access contract for a database that holds a files table, a connections table
 * and an RcParams table, with add, delete, select and edit operations for each. Records go in as
 * FieldValue sets, filters go in as raw where-clause strings, and every select returns a
 * DataTable.
 */
using System.Collections.Generic;
using System.Data;
using Utilities;

namespace NetInterfaces
{
    public interface INetViewDb
    {
        void CreateDravirixNetDb();
        void CloseDb();
        void AddRecordToFileTable(FieldValue[] fieldValues);
        void DeleteRecordFromFileTable(string whereClause);
        void DeleteAllRecordsFromFileTable();
        DataTable SelectRecordsFromFilesTable(string whereClause);
        DataTable SelectAllRecordsFromFilesTable();
        DataTable SelectUuidsFromFilesTable();
        void EditFilesRecords(IEnumerable<FieldValue> fieldValues, string whereClause);
        void EditFileState(FieldValue fieldValue, string whereClause);
        void AddRecordToConnectionsTable(FieldValue[] fieldValues);
        void DeleteRecordFromConnectionsTable(string whereClause);
        DataTable SelectRecordsFromConnectionsTable(string whereClause);
        DataTable SelectRecordsFromConnectionsTable();
        /// <summary>
        /// Takes no where clause, unlike EditFilesRecords, so the rows to change can only be
        /// identified through the field values passed in.
        /// </summary>
        void EditConnectionsRecords(IEnumerable<FieldValue> fieldValues);
        void AddRecordToRcParamsTable(FieldValue[] fieldValues);
        void DeleteRecordFromRcParamsTable(string whereClause);
        DataTable SelectRecordsFromRcParamsTable(string whereClause);
        /// <summary>
        /// Selects by one field against a UUID instead of a where clause; EditRcParamsField uses
        /// the same field-and-UUID addressing to write a single string value.
        /// </summary>
        DataTable SelectRecordsFromRcParamsTable(string field, UUID uuid);
        DataTable SelectRecordsFromRcParamsTable();
        void EditRcParamsField(string field, string value, UUID uuid);
        void EditRcParamsRecord(IEnumerable<FieldValue> fieldValues);
        /// <summary>
        /// Creates the database together with every table, unlike CreateDravirixNetDb.
        /// </summary>
        void CreateDbWithAllTables();
    }
}
