using System;

namespace GenDB.XmlDB {
	/// <summary>
	/// Names the XML data file and, optionally, the schema file that the adapter reads. Nothing is
	/// opened until the adapter fills or updates.
	/// </summary>
	public class XmlConnection {
		private string connectionString;
		private string database;
		private string schema;

		public XmlConnection() {
		}

		/// <summary>
		/// Either "Database=file" and "Schema=file" separated by ';', in any order, or a bare path
		/// that names the database file. A trailing ';' is allowed.
		/// </summary>
		public string ConnectionString {
			get {
				return connectionString;
			}
			set {
				string newDatabase = null;
				string newSchema = null;
				foreach (string part in value.Split(';')) {
					if (part.Length == 0)
						continue;
					int equals = part.IndexOf('=');
					if (equals < 0) {
						newDatabase = part;
						continue;
					}
					string key = part.Substring(0, equals).Trim();
					switch (key.ToLower()) {
						case "database":
							newDatabase = part.Substring(equals + 1);
							break;
						case "schema":
							newSchema = part.Substring(equals + 1);
							break;
						default:
							throw new ArgumentException("Unknown connection string key: " + key);
					}
				}
				connectionString = value;
				database = newDatabase;
				schema = newSchema;
			}
		}

		internal string Database {
			get {
				return database;
			}
		}

		/// <summary>
		/// Null when the data file carries its own inline schema.
		/// </summary>
		internal string Schema {
			get {
				return schema;
			}
		}
	}
}
