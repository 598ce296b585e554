/*
 * Generates SQL Server script text for moving Azure table data into a relational table: a CREATE
 * TABLE statement from a CLR type's properties or from one DynamicTableEntity, and an INSERT
 * statement for one entity. Column types come from two ConvertToSQLDataType overloads, one keyed
 * by .NET type and one by EdmType; GetPropertyValue renders values and GetStringInSQLScript quotes
 * strings. For entities, PartitionKey, RowKey, Timestamp and ETag always come first, followed by
 * the entity's own properties in dictionary order. The CREATE and INSERT scripts for entities with
 * the same property set therefore line up column for column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;
using Microsoft.WindowsAzure.Storage.Table;
using System.Reflection;

namespace WindowsAzureTable.Common
{
    public class ExportHelper
    {
        /// <summary>
        /// Columns come from the public properties of typeof(T), not from obj's runtime type, and
        /// each is declared nullable. For example, a type with Name (string) and Count (int) gives
        /// "Create Table [dbo].[t]([Name] [nvarchar](max) NULL, [Count] [int] NULL) ON [PRIMARY]
        /// TEXTIMAGE_ON [PRIMARY]".
        /// </summary>
        public static string GetCreateTableSQLScript<T>(T obj, string tablename)
        {
            StringBuilder sbTmpl = new StringBuilder();
            sbTmpl.Append("Create Table [dbo].[");
            sbTmpl.Append(tablename);
            sbTmpl.Append("](");

            var properties = typeof (T).GetProperties();
            foreach (var propertyInfo in properties)
            {
                sbTmpl.AppendFormat("[{0}] ", propertyInfo.Name);
                var dtPropType = ConvertToSQLDataType(propertyInfo.PropertyType);
                sbTmpl.Append(dtPropType + " NULL, ");
            }
            // Every column ends with ", ", so dropping the last two characters closes the list.
            sbTmpl.Remove(sbTmpl.Length - 2, 2);

            // Puts both the row data and the large-value data in the PRIMARY filegroup.
            sbTmpl.Append(") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]");

            return sbTmpl.ToString();
        }

        /// <summary>
        /// The four system columns are NOT NULL and the entity's own columns allow NULL; the column
        /// set comes from this one entity's properties.
        /// </summary>
        public static string GetCreateTableSQLScript(DynamicTableEntity dte, string tableName)
        {
            StringBuilder sbTmpl = new StringBuilder();
            sbTmpl.AppendFormat("CREATE TABLE [dbo].[{0}](", tableName);
            sbTmpl.Append("[PartitionKey] [nvarchar](max) NOT NULL,");
            sbTmpl.Append("[RowKey] [nvarchar](max) NOT NULL,");
            sbTmpl.Append("[Timestamp] [datetime] NOT NULL,");
            sbTmpl.Append("[ETag] [nvarchar](max) NOT NULL,");

            foreach (var prop in dte.Properties)
            {
                var dtPropType = ConvertToSQLDataType(prop.Value.PropertyType);
                sbTmpl.AppendFormat("[{0}] ", prop.Key);
                sbTmpl.Append(dtPropType + " NULL,");
            }
            // Each column here ends with a single comma, so one character is trimmed; with no
            // custom properties, the trimmed comma is the one after [ETag].
            sbTmpl.Remove(sbTmpl.Length - 1, 1);

            sbTmpl.Append(") ON [PRIMARY] TEXTIMAGE_ON [PRIMARY]");

            return sbTmpl.ToString();
        }

        /// <summary>
        /// Both loops walk dte.Properties, so the names and values appear in the same order as long
        /// as the dictionary is not changed between the two loops.
        /// </summary>
        public static string GetInsertRowSQLScript(DynamicTableEntity dte, string tableName)
        {
            StringBuilder sbTmpl = new StringBuilder();
            sbTmpl.AppendFormat("Insert Into [dbo].[{0}](", tableName);
            sbTmpl.Append("[PartitionKey],");
            sbTmpl.Append("[RowKey],");
            sbTmpl.Append("[Timestamp],");
            sbTmpl.Append("[ETag],");
            foreach (var prop in dte.Properties)
            {
                sbTmpl.AppendFormat("[{0}],", prop.Key);
            }
            sbTmpl.Remove(sbTmpl.Length - 1, 1);
            sbTmpl.Append(") Values (");

            // A null key becomes an empty string, so the NOT NULL key columns receive ''.
            sbTmpl.Append(string.Format("{0},", GetStringInSQLScript(dte.PartitionKey ?? string.Empty)));
            sbTmpl.Append(string.Format("{0},", GetStringInSQLScript(dte.RowKey ?? string.Empty)));
            // Style 121 parses text in the form yyyy-mm-dd hh:mi:ss.mmm; the format drops
            // Timestamp's offset and keeps the clock time in whatever offset the value carries.
            sbTmpl.Append(string.Format("convert(datetime, '{0}', 121),", dte.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
            sbTmpl.Append(GetStringInSQLScript(dte.ETag) + ",");
            foreach (var prop in dte.Properties)
            {
                // Each rendered value ends with a comma, and the Remove below trims the one after
                // the last value.
                sbTmpl.Append(GetPropertyValue(prop.Value));
            }
            sbTmpl.Remove(sbTmpl.Length - 1, 1);

            sbTmpl.Append(");");

            return sbTmpl.ToString();
        }

        // Get property string by its data type
        private static string GetPropertyValue(EntityProperty prop)
        {
            switch (prop.PropertyType)
            {
                case EdmType.String:
                    return string.Format("{0},", GetStringInSQLScript(prop.StringValue));
                case EdmType.Int32:
                    return string.Format("{0},", prop.Int32Value);
                case EdmType.Int64:
                    return string.Format("{0},", prop.Int64Value);
                case EdmType.Double:
                    // Invariant, so the decimal point is a point whatever the machine's culture.
                    return string.Format(CultureInfo.InvariantCulture, "{0},", prop.DoubleValue);
                case EdmType.DateTime:
                    // A null DateTime writes SQL null instead of a quoted value.
                    if (prop.DateTime == null)
                    {
                        return "null,";
                    }

                    return string.Format("convert(datetime, '{0}', 121),", prop.DateTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                case EdmType.Guid:
                    // A Guid is written in single quotes in its default hyphenated form, which SQL
                    // Server converts to uniqueidentifier.
                    return prop.GuidValue == null ? "null," : string.Format("'{0}',", prop.GuidValue);
                default:
                    throw new NotSupportedException();
            }
        }

        // For each value, change "'" to "''" and add "'" to the front and end
        private static string GetStringInSQLScript(string val)
        {
            if (val == null)
            {
                return null;
            }

            // For example, it's becomes 'it''s'; a null input returns null with no quotes.
            return "'" + val.Replace("'", "''") + "'";
        }

        //Convert to SQL Data Type according to WindowsAzure Storage Data Type
        private static string ConvertToSQLDataType(EdmType edmType)
        {
            // Covers the same six EdmTypes that GetPropertyValue can render, and throws for any
            // other.
            string sqlType = null;
            switch (edmType)
            {
                case EdmType.String:
                    sqlType = "[nvarchar](max)";
                    break;
                case EdmType.Int64:
                    sqlType = "[bigint]";
                    break;
                case EdmType.Int32:
                    sqlType = "[int]";
                    break;
                case EdmType.Double:
                    sqlType = "[float]";
                    break;
                case EdmType.DateTime:
                    sqlType = "[datetime]";
                    break;
                case EdmType.Guid:
                    sqlType = "[uniqueidentifier]";
                    break;
                default:
                    throw new NotSupportedException();
            }
            return sqlType;
        }

        //Convert to SQL Data Type according to .Net Data Type
        private static string ConvertToSQLDataType(Type type)
        {
            // bool and DateTimeOffset are handled only by this overload; the EdmType overload has
            // no case for them.
            string sqlType = null;
            if (type == typeof(string))
            {
                sqlType = "[nvarchar](max)";
            }
            else if (type == typeof(long))
            {
                sqlType = "[bigint]";
            }
            else if (type == typeof(int))
            {
                sqlType = "[int]";
            }
            else if (type == typeof(double))
            {
                sqlType = "[float]";
            }
            else if (type == typeof(DateTime))
            {
                sqlType = "[datetime]";
            }
            else if (type == typeof(Guid))
            {
                sqlType = "[uniqueidentifier]";
            }
            else if (type == typeof(bool))
            {
                sqlType = "[bit]";
            }
            else if (type == typeof(DateTimeOffset))
            {
                sqlType = "[datetimeoffset]";
            }

            return sqlType;
        }
    }
}
