using System.Data;

namespace FifaLibrary
{
	/// <summary>
	/// Typed data set of Options.xml: one DataTableOpt row an option, with its value and its
	/// default, all stored as strings.
	/// </summary>
	public class Options : DataSet
	{
		private DataTableOptDataTable m_DataTableOpt;
		public DataTableOptDataTable DataTableOpt { get { return m_DataTableOpt; } }

		public Options()
		{
			m_DataTableOpt = new DataTableOptDataTable();
			Tables.Add(m_DataTableOpt);
		}

		public class DataTableOptDataTable : DataTable
		{
			public DataTableOptDataTable() : base("DataTableOpt")
			{
				Columns.Add("Option", typeof(string));
				Columns.Add("Value", typeof(string));
				Columns.Add("Default", typeof(string));
			}

			public int Count { get { return Rows.Count; } }

			public DataTableOptRow this[int index] { get { return (DataTableOptRow)Rows[index]; } }

			protected override System.Type GetRowType()
			{
				return typeof(DataTableOptRow);
			}

			protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
			{
				return new DataTableOptRow(builder);
			}
		}

		public class DataTableOptRow : DataRow
		{
			internal DataTableOptRow(DataRowBuilder builder) : base(builder)
			{
			}

			// A missing value reads as DBNull, which ToString turns into "".
			public string Option { get { return this["Option"].ToString(); } }
			public string Value { get { return this["Value"].ToString(); } set { this["Value"] = value; } }
		}
	}
}
