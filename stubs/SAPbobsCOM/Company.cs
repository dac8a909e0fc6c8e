// Stand-in for the SAP Business One DI API (SAPbobsCOM), which can't be had here. The company
// database is the SQLite file <Server>/<CompanyDB>.db, made from schema.sql on first connection.
// Only the members that SBOTools, its example and its tests call; enum values are the SDK's.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Mono.Data.Sqlite;

namespace SAPbobsCOM
{
    public enum BoObjectTypes { oQuotations = 23, oQueryCategories = 134, oUserFields = 152, oUserTables = 153, oUserQueries = 160, oFormattedSearches = 219, BoRecordset = 300 }
    public enum BoDataServerTypes { dst_MSSQL = 1, dst_DB_2 = 2, dst_SYBASE = 3, dst_MSSQL2005 = 4, dst_MAXDB = 5, dst_MSSQL2008 = 6, dst_MSSQL2012 = 7, dst_MSSQL2014 = 8, dst_HANADB = 9, dst_MSSQL2016 = 10, dst_MSSQL2017 = 11, dst_MSSQL2019 = 15, dst_MSSQL2022 = 17 }
    public enum BoWfTransOpt { wf_Commit = 0, wf_RollBack = 1 }
    public enum BoXmlExportTypes { xet_AllNodes = 0, xet_ExportImportMode = 3 }
    public enum BoYesNoEnum { tNO = 0, tYES = 1 }
    public enum BoFormattedSearchActionEnum { bofsaNone = 0, bofsaQuery = 2 }
    public enum BoItemTreeTypes { iNotATree = 0, iSalesTree = 2, iIngredient = 5 }
    public enum BoContractTypes { ct_Customer = 0, ct_ItemGroup = 1, ct_SerialNumber = 2 }
    public enum BoFieldTypes { db_Alpha = 0 }

    public class Company
    {
        public string Server = "", CompanyDB = "", UserName = "", Password = "", DbUserName = "", DbPassword = "";
        public BoDataServerTypes DbServerType = BoDataServerTypes.dst_MSSQL2008;
        public bool UseTrusted;
        public BoXmlExportTypes XmlExportType;
        internal SqliteConnection Cn;
        internal string NewKey = "";
        private string _LastError = "";

        public bool Connected { get { return Cn != null; } }
        public bool InTransaction { get; private set; }
        public UserTables UserTables { get { return new UserTables(this); } }

        /// <summary>
        /// This stub ignores UserName, Password, DbUserName, DbPassword and UseTrusted, so any
        /// credentials connect, unlike the DI API, which rejects a wrong company user or password.
        /// A missing company file is also created from schema.sql instead of the connection
        /// failing.
        /// </summary>
        public int Connect()
        {
            try
            {
                string pFile = Path.Combine(Server, CompanyDB + ".db");
                bool bNew = !File.Exists(pFile);
                Cn = new SqliteConnection("Data Source=" + pFile);
                Cn.Open();
                if (bNew)
                    using (StreamReader r = new StreamReader(GetType().Assembly.GetManifestResourceStream("schema.sql"))) Exec(r.ReadToEnd());
                return 0;
            }
            catch (Exception ex)
            {
                Cn = null;
                return Error(-111, ex.Message);
            }
        }

        public object GetBusinessObject(BoObjectTypes Object)
        {
            switch (Object)
            {
                case BoObjectTypes.BoRecordset: return new Recordset(this);
                case BoObjectTypes.oUserTables: return new UserTablesMD(this);
                case BoObjectTypes.oUserFields: return new UserFieldsMD(this);
                case BoObjectTypes.oFormattedSearches: return new FormattedSearches(this);
                case BoObjectTypes.oUserQueries: return new UserQueries(this);
                case BoObjectTypes.oQueryCategories: return new QueryCategories(this);
                default: return new Documents(this, Object);
            }
        }

        // Reads back an object saved by SaveXML.
        public object GetBusinessObjectFromXML(string FileName, int ObjectIndex)
        {
            XElement bo = new List<XElement>(XDocument.Load(FileName).Root.Elements("BO"))[ObjectIndex];
            Documents d = new Documents(this, (BoObjectTypes)(int)bo.Element("AdmInfo").Element("Object"));
            d.ReadXML(bo);
            return d;
        }

        public void StartTransaction() { Exec("BEGIN"); InTransaction = true; }
        public void EndTransaction(BoWfTransOpt endType)
        {
            Exec(endType == BoWfTransOpt.wf_Commit ? "COMMIT" : "ROLLBACK");
            InTransaction = false;
        }

        /// <summary>
        /// This gives the SQLite row id that the last Insert kept, or "" if nothing has been
        /// inserted yet, whereas the DI API gives the key of the business object last added.
        /// </summary>
        public string GetNewObjectKey() { return NewKey; }
        public string GetLastErrorDescription() { return _LastError; }
        internal int Error(int pCode, string pMsg) { _LastError = pMsg; return pCode; }

        internal SqliteCommand Cmd(string pSql, object[] pArgs)
        {
            SqliteCommand c = new SqliteCommand(pSql, Cn);
            for (int i = 0; i < pArgs.Length; i++) c.Parameters.AddWithValue("@p" + i, pArgs[i]);
            return c;
        }
        internal void Exec(string pSql, params object[] pArgs)
        {
            using (SqliteCommand c = Cmd(pSql, pArgs)) c.ExecuteNonQuery();
        }
        // Runs an INSERT and keeps the new row's key for GetNewObjectKey.
        internal void Insert(string pSql, params object[] pArgs)
        {
            Exec(pSql, pArgs);
            NewKey = Convert.ToString(Query("SELECT last_insert_rowid()").Fields.Item(0).Value);
        }
        internal Recordset Query(string pSql, params object[] pArgs)
        {
            Recordset rs = new Recordset(this);
            rs.Read(pSql, pArgs);
            return rs;
        }
    }

    public class Recordset
    {
        private readonly Company _co;
        private readonly List<object[]> _rows = new List<object[]>();
        private string[] _names = new string[0];
        private int _pos;
        internal Recordset(Company pCo) { _co = pCo; }

        /// <summary>
        /// The query text runs as SQLite SQL against the company file, while the DI API sends it to
        /// the company's SQL Server or HANA database. A query can therefore succeed here and be
        /// refused there, or the other way round, depending on dialect.
        /// </summary>
        public void DoQuery(string QueryStr) { Read(QueryStr, new object[0]); }
        internal void Read(string pSql, object[] pArgs)
        {
            _rows.Clear();
            _pos = 0;
            using (SqliteCommand c = _co.Cmd(pSql, pArgs))
            using (SqliteDataReader r = c.ExecuteReader())
            {
                _names = new string[r.FieldCount];
                for (int i = 0; i < r.FieldCount; i++) _names[i] = r.GetName(i);
                while (r.Read())
                {
                    object[] v = new object[r.FieldCount];
                    r.GetValues(v);
                    _rows.Add(v);
                }
            }
        }
        public bool EoF { get { return _pos >= _rows.Count; } }
        public void MoveNext() { _pos++; }
        public Fields Fields { get { return new Fields(_names, EoF ? new object[_names.Length] : _rows[_pos]); } }
    }

    public class Fields
    {
        internal readonly string[] Names;
        internal readonly object[] Values;
        internal Fields(string[] pNames, object[] pValues) { Names = pNames; Values = pValues; }
        public int Count { get { return Names.Length; } }
        public Field Item(object Index)
        {
            int i = Index is int ? (int)Index : Array.FindIndex(Names, n => n.Equals(Convert.ToString(Index), StringComparison.OrdinalIgnoreCase));
            if (i < 0 || i >= Names.Length) throw new Exception("Champ " + Index + " introuvable");
            return new Field(this, i);
        }
    }

    public class Field
    {
        private readonly Fields _f;
        private readonly int _i;
        internal Field(Fields pF, int pI) { _f = pF; _i = pI; }
        // A NULL column reads as an empty string, as the DI API returns it.
        public object Value
        {
            get { return _f.Values[_i] == null || _f.Values[_i] is DBNull ? "" : _f.Values[_i]; }
            set { _f.Values[_i] = value; }
        }
    }

    public class UserFields
    {
        public Fields Fields { get; private set; }
        // The user fields (U_ columns) of a table, as CUFD lists them.
        internal UserFields(Company pCo, string pTableID)
        {
            List<string> l = new List<string>();
            for (Recordset rs = pCo.Query("SELECT AliasID FROM CUFD WHERE TableID = @p0 ORDER BY FieldID", pTableID); !rs.EoF; rs.MoveNext())
                l.Add("U_" + rs.Fields.Item(0).Value);
            object[] v = new object[l.Count];
            for (int i = 0; i < v.Length; i++) v[i] = "";
            Fields = new Fields(l.ToArray(), v);
        }
    }
}
