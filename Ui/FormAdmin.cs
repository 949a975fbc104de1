/*
 * An admin window that creates eight-digit codes worth a chosen number of minutes, lists the
 * available or used codes, deletes used codes whose time has run out, and shows time used per code
 * for a picked day. Each action opens a fresh Password or Usage object on the database path from
 * Path, reads into a DataTable, and fills a grid. The Password connection is closed after its rows
 * have been read. The password grid switches between the available and used lists, and the Delete
 * button is shown only for the used list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Security.Cryptography;

using PcTimer;

namespace Ui
{
    public class FormAdmin : Form
    {
        private DataGridView grdPassword;
        private Button btnGenerate;
        private Button btnAvailable;
        private Button btnUsed;
        private DateTimePicker dtpUsage;
        private TextBox txtMins;
        private Label label1;
        private DataGridView grdUsage;
        private Label label2;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private Button btnChangePassword;
        private Button btnDelete;

        Password pass = null;
        Usage usage = null;
        Utility u = new Utility();

        string dbPath = string.Empty;

        /// <summary>
        /// Filled in step with grdPassword rows when the used list is loaded; FillData writes one
        /// entry per row, so its length must match the row count.
        /// </summary>
        int[] id = null;

        private System.ComponentModel.IContainer components = null;

        public FormAdmin()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Database path handed to every Password and Usage object; it must be set before the form
        /// loads, because FormAdmin_Load already queries with it.
        /// </summary>
        public string Path
        {
            get
            {
                return dbPath;
            }
            set
            {
                dbPath = value;
            }
        }

        /// <summary>
        /// Convert.ToInt32 throws on empty, non-numeric or out-of-range text, so the box is
        /// refocused instead. Values below one also refocus it and nothing is written.
        /// </summary>
        private void btnGenerate_Click(object sender, EventArgs e)
        {
            int mins = 0;

            try
            {
                mins = Convert.ToInt32(txtMins.Text);
            }
            catch
            {
                txtMins.Select();
                return;
            }

            if (mins >= 1)
            {
                string pwd = GenerateCode();

                pass = new Password(Path);

                bool isMax = pass.NewPassword(pwd, mins);

                if (isMax)
                    MessageBox.Show("200 password limit has been reached.", "Password Limit");

                // Refreshes the grid while pass is still connected; Disconnect comes only
                // afterwards.
                AvailablePassword();

                pass.Disconnect();
            }
            else
            {
                txtMins.Select();
            }
        }

        /// <summary>
        /// Draws an unbiased number in 10000000..99999999 by rejection sampling. uint.MaxValue %
        /// 90000000 is 64967295, so limit is 4230000000 and larger draws are redrawn. This makes
        /// every remainder equally likely. For example, 95000000 gives 5000000, which becomes
        /// "15000000".
        /// </summary>
        private static string GenerateCode()
        {
            const uint range = 90000000;
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            byte[] buffer = new byte[4];
            uint value;

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                do
                {
                    rng.GetBytes(buffer);
                    value = BitConverter.ToUInt32(buffer, 0);
                } while (value >= limit);
            }

            return Convert.ToString(10000000 + (int)(value % range));
        }

        private void btnAvailable_Click(object sender, EventArgs e)
        {
            // Delete only applies to the used list, so it is hidden here.
            btnDelete.Visible = false;
            
            pass = new Password(Path);
            AvailablePassword();
            pass.Disconnect();
        }

        private void AvailablePassword()
        {
            DataTable result = pass.GetAvailablePass();
            FillData(result, false);
        }

        private void FillData(DataTable result, bool hasId)
        {
            grdPassword.Rows.Clear();

            for (int i = 0; i < result.Rows.Count; i++)
            {
                grdPassword.Rows.Add();
                grdPassword[0, i].Value = Convert.ToString(result.Rows[i][0]);
                // Trailing dots are trimmed from the time-left text before display.
                grdPassword[1, i].Value = Convert.ToString(result.Rows[i][1]).TrimEnd('.');

                if (hasId)
                    id[i] = Convert.ToInt32(result.Rows[i][2]);
            }


        }

        private void btnUsed_Click(object sender, EventArgs e)
        {
            btnDelete.Visible = true;
            btnDelete.Enabled = true;

            LoadUsedPass();
        }

        private void LoadUsedPass()
        {
            pass = new Password(Path);
            DataTable result = pass.GetUsedPass();
            // The DataTable already holds the rows, so the connection can close before the grid is
            // filled.
            pass.Disconnect();

            id = new int[result.Rows.Count];

            FillData(result, true);
        }

        private void FormAdmin_Load(object sender, EventArgs e)
        {
            pass = new Password(Path);
            AvailablePassword();
            pass.Disconnect();

            // Setting the value may raise ValueChanged, which also loads usage; the explicit call
            // below still loads it when the value does not change.
            dtpUsage.Value = DateTime.Now;
            LoadUsageData();

            
        }

        private void LoadUsageData()
        {
            grdUsage.Rows.Clear();

            usage = new Usage(Path);

            DataTable result = usage.GetTimeUsage(dtpUsage.Value);

            for (int i = 0; i < result.Rows.Count; i++)
            {
                grdUsage.Rows.Add();
                grdUsage[0, i].Value = result.Rows[i][0];
                // The second and third columns are passed as strings to ComputeTimeUsed, and its
                // result fills the Time Used cell.
                grdUsage[1, i].Value = u.ComputeTimeUsed(Convert.ToString(result.Rows[i][1]),
                    Convert.ToString(result.Rows[i][2]));
            }
        }

        private void dtpUsage_ValueChanged(object sender, EventArgs e)
        {
            LoadUsageData();
        }

        private void btnChangePassword_Click(object sender, EventArgs e)
        {
            FormPassword frmPass = new FormPassword(Path);
            // The modal dialog opens 20 pixels right of and 40 below this form.
            frmPass.Location = new Point(this.Location.X + 20, this.Location.Y + 40);
            frmPass.ShowDialog();
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (grdPassword.RowCount == 0) return;

            // Only rows whose time left reads exactly "00:00" can be deleted. The code is looked
            // up by its text, and then its usage records are removed as well.
            if (Convert.ToString(grdPassword[1, grdPassword.CurrentRow.Index].Value) == "00:00")
            {
                string pwd = Convert.ToString(grdPassword[0, grdPassword.CurrentRow.Index].Value);

                pass = new Password(Path);
                int passId = pass.GetPasswordId(pwd, false);
                pass.DeletePassword(passId);
                pass.Disconnect();

                usage = new Usage(Path);
                usage.DeleteLoggedIn(passId);

                // Both grids are reloaded so that the deleted code disappears from each of them.
                LoadUsedPass();
                LoadUsageData();
            }
            else
                MessageBox.Show("You are not allowed to delete a password with time left.", 
                    "Piso Timer - Password");
            
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the controls. btnDelete starts hidden and disabled, and StartPosition is
        /// Manual, so whoever opens this form sets Location.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            this.grdPassword = new DataGridView();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.btnGenerate = new Button();
            this.btnAvailable = new Button();
            this.btnUsed = new Button();
            this.dtpUsage = new DateTimePicker();
            this.txtMins = new TextBox();
            this.label1 = new Label();
            this.grdUsage = new DataGridView();
            this.dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new DataGridViewTextBoxColumn();
            this.label2 = new Label();
            this.btnChangePassword = new Button();
            this.btnDelete = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.grdPassword)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdUsage)).BeginInit();
            this.SuspendLayout();
            // 
            // grdPassword
            // 
            this.grdPassword.AllowUserToAddRows = false;
            this.grdPassword.AllowUserToDeleteRows = false;
            this.grdPassword.AllowUserToResizeColumns = false;
            this.grdPassword.AllowUserToResizeRows = false;
            this.grdPassword.BackgroundColor = Color.White;
            this.grdPassword.ClipboardCopyMode = DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.grdPassword.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = Color.SteelBlue;
            dataGridViewCellStyle1.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = Color.White;
            dataGridViewCellStyle1.SelectionBackColor = Color.SteelBlue;
            dataGridViewCellStyle1.SelectionForeColor = Color.White;
            dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
            this.grdPassword.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.grdPassword.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdPassword.Columns.AddRange(new DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.grdPassword.GridColor = Color.Gainsboro;
            this.grdPassword.Location = new Point(10, 132);
            this.grdPassword.Name = "grdPassword";
            this.grdPassword.ReadOnly = true;
            this.grdPassword.RowHeadersVisible = false;
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle2.SelectionBackColor = Color.LightBlue;
            this.grdPassword.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.grdPassword.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grdPassword.Size = new Size(240, 150);
            this.grdPassword.TabIndex = 4;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle3.ForeColor = Color.White;
            this.Column1.DefaultCellStyle = dataGridViewCellStyle3;
            this.Column1.HeaderText = "Password";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            this.Column1.Resizable = DataGridViewTriState.False;
            this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Time Left";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Resizable = DataGridViewTriState.False;
            this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // btnGenerate
            // 
            this.btnGenerate.BackColor = Color.SteelBlue;
            this.btnGenerate.ForeColor = Color.White;
            this.btnGenerate.Location = new Point(133, 74);
            this.btnGenerate.Name = "btnGenerate";
            this.btnGenerate.Size = new Size(117, 23);
            this.btnGenerate.TabIndex = 1;
            this.btnGenerate.Text = "Generate Password";
            this.btnGenerate.UseVisualStyleBackColor = false;
            this.btnGenerate.Click += new EventHandler(this.btnGenerate_Click);
            // 
            // btnAvailable
            // 
            this.btnAvailable.BackColor = Color.SteelBlue;
            this.btnAvailable.ForeColor = Color.White;
            this.btnAvailable.Location = new Point(10, 103);
            this.btnAvailable.Name = "btnAvailable";
            this.btnAvailable.Size = new Size(117, 23);
            this.btnAvailable.TabIndex = 2;
            this.btnAvailable.Text = "Available Password";
            this.btnAvailable.UseVisualStyleBackColor = false;
            this.btnAvailable.Click += new EventHandler(this.btnAvailable_Click);
            // 
            // btnUsed
            // 
            this.btnUsed.BackColor = Color.SteelBlue;
            this.btnUsed.ForeColor = Color.White;
            this.btnUsed.Location = new Point(133, 103);
            this.btnUsed.Name = "btnUsed";
            this.btnUsed.Size = new Size(117, 23);
            this.btnUsed.TabIndex = 3;
            this.btnUsed.Text = "Used Password";
            this.btnUsed.UseVisualStyleBackColor = false;
            this.btnUsed.Click += new EventHandler(this.btnUsed_Click);
            // 
            // dtpUsage
            // 
            this.dtpUsage.CustomFormat = "ddd  dd- MMM yyyy";
            this.dtpUsage.Format = DateTimePickerFormat.Custom;
            this.dtpUsage.Location = new Point(10, 298);
            this.dtpUsage.Name = "dtpUsage";
            this.dtpUsage.Size = new Size(150, 21);
            this.dtpUsage.TabIndex = 5;
            this.dtpUsage.ValueChanged += new EventHandler(this.dtpUsage_ValueChanged);
            // 
            // txtMins
            // 
            this.txtMins.BorderStyle = BorderStyle.FixedSingle;
            this.txtMins.Location = new Point(175, 47);
            this.txtMins.Name = "txtMins";
            this.txtMins.Size = new Size(45, 21);
            this.txtMins.TabIndex = 0;
            this.txtMins.Text = "0";
            this.txtMins.TextAlign = HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(10, 49);
            this.label1.Name = "label1";
            this.label1.Size = new Size(159, 13);
            this.label1.TabIndex = 21;
            this.label1.Text = "Please enter number of minutes";
            // 
            // grdUsage
            // 
            this.grdUsage.AllowUserToAddRows = false;
            this.grdUsage.AllowUserToDeleteRows = false;
            this.grdUsage.AllowUserToResizeColumns = false;
            this.grdUsage.AllowUserToResizeRows = false;
            this.grdUsage.BackgroundColor = Color.White;
            this.grdUsage.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle4.BackColor = Color.SteelBlue;
            dataGridViewCellStyle4.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle4.ForeColor = Color.White;
            dataGridViewCellStyle4.SelectionBackColor = Color.SteelBlue;
            dataGridViewCellStyle4.SelectionForeColor = Color.White;
            dataGridViewCellStyle4.WrapMode = DataGridViewTriState.True;
            this.grdUsage.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle4;
            this.grdUsage.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdUsage.Columns.AddRange(new DataGridViewColumn[] {
            this.dataGridViewTextBoxColumn1,
            this.dataGridViewTextBoxColumn2});
            this.grdUsage.GridColor = Color.Gainsboro;
            this.grdUsage.Location = new Point(12, 325);
            this.grdUsage.MultiSelect = false;
            this.grdUsage.Name = "grdUsage";
            this.grdUsage.ReadOnly = true;
            this.grdUsage.RowHeadersVisible = false;
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle5.SelectionBackColor = Color.LightBlue;
            this.grdUsage.RowsDefaultCellStyle = dataGridViewCellStyle5;
            this.grdUsage.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.grdUsage.Size = new Size(240, 176);
            this.grdUsage.TabIndex = 6;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dataGridViewCellStyle6.ForeColor = Color.White;
            this.dataGridViewTextBoxColumn1.DefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridViewTextBoxColumn1.HeaderText = "Password";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn1.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.HeaderText = "Time Used";
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.Resizable = DataGridViewTriState.False;
            this.dataGridViewTextBoxColumn2.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(7, 504);
            this.label2.Name = "label2";
            this.label2.Size = new Size(165, 13);
            this.label2.TabIndex = 24;
            this.label2.Text = "- Time used by logged-out users.";
            // 
            // btnChangePassword
            // 
            this.btnChangePassword.BackColor = Color.SteelBlue;
            this.btnChangePassword.ForeColor = Color.White;
            this.btnChangePassword.Location = new Point(10, 12);
            this.btnChangePassword.Name = "btnChangePassword";
            this.btnChangePassword.Size = new Size(159, 23);
            this.btnChangePassword.TabIndex = 25;
            this.btnChangePassword.Text = "Change Admin Password";
            this.btnChangePassword.UseVisualStyleBackColor = false;
            this.btnChangePassword.Click += new EventHandler(this.btnChangePassword_Click);
            // 
            // btnDelete
            // 
            this.btnDelete.BackColor = Color.SteelBlue;
            this.btnDelete.Enabled = false;
            this.btnDelete.ForeColor = Color.White;
            this.btnDelete.Location = new Point(181, 288);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new Size(71, 23);
            this.btnDelete.TabIndex = 26;
            this.btnDelete.Text = "Delete";
            this.btnDelete.UseVisualStyleBackColor = false;
            this.btnDelete.Visible = false;
            this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
            // 
            // FormAdmin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(261, 524);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnChangePassword);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.grdUsage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtMins);
            this.Controls.Add(this.dtpUsage);
            this.Controls.Add(this.btnUsed);
            this.Controls.Add(this.btnAvailable);
            this.Controls.Add(this.btnGenerate);
            this.Controls.Add(this.grdPassword);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAdmin";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Admin Task";
            this.Load += new EventHandler(this.FormAdmin_Load);
            ((System.ComponentModel.ISupportInitialize)(this.grdPassword)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grdUsage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
