/*
 * Drives the admin window and the password window through their controls, found by name, each test
 * on a fresh database from Db. The tests check both the grids and the stored rows. Db.NewCode and
 * Db.Session set up codes and past sessions first, the way a client PC would use them.
 */
using System;
using System.Windows.Forms;
using Ui;
using Xunit;

namespace Tests
{
    // The admin window's jobs; the paths that open a MessageBox or a dialog are checked by hand.
    public class AdminWindowTests
    {
        /// <summary>
        /// Searches child controls at every depth and takes the first match; a name with no control
        /// makes the index throw.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// The tests read the grids straight after Show, so the window is expected to fill them as
        /// it opens.
        /// </summary>
        static FormAdmin Open(string db)
        {
            FormAdmin form = new FormAdmin();
            form.Path = db;
            form.Show();
            return form;
        }

        [Fact]
        public void OpenListsAvailableCodesAndTheUsageOfTheChosenDate()
        {
            string db = Db.New();
            string used = Db.NewCode(db, 5);
            Db.Session(db, used, "02:00");

            FormAdmin form = Open(db);
            DataGridView codes = Find<DataGridView>(form, "grdPassword");
            DataGridView usage = Find<DataGridView>(form, "grdUsage");

            // NewCode made a pair of codes and one was used, so only its partner is listed, with
            // its full 05:00.
            Assert.Equal(1, codes.RowCount);
            Assert.NotEqual(used, codes[0, 0].Value);
            Assert.Equal("05:00", codes[1, 0].Value);
            Assert.Equal(used, usage[0, 0].Value);
            Assert.Equal("02:00", usage[1, 0].Value);

            // The session was recorded today, so moving the date back a day empties the usage
            // grid.
            Find<DateTimePicker>(form, "dtpUsage").Value = DateTime.Today.AddDays(-1);
            Assert.Equal(0, usage.RowCount);
            form.Close();
        }

        [Fact]
        public void GenerateAddsTwoEightDigitCodesAndRefusesBadMinutes()
        {
            string db = Db.New();
            FormAdmin form = Open(db);
            TextBox mins = Find<TextBox>(form, "txtMins");
            Button generate = Find<Button>(form, "btnGenerate");
            DataGridView codes = Find<DataGridView>(form, "grdPassword");

            foreach (string bad in new string[] { "abc", "0" })
            {
                mins.Text = bad;
                generate.PerformClick();
            }
            // Neither a non-number nor zero minutes adds a row; the one row counted is the one a
            // fresh database starts with.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar(db, "SELECT count(*) FROM Login")));

            mins.Text = "5";
            generate.PerformClick();
            Assert.Equal(2, codes.RowCount);
            foreach (DataGridViewRow row in codes.Rows)
            {
                Assert.Matches("^[0-9]{8}$", Convert.ToString(row.Cells[0].Value));
                Assert.Equal("05:00", row.Cells[1].Value);
            }
            // One click adds two codes, taking the table from one row to three.
            Assert.Equal(3, Convert.ToInt32(Db.Scalar(db, "SELECT count(*) FROM Login")));
            form.Close();
        }

        [Fact]
        public void UsedListShowsTimeLeftAndDeletesAUsedUpCodeWithItsUsage()
        {
            string db = Db.New();
            string spent = Db.NewCode(db, 1);
            Db.Session(db, spent, "01:00");
            Db.Session(db, Db.NewCode(db, 5), "02:00");

            FormAdmin form = Open(db);
            DataGridView codes = Find<DataGridView>(form, "grdPassword");
            Button delete = Find<Button>(form, "btnDelete");

            Find<Button>(form, "btnUsed").PerformClick();
            Assert.True(delete.Visible);
            Assert.Equal(2, codes.RowCount);
            // Row order is not fixed, so the spent code's row is found by its text: 1 minute less
            // 01:00 leaves 00:00, and 5 less 02:00 leaves 03:00.
            int row = Convert.ToString(codes[0, 0].Value) == spent ? 0 : 1;
            Assert.Equal("00:00", codes[1, row].Value);
            Assert.Equal("03:00", codes[1, 1 - row].Value);

            codes.CurrentCell = codes[0, row];
            delete.PerformClick();
            Assert.Equal(1, codes.RowCount);
            Assert.Equal(0, Convert.ToInt32(Db.Scalar(db, "SELECT count(*) FROM Login WHERE pw=?", spent)));
            // Deleting removes the code and its usage row, while the other code's session stays.
            Assert.Equal(1, Convert.ToInt32(Db.Scalar(db, "SELECT count(*) FROM UsedDate")));

            Find<Button>(form, "btnAvailable").PerformClick();
            Assert.False(delete.Visible);
            // The available list holds the unused partner of each of the two pairs.
            Assert.Equal(2, codes.RowCount);
            form.Close();
        }

        [Fact]
        public void ChangePasswordStoresTheNewOneAndRefusesAnEmptyOne()
        {
            string db = Db.New();
            FormPassword form = new FormPassword(db);
            form.Show();
            Button change = Find<Button>(form, "btnChange");

            Find<TextBox>(form, "txtCurrent").Text = "admin";
            change.PerformClick();
            // With the new box empty nothing is written, so the admin row, the one with timeAlloc
            // '0', still holds admin.
            Assert.Equal("admin", Db.Scalar(db, "SELECT pw FROM Login WHERE timeAlloc='0'"));

            Find<TextBox>(form, "txtNew").Text = "secret";
            change.PerformClick();
            Assert.Equal("secret", Db.Scalar(db, "SELECT pw FROM Login WHERE timeAlloc='0'"));
        }
    }
}
