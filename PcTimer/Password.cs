/*
 * Manages rows of the Login table, where each row is an access code with an allocated time and a
 * remaining time stored as text. One Datasource stays open for the object's lifetime until
 * Disconnect is called. Login treats a row with timeAlloc '0' as admin and any other matching row
 * as a regular code, then marks the row logged in through InOut, which also records Id.
 * NewPassword draws random 8-character numeric codes, skips duplicates and inserts them through
 * SavePass. The remaining methods list, update or delete rows, mostly by id.
 */
using System;
using System.Data;
using System.Security.Cryptography;

namespace PcTimer
{
	/// <summary>
	/// Summary description for Password.
	/// </summary>
	public class Password
	{
		private RandomNumberGenerator random = RandomNumberGenerator.Create();
		private Datasource d;

		/// <summary>
		/// Only Login sets this to true; clearing it is left to the setter.
		/// </summary>
		private bool admin = false;

		public bool IsAdmin
		{
			get{return admin;}
			set{admin = value;}
		}


		/// <summary>
		/// Filled only on the regular-code path of Login.
		/// </summary>
		private string timeLeft = string.Empty;

		public string RemainingTime
		{
			get{return this.timeLeft;}
		}
		
		private int id = 0;

		public int Id
		{
			get{return id;}
			set{id = value;}
		}

		public Password(string dbPath)
		{
			d = new Datasource(dbPath);
		}

		public bool Login(string pass)
		{
			bool result = false;
			DataTable tb = new DataTable();

			// admin
			string sql = "SELECT id FROM Login WHERE pw=? "
				+ "AND timeAlloc='0'";

			// No matching admin row gives a null scalar, which converts to 0 and leads to the
			// regular-code branch.
			int id = Convert.ToInt32(d.ExecScalar(sql, pass));

			if(id > 0) // admin
			{
				admin = true;
				result = InOut(id, true);
			}
			else // regular user
			{
				// used
				sql = "SELECT id, timeLeft FROM Login WHERE pw=? "
					+ "AND login=" + false;

				tb = d.ReadQuery(sql, pass);

				// Exactly one free matching row is required; no match or duplicate codes mean the
				// login fails.
				if(tb.Rows.Count > 0 && tb.Rows.Count < 2)
				{
					// For example, a stored "5:30." becomes "05:30." through TimeFormat, and
					// trimming the dot gives "05:30".
					this.timeLeft = TimeFormat(Convert.ToString(tb.Rows[0][1])).TrimEnd(new char[] {'.'});

					// A code with no time left is refused without marking its row as logged in.
					if(string.Compare(this.timeLeft, "00:00") == 0)
						result = false;
					else
						result = InOut(Convert.ToInt32(tb.Rows[0][0]), true);
				}
			}

			return result;
		}

		// converts mm:ss to 00:00
		private string TimeFormat(string tm)
		{
			char[] charsToSplit = new Char[] {':'};
			string[] time1 = tm.Split(charsToSplit);

			// The input must contain a colon, or indexing time1[1] throws.
			if(time1[0].Length < 2) time1[0] = "0" + time1[0];
			if(time1[1].Length < 2) time1[1] = "0" + time1[1];

			return time1[0] + ":" + time1[1];
		}

		private bool InOut(int id, bool val)
		{
			// The boolean is written as its text "True" or "False". Id changes only when a row was
			// updated.
			string sql = "UPDATE Login SET login=" + val + " WHERE id=" + id;
			if(d.WriteQuery(sql) > 0)
			{
				this.Id = id;
				return true;
			}
			else
				return false;
		}

		// achnowledges password when clients logs out
		public bool Logout(int id)
		{
			return InOut(id, false);
		}

		public void LogOutAll()
		{
			// Clears the login flag on every row, admin rows included.
			string sql = "UPDATE Login SET login=" + false;
			d.WriteQuery(sql);
		}

		// generates a new password
		public bool NewPassword(string randPassword, int minutes)
		{
			bool res = false;
			// Each call tries to insert this many codes.
			int max = 2;
			if(IsLimited())
			{
				// get the remaining passwords that can be generated 
				string sql = "SELECT count(*) FROM Login";
				int remaining = Convert.ToInt32(d.ExecScalar(sql)) - 1;
				
				// 200 minus remaining is how many codes the cap still allows. For example, 200
				// rows give remaining 199, so 1 < 2 and res becomes true; 201 rows give 0, and the
				// method returns without inserting anything.
				if(200 - remaining < max)
					res = true;

				if(200 - remaining == 0)
					return true;
			}

			// Pads the seed so it parses; for example, "123" becomes "22222123". The seed must be
			// digits that fit an int.
			if(randPassword.Length < 8)
				randPassword = randPassword.PadLeft(8, '2');
			
			string pw = string.Empty;
			int count = 0;
			
			do
			{
				// The seed is the exclusive upper bound for the draw. Shorter results are padded
				// with '5', so 4321 becomes "55554321".
				pw = Convert.ToString(NextRandom(Convert.ToInt32(randPassword)));

				if(pw.Length < 8)
				{
					pw = pw.PadLeft(8, '5');
				}
				// checks duplicate
				if(GetPasswordId(pw, false) <= 0)
				{
					if(SavePass(pw, minutes) > 0)
						count++;
				}
			}while(count < max);

			return res;
		}

		// returns a random number from 0 up to, but not including, max
		private int NextRandom(int max)
		{
			if(max <= 0)
				return 0;

			byte[] bytes = new byte[8];
			random.GetBytes(bytes);
			ulong value = BitConverter.ToUInt64(bytes, 0);

			// Because max is a positive int, the remainder always fits in an int.
			return (int)(value % (ulong)max);
		}

		// Checks if the password are limited
		public bool IsLimited()
		{
			// Because this returns a constant true, NewPassword always applies the cap check.
			return true;
		}

		// gets the id of the pasword
		public int GetPasswordId(string password, bool extend)
		{
			string sql = "SELECT id FROM Login WHERE pw=?";
			
			// extend time 
			if(extend)
			{
				// Restricts the match to codes whose time has not been used yet.
				sql += " AND timeAlloc=timeLeft";
			}
			return Convert.ToInt32(d.ExecScalar(sql, password));
		}

		// saves new generated passwords
		private int SavePass(string pass, int mins)
		{
			string minutes = string.Empty;

			// Stores times as "mm:00." with a trailing dot; for example, 5 becomes "05:00." and 90
			// becomes "90:00.". Both time columns start out equal, which is how GetAvailablePass
			// recognises unused codes.
			if(mins < 10)
				minutes = "0" + mins.ToString() + ":00.";
            else
                minutes = mins.ToString() + ":00.";

			string sql = "INSERT INTO Login(pw, timeAlloc, timeLeft) VALUES(?, ?, ?)";
			return d.WriteQuery(sql, pass, minutes, minutes);
		}

		public DataTable GetAvailablePass()
		{
			string sql = "SELECT pw, timeLeft FROM Login WHERE timeAlloc=timeLeft";
			return d.ReadQuery(sql);
		}

		public DataTable GetUsedPass()
		{
			// Selects codes whose time has changed, leaving out rows with timeAlloc '0'.
			string sql = "SELECT pw, timeLeft, id FROM Login WHERE NOT timeAlloc=timeLeft AND NOT timeAlloc ='0'";
			return d.ReadQuery(sql);
		}

		public int SetTime(int id, string time)
		{
			// Changes the row only while it is logged in; otherwise the method returns 0.
			string sql = "UPDATE Login SET timeLeft=? WHERE id=" + id + " AND login=" + true;
			return d.WriteQuery(sql, time);
		}

		public int CheckPassword(string p)
		{
			string sql = "SELECT id FROM Login WHERE pw=?";
			return Convert.ToInt32(d.ExecScalar(sql, p));
		}

		public int ChangePassword(int id, string p)
		{
			string sql = "UPDATE Login SET pw=? WHERE id=" + id;
			return d.WriteQuery(sql, p);
		}

		public void Disconnect()
		{
			d.Disconnect();
		}

		public void DeletePassword(int pwId)
		{
			string sql = "DELETE FROM Login WHERE id=" + pwId;
			// The DELETE is run through ExecScalar, and its result is ignored.
			d.ExecScalar(sql);
		}
	}
}
