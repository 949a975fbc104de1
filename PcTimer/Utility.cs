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
			string[] fields = s.Split(charsToSplit);
			
			return fields;
		}

		// method for counting used time
		public string ComputeTimeUsed(string tm1, string tm2)
		{
			char[] charsToSplit = new Char[] {':'};
			string[] time1 = tm1.Split(charsToSplit);
			string[] time2 = tm2.Split(charsToSplit);
			// Borrows one minute as 60 seconds so the seconds difference stays non-negative, e.g.
			// "02:10" minus "01:50" gives 10+60-50=20 and 2-1-1=0, so "00:20".
			int seconds = Convert.ToInt32(time1[1]) + 60 - Convert.ToInt32(time2[1]);
			int minutes = Convert.ToInt32(time1[0]) - 1 - Convert.ToInt32(time2[0]);
			
			// Returns the borrowed minute when it was not needed, e.g. "02:50" minus "01:10" gives
			// 100, so 40 with minutes back to 1.
			if(seconds > 59)
			{
				seconds -= 60;
				minutes++;
			}

			if(minutes < 10)
				time1[0] = "0" + minutes.ToString();
			else
				time1[0] = minutes.ToString();

			if(seconds < 10)
				time1[1] = "0" + seconds.ToString();
			else
				time1[1] = seconds.ToString();

			return time1[0] + ":" + time1[1];
		}
	}
}
