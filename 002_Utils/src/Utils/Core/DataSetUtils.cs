using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using System.Reflection;

namespace Daldevel.Utils
{
	public static class DataSetUtils
	{
		/// <summary>
		/// Rows that already belong to the destination table are added as they are. Rows from any
		/// other table are copied by value through ItemArray, which maps values by column position,
		/// not by name, so both tables need compatible column order and types.
		/// </summary>
		public static void AddOrImportRow(DataTable destinationDataTable, DataRow dataRow)
		{
			if (dataRow == null || destinationDataTable == null)
			{
				return;
			}

			if (dataRow.Table == destinationDataTable)
			{
				destinationDataTable.Rows.Add(dataRow);
			}
			else
			{
				DataRow addedRow = destinationDataTable.Rows.Add(dataRow.ItemArray);
			}
		}

		/// <summary>
		/// Removes every row of the named table and then calls AcceptChanges on it. An unknown
		/// table name or a null data set does nothing.
		/// </summary>
		public static void ClearDataTableValues(DataSet dataSet, string tableName)
		{
			if (dataSet == null)
			{
				return;
			}

			if (dataSet.Tables.Contains(tableName))
			{
				dataSet.Tables[tableName].Rows.Clear();
				dataSet.Tables[tableName].AcceptChanges();
			}
		}

        /// <summary>
        /// Builds one column per property of T, unwrapping Nullable types because DataColumn cannot
        /// hold Nullable&lt;T&gt;: an int? property becomes an int column. A null property value is
        /// stored as DBNull. Rows follow the list order.
        /// </summary>
        public static DataTable ConvertListToDataTable<T>(IList<T> data)
        {
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            foreach (PropertyDescriptor prop in properties)
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            foreach (T item in data)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor prop in properties)
                    row[prop.Name] = prop.GetValue(item) ?? DBNull.Value;
                table.Rows.Add(row);
            }
            return table;
        }

        /// <summary>
        /// Returns a DataView as given, a DataTable's DefaultView, or null for any other source,
        /// including null.
        /// </summary>
        public static DataView DataSourceToDataView(object dataSource)
		{
			DataView dataView = dataSource as DataView;

			if (dataView != null)
			{
				return dataView;
			}
			else
			{
				DataTable dataTable = dataSource as DataTable;

				if (dataTable != null)
				{
					return dataTable.DefaultView;
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// Same as the one-argument overload, but a DataSet source is also accepted and resolved
		/// through tableName. The table name is ignored for DataView and DataTable sources, and a
		/// missing table yields null.
		/// </summary>
		public static DataView DataSourceToDataView(object dataSource, string tableName)
		{
			DataView dataView = dataSource as DataView;

			if (dataView != null)
			{
				return dataView;
			}
			else
			{
				DataTable dataTable = dataSource as DataTable;

				if (dataTable != null)
				{
					return dataTable.DefaultView;
				}
				else
				{
					DataSet dataSet = dataSource as DataSet;

					if (dataSet != null)
					{
						DataTable table = dataSet.Tables[tableName];

						if (table == null)
						{
							return null;
						}
						else
						{
							return table.DefaultView;
						}
					}
					else
					{
						return null;
					}
				}
			}
		}

		/// <summary>
		/// Select with explicit row states is used because a plain Select skips deleted rows. Any
		/// added, modified or deleted row makes the result true, and a null data set or unknown
		/// table gives false.
		/// </summary>
		public static bool DataTableHasChanges(DataSet dataSet, string tableName)
		{
			if (dataSet == null)
			{
				return false;
			}

			if (!dataSet.Tables.Contains(tableName))
			{
				return false;
			}

			DataTable dataTable = dataSet.Tables[tableName];

			DataRow[] addedRows = dataTable.Select(null, null, DataViewRowState.Added);
			DataRow[] modifiedRows = dataTable.Select(null, null, DataViewRowState.ModifiedCurrent);
			DataRow[] deletedRows = dataTable.Select(null, null, DataViewRowState.Deleted);

			if ((addedRows.Length > 0) || (modifiedRows.Length > 0) || (deletedRows.Length > 0))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Copies each public property of type into the column of the same name. Properties with no
		/// matching column are skipped. The checks compare the exact property type, so a DateTime?
		/// property is not caught by the DateTime branch and is stored through ToString, matching
		/// the string column FillMetaDataRowFromObject creates for it.
		/// </summary>
		public static void FillDataRowFromObject(Type type, DataRow dataRow, object obj)
		{
			if (dataRow == null || obj == null || type == null)
			{
				return;
			}

			PropertyInfo[] propertyInfos = type.GetProperties();
			DataTable dataTable = dataRow.Table;
			
			foreach (var propertyInfo in propertyInfos)
			{
				DataColumn dataColumn = dataTable.Columns[propertyInfo.Name];

				if (dataColumn == null)
				{
					// Only works with same column provider
					continue;
				}

				object val = propertyInfo.GetValue(obj, null);

				if (val == null)
				{
					dataRow[propertyInfo.Name] = DBNull.Value;

					continue;
				}

				// DateTime.MinValue is treated as "no date" and written as DBNull.
				if (propertyInfo.PropertyType == typeof(DateTime))
				{
					if (((DateTime)val) == DateTime.MinValue)
					{
						dataRow[propertyInfo.Name] = DBNull.Value;
					}
					else
					{
						dataRow[propertyInfo.Name] = val;
					}
				}
				else if (propertyInfo.PropertyType == typeof(string) || 
				         propertyInfo.PropertyType == typeof(int) ||
				         propertyInfo.PropertyType == typeof(double) ||
				         propertyInfo.PropertyType == typeof(bool))
				{
					dataRow[propertyInfo.Name] = val;
				}
				else
				{
					dataRow[propertyInfo.Name] = val.ToString();
				}
			}
		}

		/// <summary>
		/// Adds one column per public property to the given table and returns that same table.
		/// string, int, bool, double and DateTime keep their type, and every other type, nullable
		/// ones included, becomes a string column, which pairs with the ToString branch in
		/// FillDataRowFromObject.
		/// </summary>
		public static DataTable FillMetaDataRowFromObject(Type type, DataTable dataTable)
		{
			if (type == null || dataTable == null)
			{
				return null;
			}

			PropertyInfo[] propertyInfos = type.GetProperties();

			foreach (var propertyInfo in propertyInfos)
			{
				DataColumn dc = new DataColumn(propertyInfo.Name);

				if (propertyInfo.PropertyType == typeof(string))
				{
					dc.DataType = typeof(string);
				}
				else if (propertyInfo.PropertyType == typeof(int))
				{
					dc.DataType = typeof(int);
				}
				else if (propertyInfo.PropertyType == typeof(bool))
				{
					dc.DataType = typeof(bool);
				}
				else if (propertyInfo.PropertyType == typeof(double))
				{
					dc.DataType = typeof(double);
				}
				else if (propertyInfo.PropertyType == typeof(DateTime))
				{
					dc.DataType = typeof(DateTime);
				}
				else
				{
					dc.DataType = typeof(string);
				}

				dataTable.Columns.Add(dc);
			}

			return dataTable;
		}

		/// <summary>
		/// When the table has a single-column primary key on the searched field, Rows.Find does a
		/// keyed lookup. Otherwise the rows are scanned and compared by their text, so an int value
		/// 5 matches "5". A DBNull cell matches an empty search string, since DBNull's text is
		/// empty.
		/// </summary>
		public static DataRow FindDataRow(DataTable dataTable, string searchFieldName, string searchValue)
		{
			if (dataTable == null)
			{
				return null;
			}

			if ((dataTable.Rows).Count > 0)
			{
				DataColumn searchColumn = dataTable.Columns[searchFieldName];

				if (dataTable.PrimaryKey.Length == 1)
				{
					if (dataTable.PrimaryKey[0].ColumnName == searchFieldName)
					{
						return dataTable.Rows.Find(searchValue);
					}
				}

				foreach (DataRow dataRow in dataTable.Rows)
				{
					if (dataRow[searchColumn].ToString() == searchValue)
					{
						return dataRow;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Scans rows in the view's current sort and filter order and returns the underlying
		/// DataRow of the first row whose field text equals searchValue.
		/// </summary>
		public static DataRow FindDataRow(DataView dataView, string searchFieldName, string searchValue)
		{
			if (dataView == null)
			{
				return null;
			}

			if (dataView.Count > 0)
			{
				foreach (DataRowView drv in dataView)
				{
					if (drv[searchFieldName].ToString() == searchValue)
					{
						return drv.Row;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// The match is by row reference, and the index is a position in the view's current sort
		/// and filter, so it changes when those change. The result is -1 when the row is not
		/// visible in the view or when either argument is null.
		/// </summary>
		public static int FindIndexOfDataRowInDataView(DataView dataView, DataRow dataRow)
		{
			if (dataView == null || dataRow == null)
			{
				return -1;
			}

			int index = 0;

			while (index < dataView.Count)
			{
				if (dataView[index].Row == dataRow)
				{
					return index;
				}

				++index;
			}

			return -1;
		}

		/// <summary>
		/// Rows are returned in three groups, modified then added then deleted, and deleted rows
		/// are included through the explicit row state. A null data set gives null rather than an
		/// empty array.
		/// </summary>
		public static DataRow[] GetChangedRows(DataSet dataSet, string tableName)
		{
			if (dataSet == null)
			{
				return null;
			}

			List<DataRow> modifiedRows = new List<DataRow>();
			DataTable dataTable = dataSet.Tables[tableName];

			modifiedRows.AddRange(dataTable.Select(null, null, DataViewRowState.ModifiedCurrent));
			modifiedRows.AddRange(dataTable.Select(null, null, DataViewRowState.Added));
			modifiedRows.AddRange(dataTable.Select(null, null, DataViewRowState.Deleted));

			return modifiedRows.ToArray();
		}

		/// <summary>
		/// Returns the named table's rows in the given state, or null when the data set is null or
		/// the name is empty.
		/// </summary>
		public static DataRow[] GetRows(DataSet dataSet, string tableName, DataViewRowState dataViewRowState)
		{
			if (dataSet == null || String.IsNullOrEmpty(tableName))
			{
				return null;
			}

			return dataSet.Tables[tableName].Select(null, null, dataViewRowState);
		}

		public static bool IsNullOrDBNull(object obj)
		{
			if (obj == DBNull.Value || obj == null)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Also counts a value whose text is empty, such as "", as empty.
		/// </summary>
		public static bool IsNullOrDBNullOrEmpty(object obj)
		{
			if (obj == DBNull.Value || obj == null || String.IsNullOrEmpty(obj.ToString()))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public static string[] ReadStringArrayFromColumn(DataSet dataSet, string fieldName)
		{
			return ReadStringArrayFromColumn(dataSet, fieldName, 0);
		}

		/// <summary>
		/// Yields one string per row of the table at tableIndex. A missing column or a DBNull value
		/// becomes "" through ReadValueAsString, so the array length always equals the row count.
		/// </summary>
		public static string[] ReadStringArrayFromColumn(DataSet dataSet, string fieldName, int tableIndex)
		{
			List<string> values = new List<string>();

			foreach (DataRow dataRow in dataSet.Tables[tableIndex].Rows)
			{
				values.Add(ReadValueAsString(dataRow, fieldName));
			}

			return values.ToArray();
		}

		/// <summary>
		/// Null row, missing column or DBNull give null. Otherwise the stored value is unboxed, so
		/// the column must hold exactly bool.
		/// </summary>
		public static bool? ReadValueAsBool(DataRow dataRow, string fieldName)
		{			
			if (dataRow != null)
			{
				if (dataRow.Table.Columns.Contains(fieldName))
				{					
					if (dataRow[fieldName] != null)
					{
						if (dataRow[fieldName] != DBNull.Value)
						{
							object value = dataRow[fieldName];

							if (value == DBNull.Value)
							{
								return null;
							}
							else
							{
								return (bool)value;
							}
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same null rules as ReadValueAsBool, and the stored value must be a boxed DateTime.
		/// </summary>
		public static DateTime? ReadValueAsDateTime(DataRow dataRow, string fieldName)
		{			
			if (dataRow != null)
			{
				if (dataRow.Table.Columns.Contains(fieldName))
				{					
					if (dataRow[fieldName] != null)
					{
						if (dataRow[fieldName] != DBNull.Value)
						{
							object value = dataRow[fieldName];

							if (value == DBNull.Value)
							{
								return null;
							}
							else
							{
								return (DateTime)value;
							}
						}
					}
				}
			}

			return null;
		}

        /// <summary>
        /// Same null rules, and the stored value must be a boxed DateTimeOffset.
        /// </summary>
        public static DateTimeOffset? ReadValueAsDateTimeOffset(DataRow dataRow, string fieldName)
        {
            if (dataRow != null)
            {
                if (dataRow.Table.Columns.Contains(fieldName))
                {
                    if (dataRow[fieldName] != null && dataRow[fieldName] != DBNull.Value)
                    {
                        object value = dataRow[fieldName];

                        if (value == DBNull.Value)
                        {
                            return null;
                        }
                        else
                        {
                            return (DateTimeOffset)value;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same null rules, and the unboxing cast needs a stored float (Single) value.
        /// </summary>
        public static float? ReadValueAsFloat(DataRow dataRow, string fieldName)
		{
			if (dataRow != null)
			{
				if (dataRow.Table.Columns.Contains(fieldName))
				{					
					if (dataRow[fieldName] != null && dataRow[fieldName] != DBNull.Value)
					{
						object value = dataRow[fieldName];

						if (value == DBNull.Value)
						{
							return null;
						}
						else
						{
							return (float)value;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Same null rules, and the unboxing cast needs a stored Int32 value.
		/// </summary>
		public static int? ReadValueAsInt(DataRow dataRow, string fieldName)
		{
			if (dataRow != null)
			{
				if (dataRow.Table.Columns.Contains(fieldName))
				{					
					if (dataRow[fieldName] != null && dataRow[fieldName] != DBNull.Value)
					{
						object value = dataRow[fieldName];

						if (value == DBNull.Value)
						{
							return null;
						}
						else
						{
							return (int)value;
						}
					}
				}
			}

			return null;
		}

		public static string ReadValueAsString(DataRow dataRow, string fieldName)
		{
			return ReadValueAsString(dataRow, fieldName, false);
		}

		/// <summary>
		/// returnNullOnEmptyString picks the fallback for every empty case. With false, a null row,
		/// missing column, DBNull or empty text all give "". With true they give null.
		/// </summary>
		public static string ReadValueAsString(DataRow dataRow, string fieldName, bool returnNullOnEmptyString)
		{
			if (dataRow != null)
			{
				if (dataRow.Table.Columns.Contains(fieldName))
				{					
					if (dataRow[fieldName] != null)
					{
						if (dataRow[fieldName] != DBNull.Value)
						{
							object value = dataRow[fieldName];

							if (returnNullOnEmptyString)
							{
								if (String.IsNullOrEmpty(value.ToString()))
								{
									return null;
								}
							}

							return value.ToString();
						}
					}
				}
			}

			if (returnNullOnEmptyString)
			{
				return null;
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// A null value is normalized to DBNull. The cell is written only when AreValuesEqual
		/// reports a difference, so an unchanged value leaves the row untouched.
		/// </summary>
		public static void SetDataRowValue(DataRow dataRow, string columnName, object value)
		{
			if (dataRow == null)
			{
				return;
			}

			if (value == null)
			{
				value = DBNull.Value;
			}

			if (!AreValuesEqual(dataRow[columnName], value))
			{
				dataRow[columnName] = value;
			}
		}

		/// <summary>
		/// Null, DBNull or empty text give false. Otherwise Convert.ToBoolean decides, so "true"
		/// gives true and a non-zero number gives true.
		/// </summary>
		public static bool ToBoolean(object value)
		{
			if (IsNullOrDBNullOrEmpty(value))
			{
				return false;
			}

			return Convert.ToBoolean(value);
		}

		/// <summary>
		/// Only null and DBNull map to 0. Empty text still goes to Convert.ToDecimal.
		/// </summary>
		public static decimal ToDecimal(object value)
		{
			if (IsNullOrDBNull(value))
			{
				return 0.00m;
			}

			return Convert.ToDecimal(value);
		}

		public static double ToDouble(object value)
		{
			if (IsNullOrDBNullOrEmpty(value))
			{
				return 0.00;
			}

			return Convert.ToDouble(value);
		}

		/// <summary>
		/// Null and DBNull count as the same "no value". When either side is decimal, both sides go
		/// through ToDecimal, so 2.50m and "2.5" compare equal. A double on either side compares as
		/// doubles instead. Everything else uses Equals, where boxed int 1 and long 1 are not
		/// equal.
		/// </summary>
		private static bool AreValuesEqual(object currentValue, object newValue)
		{
			if (currentValue == null || newValue == null || currentValue == DBNull.Value || newValue == DBNull.Value)
			{
				return (IsNullOrDBNull(currentValue) == IsNullOrDBNull(newValue));
			}

			if (currentValue is decimal || newValue is decimal)
			{
				decimal d1 = ToDecimal(currentValue);
				decimal d2 = ToDecimal(newValue);

				return (d1 == d2);
			}
			else if (currentValue is double || newValue is double)
			{
				double d1 = ToDouble(currentValue);
				double d2 = ToDouble(newValue);

				return (d1 == d2);
			}
			else
			{
				return currentValue.Equals(newValue);
			}
		}
	}
}
