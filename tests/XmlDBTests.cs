/*
 * Tests an XML-file data provider through a connection-string parser, an adapter that fills one
 * named table and writes changes back, and a Windows form driven by its buttons. Tests that write
 * data first copy the spData.xml shipped beside the test binaries, overwriting any earlier copy.
 * LoadLabelGroups then reads the result with a plain DataSet, so the assertions check the file
 * itself.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Debugger;
using GenDB.XmlDB;
using Xunit;

namespace Tests
{
	public class XmlDBTests
	{
		/// <summary>
		/// This path is rooted, so Path.Combine in CopyShippedData returns it as given and the copy
		/// goes to this exact path, not into the temp folder.
		/// </summary>
		const string FormDataFile = "E:\\Projects\\VS7\\SpacePlanner2\\Data\\spData.xml";

		static string CopyShippedData(string folder, string name)
		{
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, name);
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "spData.xml"), path, true);
			return path;
		}

		static DataTable LoadLabelGroups(string path)
		{
			DataSet data = new DataSet();
			using (Stream stream = File.OpenRead(path))
				data.ReadXml(stream);
			return data.Tables["LabelGroup"];
		}

		[Fact]
		public void WindowButtonsParseAndAddALabelGroupRow()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			string path = CopyShippedData(folder, FormDataFile);
			string before = Environment.CurrentDirectory;
			// The current directory is shared by the whole process, so the finally block restores
			// it even if a click or an assertion throws.
			Environment.CurrentDirectory = folder;
			try
			{
				using (Form1 form = new Form1())
				{
					form.Show();
					Button[] buttons = form.Controls.OfType<Button>().ToArray();
					Assert.Equal(new[] { "Read Edit update XML", "XML Connection" }, buttons.Select(b => b.Text));
					// By the asserted order, this clicks XML Connection before Read Edit update
					// XML.
					buttons[1].PerformClick();
					buttons[0].PerformClick();
				}
			}
			finally
			{
				Environment.CurrentDirectory = before;
			}
			// The file is read back after the form is disposed: Rooms and Desks, then the New Name
			// row the clicks added, keyed by one Guid column.
			DataTable groups = LoadLabelGroups(path);
			Assert.Equal(typeof(Guid), groups.PrimaryKey.Single().DataType);
			Assert.Equal(new[] { "Rooms", "Desks", "New Name" }, groups.Rows.Cast<DataRow>().Select(r => r["Name"]));
		}

		[Fact]
		public void ConnectionStringFormsNameTheirFiles()
		{
			XmlConnection connection = new XmlConnection();
			// Neither key order nor a trailing semicolon changes the result.
			foreach (string text in new[] { "Schema=s.xsd;Database=d.xml;", "Database=d.xml;Schema=s.xsd" })
			{
				connection.ConnectionString = text;
				Assert.Equal("d.xml", connection.Database);
				Assert.Equal("s.xsd", connection.Schema);
			}
			// A bare value is taken as Database, and Schema stays null when its key is absent.
			foreach (string text in new[] { "Database=d.xml", "Database=d.xml;", "d.xml", "d.xml;" })
			{
				connection.ConnectionString = text;
				Assert.Equal("d.xml", connection.Database);
				Assert.Null(connection.Schema);
			}
			// An unrecognized key is rejected, and the message names it.
			ArgumentException error = Assert.Throws<ArgumentException>(() => connection.ConnectionString = "Database=d.xml;Table=t");
			Assert.Contains("Table", error.Message);
		}

		[Fact]
		public void FillTakesTheNamedTableOnlyAndUnchanged()
		{
			DataSet file = new DataSet("two");
			file.Tables.Add("A").Columns.Add("X");
			file.Tables.Add("B").Columns.Add("Y");
			file.Tables["A"].Rows.Add("a");
			file.Tables["B"].Rows.Add("b1");
			file.Tables["B"].Rows.Add("b2");
			string path = Path.GetTempFileName();
			// WriteSchema stores the schema in the file, so both tables and their columns are
			// rebuilt on read.
			file.WriteXml(path, XmlWriteMode.WriteSchema);
			XmlConnection connection = new XmlConnection();
			connection.ConnectionString = "Database=" + path;

			DataSet data = new DataSet();
			// Fill returns the number of rows loaded, here the two rows of B. It leaves out table
			// A and marks rows Unchanged, so a later Update finds no pending edits.
			Assert.Equal(2, new XmlDataAdapter("SELECT * FROM B", connection).Fill(data));
			Assert.Equal("B", data.Tables.Cast<DataTable>().Single().TableName);
			Assert.All(data.Tables["B"].Rows.Cast<DataRow>(), row => Assert.Equal(DataRowState.Unchanged, row.RowState));
		}

		[Fact]
		public void UpdateWritesModifiedAndDeletedRows()
		{
			string path = CopyShippedData(Path.GetTempPath(), Guid.NewGuid() + ".xml");
			XmlConnection connection = new XmlConnection();
			connection.ConnectionString = path;
			XmlDataAdapter adapter = new XmlDataAdapter("SELECT * FROM LabelGroup", connection);
			DataSet data = new DataSet();
			adapter.Fill(data);
			DataTable groups = data.Tables["LabelGroup"];
			groups.Rows[0]["Name"] = "Offices";
			groups.Rows[1].Delete();

			// One modified row plus one deleted row gives 2. Afterwards the DataSet holds no
			// changes, and only the renamed row remains in the file.
			Assert.Equal(2, adapter.Update(data));
			Assert.False(data.HasChanges());
			Assert.Equal(new[] { "Offices" }, LoadLabelGroups(path).Rows.Cast<DataRow>().Select(r => r["Name"]));
		}
	}
}
