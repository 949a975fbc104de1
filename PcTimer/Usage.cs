/*
 * Records sessions in the UsedDate table, keyed by Login id, and reads or extends the time stored
 * on Login rows. Each method opens a new Datasource into the shared field d and disconnects it
 * before returning. UsedDateId opens and closes its own connection in that same field, so callers
 * run it before opening theirs. An open session is marked by outTime '-'; Logout fills in outTime
 * and outDate.
 */
using System;
using System.Data;

namespace PcTimer
{
	/// <summary>
	/// Summary description for Usage.
	/// </summary>
	public class Usage
	{
		private string path = string.Empty;
		/// <summary>
		/// Reassigned by every method, so at most one connection from this object is meant to be
		/// open at a time.
		/// </summary>
		private Datasource d = null;

		public Usage(string path)
		{
			this.path = path;
		}

		public DataTable Company()
		{
			d = new Datasource(path);

			string sql = "SELECT x, y, z FROM Company";
			DataTable result = d.ReadQuery(sql);

			d.Disconnect();
			return result;
		}
		
		public int Login(int uid, string time)
		{
			// Runs before this method opens d, because UsedDateId overwrites d.
			int usedDateId = UsedDateId(uid);
 
			d = new Datasource(path);
			int result = 0;
			// Inserts only when the user has no open session and no session that ended today;
			// otherwise the method returns 0.
			if(usedDateId == 0)
			{
				string sql = "INSERT INTO UsedDate(userId, inTime, outTime) VALUES(" + uid + ", ?, '-')";
				result = d.WriteQuery(sql, time);
			}

			d.Disconnect();
			return result;
		}

		public int Logout(int uid, string time)
		{
			int usedDateId = UsedDateId(uid);

			d = new Datasource(path);
			int result = 0;
			// The date text comes from the current culture's short date format and is parsed by
			// DateValue.
			string sql = "UPDATE UsedDate SET outTime=?, outDate=DateValue('" 
				       + DateTime.Now.ToShortDateString() + "') WHERE id=" + usedDateId;
			result = d.WriteQuery(sql, time);
 
			d.Disconnect();
			return result;
		}

		public DataTable GetTimeUsage(System.DateTime t)
		{
			d = new Datasource(path);

			string sql = "SELECT Login.pw, UsedDate.inTime, UsedDate.outTime FROM UsedDate, Login WHERE "
					   + "UsedDate.outDate=DateValue('" + t.ToShortDateString() + "') "
					   + "AND Login.id = UsedDate.userId";

			DataTable result = d.ReadQuery(sql);

			d.Disconnect();
			return result;
		}

		public void DeleteLoggedIn()
		{
			d = new Datasource(path);

			// Removes every open session, across all users.
			string sql = "DELETE FROM UsedDate WHERE outTime='-'";
			d.ExecScalar(sql);
	
			d.Disconnect();
		}

		public void DeleteLoggedIn(int userId)
		{
			d = new Datasource(path);

			string sql = "DELETE FROM UsedDate WHERE userId=" + userId;
			d.ExecScalar(sql);
	
			d.Disconnect();
		}

		public bool ExtendTime(int id, int time)
		{
			bool result = true;
			d = new Datasource(path);
			try 
			{
				string sql = "SELECT timeLeft FROM Login WHERE id=" + id;
				string tm1 = Convert.ToString(d.ExecScalar(sql));
		
				char[] charsToSplit = new Char[] {':'};
				string[] time1 = tm1.Split(charsToSplit);

				time += Convert.ToInt32(time1[0]);
					
				string newTime = Convert.ToString(time) + ":" + time1[1];

				sql = "UPDATE Login SET timeLeft=? WHERE id=" + id;
				int res = d.WriteQuery(sql, newTime);

				if(res < 1)
					result = false;
	
			}
			catch
			{
				result = false;
			}

			d.Disconnect();
			return result;
		}

		public int ExtendInTime(int uid, int minute)
		{
			int result = 0;
			int id = UsedDateId(uid);

			// no session to extend, so no row is changed
			if(id == 0)
				return result;

			d = new Datasource(path);

			string sql = "SELECT inTime FROM UsedDate WHERE id=" + id;

			string intime = Convert.ToString(d.ExecScalar(sql));

			char[] charsToSplit = new Char[] {':'};
			string[] time1 = intime.Split(charsToSplit);

			// No carry into other fields takes place; for example, "14:20" plus 30 becomes
			// "44:20".
			int minutes = Convert.ToInt32(time1[0]) + minute;

			sql = "UPDATE UsedDate SET inTime=? WHERE id=" + id;

			result = d.WriteQuery(sql, minutes.ToString() + ":" + time1[1]);

			d.Disconnect();

			return result;
		}

		private int UsedDateId(int uid)
		{
			d = new Datasource(path);
			// Looks for an open session first, and then for one that ended today.
			string sql = "SELECT id FROM UsedDate WHERE userId=" + uid + " AND outTime='-'";
			int id = Convert.ToInt32(d.ExecScalar(sql));

			if(id == 0) // maybe the user logged out today
			{
				// get the usedDate from the database.
				sql = "SELECT id FROM UsedDate WHERE userId=" + uid + " AND outDate=DateValue('" 
					+ System.DateTime.Today.ToShortDateString() + "')";

				id = Convert.ToInt32(d.ExecScalar(sql));
			}
			d.Disconnect();

			return id;
		}

		public string RemainingTime(int id)
		{
			d = new Datasource(path);
			string sql = "SELECT timeLeft FROM Login WHERE id=" + id;
			// Returns the stored text without any reformatting.
			string result = Convert.ToString(d.ExecScalar(sql));
			d.Disconnect();

			return result;
		}
	}
}
