/*
 * A Windows form whose two buttons drive the GenDB XML classes. One assigns a series of connection
 * strings to an XmlConnection. The other fills a DataSet from an XML file through XmlDataAdapter,
 * adds a row to its LabelGroup table and passes the DataSet back to Update.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

namespace Debugger {
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form {
		private System.Windows.Forms.Button btnXmlConnect;
		private System.Windows.Forms.Button btnREUXML;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Form1() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// Managed components are released only when disposing is true. InitializeComponent
			// never assigns components, so it stays null and the inner check skips the call.
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.btnXmlConnect = new System.Windows.Forms.Button();
			this.btnREUXML = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// btnXmlConnect
			// 
			this.btnXmlConnect.Location = new System.Drawing.Point(8, 8);
			this.btnXmlConnect.Name = "btnXmlConnect";
			this.btnXmlConnect.Size = new System.Drawing.Size(96, 32);
			this.btnXmlConnect.TabIndex = 0;
			this.btnXmlConnect.Text = "XML Connection";
			this.btnXmlConnect.Click += new System.EventHandler(this.btnXmlConnect_Click);
			// 
			// btnREUXML
			// 
			this.btnREUXML.Location = new System.Drawing.Point(8, 64);
			this.btnREUXML.Name = "btnREUXML";
			this.btnREUXML.Size = new System.Drawing.Size(96, 56);
			this.btnREUXML.TabIndex = 1;
			this.btnREUXML.Text = "Read Edit update XML";
			this.btnREUXML.Click += new System.EventHandler(this.btnREUXML_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(292, 273);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnREUXML,
																		  this.btnXmlConnect});
			this.Name = "Form1";
			this.Text = "Form1";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main() {
			// Application.Run blocks until this form closes.
			Application.Run(new Form1());
		}

		private void btnXmlConnect_Click(object sender, System.EventArgs e) {

			GenDB.XmlDB.XmlConnection conn = new  GenDB.XmlDB.XmlConnection();
			// Each assignment replaces the previous one, so only the last string remains set. The
			// setter receives keyed, reordered, semicolon-terminated and bare-path forms in turn.
			conn.ConnectionString = "Database=E:\\folder\\file.xml";
			conn.ConnectionString = "Schema=E:\\folder\\file2.xml;Database=E:\\folder\\file.xml;";
			conn.ConnectionString = "Schema=E:\\folder\\file2.xml;Database=E:\\folder\\file.xml";
			conn.ConnectionString = "Database=E:\\folder\\file.xml;";
			conn.ConnectionString = "Database=E:\\folder\\file.xml;Schema=E:\\folder\\file2.xml";
			conn.ConnectionString = "Database=E:\\folder\\file.xml;Schema=E:\\folder\\file2.xml;";
			conn.ConnectionString = "E:\\folder\\file.xml;";
		}

		private void btnREUXML_Click(object sender, System.EventArgs e) {
			GenDB.XmlDB.XmlConnection conn = new  GenDB.XmlDB.XmlConnection();
			conn.ConnectionString = "E:\\Projects\\VS7\\SpacePlanner2\\Data\\spData.xml";


			GenDB.XmlDB.XmlDataAdapter adp = new GenDB.XmlDB.XmlDataAdapter("SELECT * FROM *", conn);
			DataSet ds = new DataSet("spData");
			adp.Fill(ds);

			// The indexer returns null if Fill produced no LabelGroup table, and NewRow would then
			// throw NullReferenceException.
			DataTable dt = ds.Tables["LabelGroup"];
			DataRow newRow = dt.NewRow();
			// Each column name must exist in the filled schema, or the indexer throws
			// ArgumentException.
			newRow["LabelGroupID"] = Guid.NewGuid();
			newRow["Name"] = "New Name";
			newRow["PrimaryFormat"] = "%Name";
			newRow["SingleFormat"] = "%Name";
			newRow["RestFormat"] = "%Name";
			newRow["SharedFormat"] = "%Name";
			dt.Rows.Add(newRow);

			// Update runs while the added row is still in the Added state.
			adp.Update(ds);

		}
	}
}
