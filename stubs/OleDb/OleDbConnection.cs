// Stand-in for the Jet OLE DB provider (Microsoft Access), which does not exist on Linux.
// It holds only what Datasource uses and hands on to SQLite through Mono.Data.Sqlite: it opens
// the file named by the connection string's "data source" part, and supplies Jet's DateValue.
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
	public class OleDbConnection : IDbConnection
	{
		private SqliteConnection conn = null;

		static OleDbConnection()
		{
			SqliteFunction.RegisterFunction(typeof(DateValue));
		}

		public OleDbConnection(string connectionString)
		{
			DbConnectionStringBuilder parts = new DbConnectionStringBuilder();
			parts.ConnectionString = connectionString;

			SqliteConnectionStringBuilder sqlite = new SqliteConnectionStringBuilder();
			sqlite.DataSource = Convert.ToString(parts["data source"]);
			conn = new SqliteConnection(sqlite.ConnectionString);
		}

		public string ConnectionString
		{
			get{ return conn.ConnectionString;}
			set{ conn.ConnectionString = value;}
		}

		public int ConnectionTimeout { get{ return conn.ConnectionTimeout;} }
		public string Database { get{ return conn.Database;} }
		public ConnectionState State { get{ return conn.State;} }

		public void Open() { conn.Open(); }
		public void Close() { conn.Close(); }
		public void Dispose() { conn.Dispose(); }
		public IDbCommand CreateCommand() { return conn.CreateCommand(); }
		public void ChangeDatabase(string name) { conn.ChangeDatabase(name); }
		public IDbTransaction BeginTransaction() { return conn.BeginTransaction(); }
		public IDbTransaction BeginTransaction(IsolationLevel level) { return conn.BeginTransaction(level); }
	}

	// Jet's DateValue('date text'): the same value for the same date, read in the current culture
	// as ToShortDateString writes it.
	[SqliteFunction(Name = "DateValue", Arguments = 1, FuncType = FunctionType.Scalar)]
	internal class DateValue : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			return DateTime.Parse(Convert.ToString(args[0])).ToString("yyyy-MM-dd");
		}
	}
}
