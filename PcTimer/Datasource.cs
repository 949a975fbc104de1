/*
 * Wraps one OLE DB connection to a Jet database, opened by the constructor and kept open until
 * Disconnect is called. Every query method passes its SQL and values through CreateCommand and
 * then either returns a single value, copies the result rows into a DataTable, or returns the
 * count of rows changed. Provider errors are rethrown as a plain Exception with a fixed message,
 * except in Connect, which keeps the provider's message.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace PcTimer
{
	/// <summary>
	/// Summary description for Datasource.
	/// </summary>
	public class Datasource
	{
		private string path = string.Empty;
		private bool connected = false;
		/// <summary>
		/// Set only by Connect. Because a failed Connect throws out of the constructor, every
		/// constructed instance holds an opened connection that all command methods share.
		/// </summary>
		private IDbConnection conn = null;

		public bool IsConnected
		{
			get{ return connected;}
			set{this.connected = value;}
		}

		public Datasource(string path)
		{
			this.path = path;
			Connect();
		}

		private void Connect()
		{
			string provider = 
				"provider=Microsoft.Jet.OLEDB.4.0;data source=";
         
			try
			{
				conn = new OleDbConnection(provider + path + "Jet OLEDB:Database password=YOUR_DB_PASSWORD;");
				conn.Open();
                this.IsConnected = true;
			}
			catch(Exception e)
			{
				// Callers receive a plain Exception carrying the provider's message, not the
				// provider's own exception type.
				throw new Exception(e.Message);
			}
		}

		public void Disconnect()
		{
			try
			{
                // A missing connection makes Disconnect do nothing.
                if (conn != null)
                {
                    conn.Close();
                }
			}
			catch
			{
				throw new Exception("Error on closing.");
			}
		}

		// creates a command with positional parameters
		private IDbCommand CreateCommand(string sql, object[] values)
		{
			// OLE DB binds parameters by position, so values fill the ? placeholders in array
			// order; for example, "pw=? AND x=?" with ("a", 3) binds "a" first.
			IDbCommand cmd = conn.CreateCommand();
			cmd.CommandText = sql;

			if(values != null)
			{
				foreach(object value in values)
				{
					IDbDataParameter param = cmd.CreateParameter();
					// A null value is sent as DBNull.Value so its placeholder receives SQL NULL.
					param.Value = value ?? DBNull.Value;
					cmd.Parameters.Add(param);
				}
			}

			return cmd;
		}

		// executes a sql query which returns a scalar value 
		public object ExecScalar(string sql)
		{
			return ExecScalar(sql, new object[0]);
		}

		// executes a sql query with parameters which returns a scalar value 
		public object ExecScalar(string sql, params object[] values)
		{
			object result = null;

			try
			{
				IDbCommand cmd = CreateCommand(sql, values);
				// Yields the first column of the first row, or null when no row matches; callers
				// that apply Convert.ToInt32 turn that null into 0.
				result = cmd.ExecuteScalar();
			}
			catch
			{
				throw new Exception("Error on reading a row . . .");
			}

			return result;
		}

		// executes a select query
		public DataTable ReadQuery(string sql)
		{
			return ReadQuery(sql, new object[0]);
		}

		// executes a select query with parameters
		public DataTable ReadQuery(string sql, params object[] values)
		{
			DataTable dt = new DataTable();
			object[] rowValues = null;
			try
			{
				IDbCommand cmd = CreateCommand(sql, values);
				IDataReader dr = cmd.ExecuteReader();
				// One buffer, sized to the field count, is reused for every row.
				rowValues = new object[dr.FieldCount];

				// Columns get default names (Column1, Column2, ...), so callers must read results
				// by position, not by field name.
				for(int x = 0 ; x < dr.FieldCount ; x++)
					dt.Columns.Add();

				while(dr.Read())
				{
					dr.GetValues(rowValues);
					// Adds an empty row, then copies each field into it by index.
					dt.Rows.Add(new object[] {});

					for(int j = 0 ; j < dr.FieldCount ; j++)
						dt.Rows[dt.Rows.Count - 1][j] = rowValues[j];
				}

				dr.Close();
			}
			catch
			{
				throw new Exception("Error on reading rows . . . ");
			}
			return dt;
		}

		public int WriteQuery(string sql)
		{
			return WriteQuery(sql, new object[0]);
		}

		// executes a write query with parameters
		public int WriteQuery(string sql, params object[] values)
		{
			int result = 0;
			try
			{
				IDbCommand cmd = CreateCommand(sql, values);
				// Returns the affected row count, which callers test with > 0 to detect success.
				result = cmd.ExecuteNonQuery();
			}
			catch
			{
				throw new Exception("Error on writing . . . ");
			}
			return result;
		}
	}
}
