// Stand-in for the SAP Business One DI API (SAPbobsCOM): user tables and fields (OUTB, CUFD), user
// table rows, formatted searches (CSHS), user queries (OUQR) and query categories (OQCN).
using System;
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public class UserTablesMD
    {
        private readonly Company _co;
        public string TableName = "", TableDescription = "";
        internal UserTablesMD(Company pCo) { _co = pCo; }

        public bool GetByKey(string TableName)
        {
            Recordset rs = _co.Query("SELECT TableName, Descr FROM OUTB WHERE TableName = @p0", TableName);
            if (rs.EoF) return false;
            this.TableName = TableName;
            TableDescription = Convert.ToString(rs.Fields.Item(1).Value);
            return true;
        }

        // Makes table [@TableName] (Code, Name) and lists it in OUTB.
        public int Add()
        {
            if (TableName == "") return _co.Error(-1, "TableName est obligatoire");
            if (!_co.Query("SELECT TableName FROM OUTB WHERE TableName = @p0", TableName).EoF) return _co.Error(-2035, "La table " + TableName + " existe déjà");
            // Code and Name are plain TEXT columns with no length limit, whereas the real user
            // table gives them fixed maximum lengths.
            _co.Exec("CREATE TABLE [@" + TableName + "] (Code TEXT PRIMARY KEY, Name TEXT)");
            _co.Exec("INSERT INTO OUTB (TableName, Descr, TblNum) SELECT @p0, @p1, IFNULL(MAX(TblNum), 0) + 1 FROM OUTB", TableName, TableDescription);
            return 0;
        }
    }

    public class UserFieldsMD
    {
        private readonly Company _co;
        public string TableName = "", Name = "", Description = "";
        public BoFieldTypes Type;
        public int EditSize;
        internal UserFieldsMD(Company pCo) { _co = pCo; }

        // Adds column U_Name to TableName ("@NAME" for a user table) and lists it in CUFD.
        public int Add()
        {
            // Every user field becomes a TEXT column whatever Type and EditSize say, and those two
            // are only recorded in CUFD. The real DI API makes a column of the chosen type and
            // size.
            try { _co.Exec("ALTER TABLE [" + TableName + "] ADD COLUMN [U_" + Name + "] TEXT"); }
            catch (Exception ex) { return _co.Error(-1, ex.Message); }
            _co.Exec("INSERT INTO CUFD (TableID, FieldID, AliasID, Descr, TypeID, EditSize) SELECT @p0, COUNT(*), @p1, @p2, @p3, @p4 FROM CUFD WHERE TableID = @p0",
                TableName, Name, Description, ((int)Type).ToString(), EditSize);
            return 0;
        }
    }

    public class UserTables
    {
        private readonly Company _co;
        internal UserTables(Company pCo) { _co = pCo; }
        public UserTable Item(object Index) { return new UserTable(_co, Convert.ToString(Index)); }
    }

    // A row of the user table [@name].
    public class UserTable
    {
        private readonly Company _co;
        private readonly string _Table;
        public string Code = "", Name = "";
        public UserFields UserFields { get; private set; }
        internal UserTable(Company pCo, string pName)
        {
            _co = pCo;
            _Table = "@" + pName;
            UserFields = new UserFields(pCo, _Table);
        }

        public bool GetByKey(string Code)
        {
            Recordset rs = _co.Query("SELECT * FROM [" + _Table + "] WHERE Code = @p0", Code);
            if (rs.EoF) return false;
            this.Code = Code;
            Name = Convert.ToString(rs.Fields.Item("Name").Value);
            Fields f = UserFields.Fields;
            for (int i = 0; i < f.Count; i++) f.Values[i] = rs.Fields.Item(f.Names[i]).Value;
            return true;
        }

        public int Add()
        {
            if (Code == "") return _co.Error(-1, "Le champ Code de " + _Table + " est obligatoire");
            if (!_co.Query("SELECT Code FROM [" + _Table + "] WHERE Code = @p0", Code).EoF) return _co.Error(-2035, "Le code " + Code + " existe déjà dans " + _Table);
            string pCols = "Code, Name", pValues = "@p0, @p1";
            for (int i = 0; i < UserFields.Fields.Count; i++) { pCols += ", [" + UserFields.Fields.Names[i] + "]"; pValues += ", @p" + (i + 2); }
            _co.Exec("INSERT INTO [" + _Table + "] (" + pCols + ") VALUES (" + pValues + ")", Args());
            return 0;
        }

        public int Update()
        {
            string pSet = "Name = @p1";
            for (int i = 0; i < UserFields.Fields.Count; i++) pSet += ", [" + UserFields.Fields.Names[i] + "] = @p" + (i + 2);
            _co.Exec("UPDATE [" + _Table + "] SET " + pSet + " WHERE Code = @p0", Args());
            return 0;
        }

        private object[] Args()
        {
            List<object> l = new List<object> { Code, Name };
            l.AddRange(UserFields.Fields.Values);
            return l.ToArray();
        }
    }

    public class FormattedSearches
    {
        private readonly Company _co;
        private long _Index = -1;
        public BoFormattedSearchActionEnum Action;
        public string FormID = "", ItemID = "", ColumnID = "-1", FieldID = "";
        public int QueryID;
        public BoYesNoEnum ByField, Refresh;
        internal FormattedSearches(Company pCo) { _co = pCo; }

        public bool GetByKey(int Index)
        {
            Recordset rs = _co.Query("SELECT FormID, ItemID, ColID, ActionT, QueryId, Refresh, FieldID, ByField FROM CSHS WHERE IndexID = @p0", Index);
            if (rs.EoF) return false;
            _Index = Index;
            FormID = Convert.ToString(rs.Fields.Item(0).Value);
            ItemID = Convert.ToString(rs.Fields.Item(1).Value);
            ColumnID = Convert.ToString(rs.Fields.Item(2).Value);
            Action = (BoFormattedSearchActionEnum)Convert.ToInt32(rs.Fields.Item(3).Value);
            QueryID = Convert.ToInt32(rs.Fields.Item(4).Value);
            Refresh = rs.Fields.Item(5).Value.Equals("Y") ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            FieldID = Convert.ToString(rs.Fields.Item(6).Value);
            ByField = rs.Fields.Item(7).Value.Equals("Y") ? BoYesNoEnum.tYES : BoYesNoEnum.tNO;
            return true;
        }

        public int Add()
        {
            _co.Insert("INSERT INTO CSHS (FormID, ItemID, ColID, ActionT, QueryId, Refresh, FieldID, ByField) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", Args());
            return 0;
        }

        public int Update()
        {
            if (_Index < 0) return _co.Error(-1, "Aucune recherche formatée chargée");
            List<object> l = new List<object>(Args()) { _Index };
            _co.Exec("UPDATE CSHS SET FormID = @p0, ItemID = @p1, ColID = @p2, ActionT = @p3, QueryId = @p4, Refresh = @p5, FieldID = @p6, ByField = @p7 WHERE IndexID = @p8", l.ToArray());
            return 0;
        }

        private object[] Args()
        {
            return new object[] { FormID, ItemID, ColumnID, (int)Action, QueryID, Refresh == BoYesNoEnum.tYES ? "Y" : "N", FieldID, ByField == BoYesNoEnum.tYES ? "Y" : "N" };
        }
    }

    public class UserQueries
    {
        private readonly Company _co;
        private long _Key = -1;
        public int QueryCategory = -1;
        public string QueryDescription = "", Query = "";
        internal UserQueries(Company pCo) { _co = pCo; }

        public bool GetByKey(int InternalKey, int QueryCategory)
        {
            Recordset rs = _co.Query("SELECT QName, QString FROM OUQR WHERE IntrnalKey = @p0 AND QCategory = @p1", InternalKey, QueryCategory);
            if (rs.EoF) return false;
            _Key = InternalKey;
            this.QueryCategory = QueryCategory;
            QueryDescription = Convert.ToString(rs.Fields.Item(0).Value);
            Query = Convert.ToString(rs.Fields.Item(1).Value);
            return true;
        }

        public int Add()
        {
            if (QueryDescription == "" || Query == "") return _co.Error(-1, "Le nom et le texte de la requête sont obligatoires");
            if (_co.Query("SELECT CategoryId FROM OQCN WHERE CategoryId = @p0", QueryCategory).EoF) return _co.Error(-1, "Catégorie " + QueryCategory + " inexistante");
            _co.Insert("INSERT INTO OUQR (QCategory, QName, QString) VALUES (@p0, @p1, @p2)", QueryCategory, QueryDescription, Query);
            return 0;
        }

        public int Update()
        {
            if (_Key < 0) return _co.Error(-1, "Aucune requête chargée");
            _co.Exec("UPDATE OUQR SET QCategory = @p0, QName = @p1, QString = @p2 WHERE IntrnalKey = @p3", QueryCategory, QueryDescription, Query, _Key);
            return 0;
        }
    }

    public class QueryCategories
    {
        private readonly Company _co;
        public string Name = "";
        internal QueryCategories(Company pCo) { _co = pCo; }

        public int Add()
        {
            if (Name == "") return _co.Error(-1, "Le nom de la catégorie est obligatoire");
            _co.Insert("INSERT INTO OQCN (CatName) VALUES (@p0)", Name);
            return 0;
        }
    }
}
