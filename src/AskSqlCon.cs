/*
 * A fixed-size modal dialog that asks for a SQL Server login and password: the caller can preset
 * Login and Pass, show it with ShowDialog, and read both back when it returns DialogResult.OK, the
 * result of the OK button or of the Enter key.
 */
using System.Windows.Forms;

namespace LorriNo
{
    /// <summary>
    /// Demande à l'utilisateur le login et le mot de passe de connexion au serveur SQL
    /// </summary>
    public class AskSqlCon : Form
    {
        private readonly TextBox txtLogin = new TextBox { Name = "txtLogin", Left = 110, Top = 12, Width = 160 };
        /// <summary>
        /// UseSystemPasswordChar only masks what is typed on screen, and Pass still returns the
        /// plain text.
        /// </summary>
        private readonly TextBox txtPass = new TextBox { Name = "txtPass", Left = 110, Top = 40, Width = 160, UseSystemPasswordChar = true };

        public string Login
        {
            get { return txtLogin.Text; }
            set { txtLogin.Text = value; }
        }

        public string Pass
        {
            get { return txtPass.Text; }
            set { txtPass.Text = value; }
        }

        public AskSqlCon()
        {
            // Setting DialogResult on each button makes a click close the modal dialog with that
            // result, so neither button needs a click handler.
            Button btnOK = new Button { Name = "btnOK", Text = "OK", Left = 110, Top = 72, DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Name = "btnCancel", Text = "Annuler", Left = 195, Top = 72, DialogResult = DialogResult.Cancel };
            Text = "Connexion au serveur SQL";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(285, 108);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] {
                new Label { Text = "Utilisateur :", Left = 12, Top = 15, Width = 95 }, txtLogin,
                new Label { Text = "Mot de passe :", Left = 12, Top = 43, Width = 95 }, txtPass,
                btnOK, btnCancel });
        }
    }
}
