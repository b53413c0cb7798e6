/*
 * Extension methods convert between objects and ADO.NET tables. ToDataTable does the work: it
 * copies DataRow sequences directly, and otherwise makes one column per public property of T and
 * one row per item. ToDataSet, ToDataRow and the AddDataTables overloads build on it to place
 * named tables into a target DataSet. The remaining helpers read a first row, returning null when
 * there is none, or turn a table into dynamic objects.
 */
using System;
using System.Linq;
using System.Data;
using System.ComponentModel;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public static class DataAccessCacheExtensions
    {
        public static DataSet ToDataSet<T>(this IEnumerable<T> list)
        {
            var data = new DataSet();
            data.Tables.Add(list.ToDataTable<T>());
            return data;
        }

        public static DataTable ToDataTable<T>(this IEnumerable<T> list)
        {
            // A DataTable passed through AsEnumerable arrives here as
            // EnumerableRowCollection<DataRow>, and its rows are copied with their schema.
            // CopyToDataTable throws on an empty source, which is why Any is checked, so an empty
            // input yields a table with no columns.
            var dataRowEnumerable = list as EnumerableRowCollection<DataRow>;
            if (dataRowEnumerable != null)
            {
                if (dataRowEnumerable.Any())
                {
                    return dataRowEnumerable.CopyToDataTable<DataRow>();
                }

                return new DataTable();
            }

            var table = new DataTable();
            var properties = TypeDescriptor.GetProperties(typeof(T));

            foreach (PropertyDescriptor property in properties)
            {
                // DataColumn cannot take Nullable<T> as its type, so an int? property, for
                // example, becomes an Int32 column, and its nulls are stored as DBNull below.
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            }

            foreach (var item in list)
            {
                var row = table.NewRow();
                foreach (PropertyDescriptor property in properties)
                {
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                }
                table.Rows.Add(row);
            }
            return table;
        }

        public static DataRow ToDataRow<T>(this IEnumerable<T> list, string strTableName = null)
        {
            var dataset = list.ToDataSet<T>();
            // The returned row stays attached to its table, so row.Table still reaches the whole
            // table; an empty sequence gives null.
            if ((dataset.Tables.Count > 0) && (dataset.Tables[0].Rows.Count > 0))
            {
                if (strTableName != null)
                    dataset.Tables[0].TableName = strTableName;
                return dataset.Tables[0].Rows[0];
            }
            else
            {
                return null;
            }
        }

        public static DataRow ToDataRow<T>(this T item, string strTableName = null)
        {
            if ((typeof(T).IsValueType) || (typeof(T).Name == "String"))
                return (new ValueWrapper<T>[] { new ValueWrapper<T>(item) }).AsEnumerable().ToDataRow(strTableName);
            else
                return ((IEnumerable<T>)new List<T>() { item }).ToDataRow(strTableName);
        }

        /// <summary>
        /// Each pass renames source table 0 if tableNames has a non-null entry at that position,
        /// then removes it before adding it to the target, because a DataTable can belong to only
        /// one DataSet; the source ends empty. With names {"A", null}, three tables arrive as "A"
        /// followed by two that keep their names.
        /// </summary>
        public static void AddDataTables(this DataSet dataSet, DataSet dataSetToAdd, params string[] tableNames)
        {
            if (dataSetToAdd != null)
            {
                int i = 0;
                while (0 < dataSetToAdd.Tables.Count)
                {
                    if ((tableNames != null) && (tableNames.Length > i) && (tableNames[i] != null))
                    {
                        dataSetToAdd.Tables[0].TableName = tableNames[i];
                    }
                    DataTable dataTable = dataSetToAdd.Tables[0];
                    dataSetToAdd.Tables.RemoveAt(0);
                    dataSet.Tables.Add(dataTable);
                    i++;
                }
            }
        }

        public static void AddDataTables(this DataSet dataSet, DataTable dataTableToAdd, string tableName)
        {
            if (dataTableToAdd != null)
            {
                dataSet.AddDataTables(dataTableToAdd.AsEnumerable().ToDataSet(), tableName);
            }
        }

        public static void AddDataTables(this DataSet dataSet, DataRow dataRowToAdd, string tableName)
        {
            if (dataRowToAdd != null)
            {
                // Copies every row of the table this row belongs to, not only this row.
                dataSet.AddDataTables(dataRowToAdd.Table.AsEnumerable().ToDataSet(), tableName);
            }
            else
            {
                // A null row still adds an empty table named tableName, so
                // FirstOrDefaultByTableName finds the name and returns null.
                dataSet.Tables.Add(tableName);
            }
        }

        public static void AddDataTables<T>(this DataSet dataSet, T item, string tableName)
        {
            var dataRowToAdd = item.ToDataRow<T>();
            dataSet.AddDataTables(dataRowToAdd, tableName);
        }

        /// <summary>
        /// DataRowCollection is not IEnumerable&lt;DataRow&gt;, so LINQ's FirstOrDefault does not
        /// apply to it; this returns null for a null or empty collection.
        /// </summary>
        public static DataRow FirstOrDefault(this DataRowCollection rows)
        {
            if ((rows != null) && (rows.Count > 0))
            {
                return rows[0];
            }
            else
            {
                return null;
            }
        }

        public static DataRow FirstOrDefaultByTableName(this DataSet dataSet, string tableName)
        {
            if (dataSet.Tables.Contains(tableName) &&
                (dataSet.Tables[tableName].Rows != null) &&
                (dataSet.Tables[tableName].Rows.Count > 0))
            {
                return dataSet.Tables[tableName].Rows[0];
            }
            else
            {
                return null;
            }
        }

        public static List<dynamic> ToDynamic(this DataTable dt)
        {
            var dynamicDt = new List<dynamic>();
            foreach (DataRow row in dt.Rows)
            {
                dynamic dyn = new System.Dynamic.ExpandoObject();
                dynamicDt.Add(dyn);
                foreach (DataColumn column in dt.Columns)
                {
                    var dic = (IDictionary<string, object>)dyn;
                    // Cells are copied as stored, so a null cell becomes DBNull.Value on the
                    // dynamic object rather than null.
                    dic[column.ColumnName] = row[column];
                }
            }
            return dynamicDt;
        }
    }
}
