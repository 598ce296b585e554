/*
 * Describes one column of a table export: its name, its table-storage type and the matching SQL
 * Server and ADO.NET types. Its one static method turns a table-storage type into the SQL Server
 * type that is used when a column's SQL type is filled in.
 */
using Microsoft.WindowsAzure.Storage.Table;
using System;


namespace AzureStorageManager.ViewModels.Exports
{
    class DbColumnViewModel
    {
        public string Name { get; set; }
        public EdmType ColumnType { get; set; }
        public System.Data.SqlDbType SqlDbColumnType { get; set; }
        public System.Data.DbType DbColumnType { get; set; }

        /// <summary>
        /// Each handled type maps to its nearest SQL type. For example, Double becomes Float, which
        /// is SQL Server's 8-byte floating point, and String becomes NVarChar; any value not listed
        /// throws NotSupportedException.
        /// </summary>
        public static System.Data.SqlDbType GetSqlDbType(EdmType edmType)
        {
            switch (edmType)
            {
                case EdmType.Binary:
                    return System.Data.SqlDbType.Binary;
                case EdmType.Boolean:
                    return System.Data.SqlDbType.Bit;
                case EdmType.DateTime:
                    return System.Data.SqlDbType.DateTime;
                case EdmType.Double:
                    return System.Data.SqlDbType.Float;
                case EdmType.Guid:
                    return System.Data.SqlDbType.UniqueIdentifier;
                case EdmType.Int32:
                    return System.Data.SqlDbType.Int;
                case EdmType.Int64:
                    return System.Data.SqlDbType.BigInt;
                case EdmType.String:
                    return System.Data.SqlDbType.NVarChar;
                default:
                    throw new NotSupportedException();
            }

        }
    }
}
