/*
 * Declares the data-access contract for the NTRIP account, client and server tables. Each table
 * has its own add-table and delete-table methods, and AddNtripTables covers all of them in one
 * call. Records are added and edited as FieldValue sequences, removed by where-clause strings, and
 * read back as DataTable results.
 */
using System.Collections.Generic;
using System.Data;
using Utilities;

namespace NetInterfaces
{
    public interface INtripDb
    {
        void CreateDravirixNetDb();
        void CloseDb();
        void AddRecordToNtripAccountTable(IEnumerable<FieldValue> fieldValues);
        void DeleteRecordFromNtripAccountTable(string whereClause);
        DataTable SelectRecordsFromNtripAccountTable(string whereClause);
        DataTable SelectRecordsFromNtripAccountTable();
        void EditNtripAccountRecord(IEnumerable<FieldValue> fieldValues);
        void AddNtripClientTable();
        void DeleteNtripClientTable();
        void AddRecordToNtripClientTable(IEnumerable<FieldValue> fieldValues);
        void DeleteRecordFromNtripClientTable(string whereClause);
        DataTable SelectRecordsFromNtripClientTable(string whereClause);
        /// <summary>
        /// Takes a complete query string rather than a where clause, the only method here that
        /// does, so the caller writes the whole statement.
        /// </summary>
        DataTable CustomQueryFromNtripClientTable(string query);
        DataTable SelectRecordsFromNtripClientTable();
        void EditNtripClientRecord(IEnumerable<FieldValue> fieldValues);
        void AddNtripTables();
        void AddNtripAccountTable();
        void DeleteNtripAccountTable();
        void AddNtripServerTable();
        void DeleteNtripServerTable();
        void AddRecordToNtripServerTable(IEnumerable<FieldValue> fieldValues);
        void DeleteRecordFromNtripServerTable(string whereClause);
        DataTable SelectRecordsFromNtripServerTable(string whereClause);
        DataTable SelectRecordsFromNtripServerTable();
        void EditNtripServerRecord(IEnumerable<FieldValue> fieldValues);
    }
}
