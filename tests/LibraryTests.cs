/*
 * Exercises Password, Usage and Utility directly on a fresh database per test. The calls come in
 * the order a client PC would make them, and the tests assert return values, stored text and row
 * counts.
 */
using System;
using System.Data;
using PcTimer;
using Xunit;

namespace Tests
{
    // The library's calls for a client PC, as a caller joins them.
    public class LibraryTests
    {
        [Fact]
        public void LoginTellsAdminFromUserAndRefusesSpentUnknownOrLoggedInCodes()
        {
            string db = Db.New();
            Password admin = new Password(db);
            Assert.True(admin.Login("admin"));
            Assert.True(admin.IsAdmin);

            string code = Db.NewCode(db, 5);
            Password user = new Password(db);
            Assert.True(user.Login(code));
            Assert.False(user.IsAdmin);
            Assert.Equal("05:00", user.RemainingTime);
            // A code already logged in is refused until Logout or LogOutAll frees it.
            Assert.False(user.Login(code));

            Assert.True(user.Logout(user.Id));
            Assert.True(user.Login(code));
            user.LogOutAll();
            Assert.True(user.Login(code));
            user.Logout(user.Id);

            Assert.False(user.Login("nosuch"));
            string spent = Db.NewCode(db, 1);
            Db.Session(db, spent, "01:00");
            // A 1-minute code with 01:00 used has 00:00 left and is refused like an unknown one.
            Assert.False(user.Login(spent));
        }

        [Fact]
        public void SessionIsRecordedAndTimeIsSavedOnlyWhileLoggedIn()
        {
            string db = Db.New();
            string code = Db.NewCode(db, 5);
            Password pass = new Password(db);
            Usage usage = new Usage(db);
            pass.Login(code);

            Assert.Equal(1, usage.Login(pass.Id, "05:00"));
            // A second Login for the same id while its session is open records nothing and returns
            // 0.
            Assert.Equal(0, usage.Login(pass.Id, "05:00"));
            Assert.Equal(1, pass.SetTime(pass.Id, "03:00"));
            Assert.Equal(1, usage.Logout(pass.Id, "03:00"));
            pass.Logout(pass.Id);
            // Once logged out, SetTime changes no row and returns 0, so the 03:00 saved before
            // stays.
            Assert.Equal(0, pass.SetTime(pass.Id, "01:00"));
            Assert.Equal("03:00", usage.RemainingTime(pass.Id));

            DataTable today = usage.GetTimeUsage(DateTime.Today);
            // The day's row holds the code, the time it had at login and the time left at logout.
            Assert.Equal(new object[] { code, "05:00", "03:00" }, today.Rows[0].ItemArray);
        }

        [Fact]
        public void ExtendFindsOnlyUnusedCodesAndMovesTimeLeftAndInTime()
        {
            string db = Db.New();
            string code = Db.NewCode(db, 30);
            Password pass = new Password(db);
            Usage usage = new Usage(db);

            int id = pass.GetPasswordId(code, true);
            Assert.True(id > 0);
            Assert.True(usage.ExtendTime(id, 15));
            // 30 minutes plus 15 comes back as the stored text 45:00 with a trailing period.
            Assert.Equal("45:00.", usage.RemainingTime(id));
            // After the extension the code no longer counts as unused, though it is still found
            // when unused codes are not required.
            Assert.Equal(0, pass.GetPasswordId(code, true));
            Assert.Equal(id, pass.GetPasswordId(code, false));
            Assert.False(usage.ExtendTime(0, 15));

            usage.Login(id, "45:00");
            Assert.Equal(1, usage.ExtendInTime(id, 10));
            // Adding 10 minutes to the open session's in-time takes 45:00 to 55:00.
            Assert.Equal("55:00", Db.Scalar(db, "SELECT inTime FROM UsedDate WHERE userId=?", id));
        }

        [Fact]
        public void CompanyIsReadAndOnlyOpenSessionsAreCleared()
        {
            string db = Db.New();
            Db.Write(db, "INSERT INTO Company(x, y, z) VALUES(?, ?, ?)", "Shop", "Main St", "555");
            Usage usage = new Usage(db);
            Assert.Equal(new object[] { "Shop", "Main St", "555" }, usage.Company().Rows[0].ItemArray);

            int closed = Db.Session(db, Db.NewCode(db, 5), "01:00");
            usage.Login(closed + 100, "05:00");
            usage.DeleteLoggedIn();
            // The session left open for another id is cleared, while the finished one stays.
            Assert.Equal(closed, Convert.ToInt32(Db.Scalar(db, "SELECT userId FROM UsedDate")));
            Assert.Equal(1, Convert.ToInt32(Db.Scalar(db, "SELECT count(*) FROM UsedDate")));
        }

        [Fact]
        public void ComputeTimeUsedBorrowsAnHourOnlyWhenNeeded()
        {
            Utility u = new Utility();
            // 10 is less than 50, so an hour is borrowed: 70 - 50 = 20 minutes and 2 - 1 - 1 = 0
            // hours.
            Assert.Equal("00:20", u.ComputeTimeUsed("02:10", "01:50"));
            // 50 covers 10 without borrowing: 40 minutes and 2 - 1 = 1 hour.
            Assert.Equal("01:40", u.ComputeTimeUsed("02:50", "01:10"));
            // SplitTime cuts at the colon only, so the period stays on the minutes.
            Assert.Equal(new string[] { "05", "00." }, u.SplitTime("05:00."));
        }

        [Fact]
        public void NewPasswordWarnsNearTheLimitAndWritesNothingAtIt()
        {
            string db = Db.New();
            string fill = "WITH RECURSIVE n(i) AS (SELECT 1 UNION ALL SELECT i + 1 FROM n WHERE i < ?) "
                + "INSERT INTO Login(pw, timeAlloc, timeLeft) SELECT i, '01:00.', '01:00.' FROM n";
            Db.Write(db, fill, 198);
            Password pass = new Password(db);

            Assert.False(pass.NewPassword("99999999", 5));
            Assert.True(pass.NewPassword("99999999", 5));
            // A fresh database has one row, so the fill makes 199; the two calls on that leave
            // 201, one pair in all.
            Assert.Equal(201, Convert.ToInt32(Db.Scalar(db, "SELECT count(*) FROM Login")));

            Db.Write(db, "DELETE FROM Login WHERE pw=?", "1");
            // With one row deleted, 200 remain and the call returns true again.
            Assert.True(pass.NewPassword("99999999", 5));
        }
    }
}
