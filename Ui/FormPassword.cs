/*
 * Changes the admin password from a small fixed window. The button's handler refuses an empty new
 * password and checks the current one through Password, at the path given to the constructor. It
 * writes the new one only when that check returns an id above zero, then closes the window or
 * reports a wrong password.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PcTimer;

namespace Ui
{
    public class FormPassword : Form
    {
        private Label label1;
        private Label label2;
        private TextBox txtCurrent;
        private TextBox txtNew;
        private Button btnChange;

        Password pass = null;

        string dbPath = string.Empty;

        private System.ComponentModel.IContainer components = null;

        public FormPassword(string path)
        {
            InitializeComponent();
            dbPath = path;
        }

        private void btnChange_Click(object sender, EventArgs e)
        {
            // An empty new password is refused: focus goes back to the box and nothing is written.
            if (txtNew.Text.Length == 0)
            {
                txtNew.Select();
                return;
            }

            pass = new Password(dbPath);
            int passId = pass.CheckPassword(txtCurrent.Text);

            if (passId > 0)
                pass.ChangePassword(passId, txtNew.Text);

            // The connection is released on both branches, before the window closes or the message
            // box opens.
            pass.Disconnect();

            if (passId > 0)
                this.Close();
            else
                MessageBox.Show("The current password is wrong.", "Change Admin Password");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.txtCurrent = new TextBox();
            this.txtNew = new TextBox();
            this.btnChange = new Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(10, 15);
            this.label1.Name = "label1";
            this.label1.Text = "Current password";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(10, 42);
            this.label2.Name = "label2";
            this.label2.Text = "New password";
            // 
            // txtCurrent
            // 
            this.txtCurrent.BorderStyle = BorderStyle.FixedSingle;
            this.txtCurrent.Location = new Point(120, 12);
            this.txtCurrent.Name = "txtCurrent";
            this.txtCurrent.PasswordChar = '*';
            this.txtCurrent.Size = new Size(130, 21);
            this.txtCurrent.TabIndex = 0;
            // 
            // txtNew
            // 
            this.txtNew.BorderStyle = BorderStyle.FixedSingle;
            this.txtNew.Location = new Point(120, 39);
            this.txtNew.Name = "txtNew";
            this.txtNew.PasswordChar = '*';
            this.txtNew.Size = new Size(130, 21);
            this.txtNew.TabIndex = 1;
            // 
            // btnChange
            // 
            this.btnChange.BackColor = Color.SteelBlue;
            this.btnChange.ForeColor = Color.White;
            this.btnChange.Location = new Point(133, 70);
            this.btnChange.Name = "btnChange";
            this.btnChange.Size = new Size(117, 23);
            this.btnChange.TabIndex = 2;
            this.btnChange.Text = "Change Password";
            this.btnChange.UseVisualStyleBackColor = false;
            this.btnChange.Click += new EventHandler(this.btnChange_Click);
            // 
            // FormPassword
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(261, 104);
            this.Controls.Add(this.btnChange);
            this.Controls.Add(this.txtNew);
            this.Controls.Add(this.txtCurrent);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPassword";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "Change Admin Password";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
