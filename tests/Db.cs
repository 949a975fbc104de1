using System;
using System.IO;
using PcTimer;
using Xunit;

// The forms share Mono's Windows Forms driver, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    static class Db
    {
        // A fresh database from the schema in a temporary file, as a path ending in ';' for Datasource.
        public static string New()
        {
            string path = Path.GetTempFileName() + ";";
            Write(path, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PcTimer.sql")));
            return path;
        }

        public static void Write(string path, string sql, params object[] values)
        {
            Datasource d = new Datasource(path);
            d.WriteQuery(sql, values);
            d.Disconnect();
        }

        public static object Scalar(string path, string sql, params object[] values)
        {
            Datasource d = new Datasource(path);
            object result = d.ExecScalar(sql, values);
            d.Disconnect();
            return result;
        }

        // Generates a pair of codes with the given minutes, as the admin window does, and returns one.
        public static string NewCode(string path, int minutes)
        {
            Password pass = new Password(path);
            pass.NewPassword("99999999", minutes);
            System.Data.DataTable available = pass.GetAvailablePass();
            pass.Disconnect();
            return Convert.ToString(available.Rows[available.Rows.Count - 1][0]);
        }

        // A client PC's session with the code, as example/ joins the calls; returns the code's id.
        public static int Session(string path, string code, string used)
        {
            Password pass = new Password(path);
            Assert.True(pass.Login(code));
            Usage usage = new Usage(path);
            usage.Login(pass.Id, pass.RemainingTime);
            string left = new Utility().ComputeTimeUsed(pass.RemainingTime, used);
            pass.SetTime(pass.Id, left);
            usage.Logout(pass.Id, left);
            pass.Logout(pass.Id);
            pass.Disconnect();
            return pass.Id;
        }
    }
}
