using System;
using System.Data;
using System.IO;

namespace GenDB.XmlDB {
	/// <summary>
	/// Fills a DataSet from the connection's XML data file and writes its changes back. Only the
	/// table after FROM is taken from the select text; "*" means every table of the file.
	/// </summary>
	public class XmlDataAdapter {
		private string selectCommand;
		private XmlConnection connection;

		public XmlDataAdapter(string selectCommand, XmlConnection connection) {
			this.selectCommand = selectCommand;
			this.connection = connection;
		}

		/// <summary>
		/// Returns the number of rows read. They arrive unchanged, so a later Update writes only
		/// what was edited since.
		/// </summary>
		public int Fill(DataSet dataSet) {
			DataSet file = ReadFile();
			string table = TableName();
			int rows = 0;
			foreach (DataTable source in file.Tables) {
				if (table != "*" && String.Compare(source.TableName, table, true) != 0)
					continue;
				dataSet.Merge(source);
				rows += source.Rows.Count;
			}
			return rows;
		}

		/// <summary>
		/// Writes the added, modified and deleted rows into the data file, matched by primary key,
		/// keeping the file's other rows and its inline schema. Returns the number of rows written.
		/// </summary>
		public int Update(DataSet dataSet) {
			DataSet changes = dataSet.GetChanges();
			if (changes == null)
				return 0;
			DataSet file = ReadFile();
			file.Merge(changes);
			file.AcceptChanges();
			using (Stream stream = new FileStream(connection.Database, FileMode.Create))
				file.WriteXml(stream, connection.Schema == null ? XmlWriteMode.WriteSchema : XmlWriteMode.IgnoreSchema);
			int rows = 0;
			foreach (DataTable table in changes.Tables)
				rows += table.Rows.Count;
			dataSet.AcceptChanges();
			return rows;
		}

		/// <summary>
		/// Reads the schema file first when the connection names one; the data file's inline
		/// schema is then ignored. The rows read count as unchanged.
		/// </summary>
		private DataSet ReadFile() {
			DataSet file = new DataSet();
			if (connection.Schema != null)
				using (Stream stream = File.OpenRead(connection.Schema))
					file.ReadXmlSchema(stream);
			using (Stream stream = File.OpenRead(connection.Database))
				file.ReadXml(stream, connection.Schema == null ? XmlReadMode.Auto : XmlReadMode.IgnoreSchema);
			file.AcceptChanges();
			return file;
		}

		private string TableName() {
			string[] words = selectCommand.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			return words[Array.FindIndex(words, word => word.ToUpper() == "FROM") + 1];
		}
	}
}
