using System;

namespace PcTimer
{
	/// <summary>
	/// Summary description for Utility.
	/// </summary>
	public class Utility
	{
		// Splits time to an array
		public string[] SplitTime(string s)
		{
			char[] charsToSplit = new Char[] {':'};
			string[] secondLine = s.Split(charsToSplit);
			
			return secondLine;
		}

		// method for counting used time
		public string ComputeTimeUsed(string tm1, string tm2)
		{
			char[] charsToSplit = new Char[] {':'};
			string[] time1 = tm1.Split(charsToSplit);
			string[] time2 = tm2.Split(charsToSplit);
			string result = string.Empty;
			string hr = string.Empty;
			// Borrows one hour as 60 minutes so the minute difference stays non-negative, e.g.
			// "02:10" minus "01:50" gives 10+60-50=20 and 2-1-1=0, so "00:20".
			int mn = Convert.ToInt32(time1[1]) + 60 - Convert.ToInt32(time2[1]);
			int hours = Convert.ToInt32(time1[0]) - 1 - Convert.ToInt32(time2[0]);
			
			// Returns the borrowed hour when it was not needed, e.g. "02:50" minus "01:10" gives
			// 100, so 40 with hours back to 1.
			if(mn > 59)
			{
				mn -= 60;
				hours++;
			}

			if(hours < 10)
				time1[0] = "0" + hours.ToString();
			else
				time1[0] = hours.ToString();

			if(mn < 10)
				time1[1] = "0" + mn.ToString();
			else
				time1[1] = mn.ToString();

			return time1[0] + ":" + time1[1];
		}
	}
}
