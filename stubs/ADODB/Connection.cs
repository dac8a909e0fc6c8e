// Stand-in for ADODB (ActiveX Data Objects, a COM library): a Connection to the stand-in SQL server,
// a folder holding one SQLite file per company database (see stubs/SAPbobsCOM). Open refuses a
// missing database and, without Integrated Security=SSPI, a login that its syslogins table lacks.
using System;
using Mono.Data.Sqlite;

namespace ADODB
{
    public class Connection
    {
        private SqliteConnection _cn;
        public string ConnectionString { get; set; }
        public int State { get { return _cn == null ? 0 : 1; } } // adStateClosed, adStateOpen

        public void Open()
        {
            string pFile = System.IO.Path.Combine(Value("Data Source"), Value("Initial Catalog") + ".db");
            if (!System.IO.File.Exists(pFile)) throw new Exception("Impossible d'ouvrir la base de données \"" + Value("Initial Catalog") + "\" demandée par la connexion.");
            SqliteConnection cn = new SqliteConnection("Data Source=" + pFile);
            cn.Open();
            if (!Value("Integrated Security").Equals("SSPI", StringComparison.OrdinalIgnoreCase))
                using (SqliteCommand c = new SqliteCommand("SELECT COUNT(*) FROM syslogins WHERE name = @name AND password = @password", cn))
                {
                    c.Parameters.AddWithValue("@name", Value("User ID"));
                    c.Parameters.AddWithValue("@password", Value("Password"));
                    if (Convert.ToInt32(c.ExecuteScalar()) == 0)
                    {
                        cn.Close();
                        throw new Exception("Échec de l'ouverture de session de l'utilisateur '" + Value("User ID") + "'.");
                    }
                }
            _cn = cn;
        }

        public void Close()
        {
            if (_cn != null) _cn.Close();
            _cn = null;
        }

        private string Value(string pKey)
        {
            foreach (string s in (ConnectionString ?? "").Split(';'))
            {
                int i = s.IndexOf('=');
                if (i > 0 && s.Substring(0, i).Trim().Equals(pKey, StringComparison.OrdinalIgnoreCase)) return s.Substring(i + 1).Trim();
            }
            return "";
        }
    }
}
