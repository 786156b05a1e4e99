using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace DAL.Models
{
    public static class GlobalFunctionHelper
    {
        /// <summary>
        /// A table with a column per public property of T (a Nullable&lt;U&gt; property gives a
        /// column of U) and a row per item.
        /// </summary>
        public static DataTable ToDataTable<T>(List<T> items)
        {
            var table = new DataTable(typeof(T).Name);
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (PropertyInfo property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);

            foreach (T item in items)
            {
                DataRow row = table.NewRow();
                foreach (PropertyInfo property in properties)
                    row[property.Name] = property.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }
    }
}
