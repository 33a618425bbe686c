/*
 * Reads and maintains account-set registration and POS binding data in the server's master
 * database, and checks logins and tokens against a chosen account database. GetZt first runs
 * CreateGrasPro and CreateGetZtPro, which create or extend the master tables and reinstall objects
 * from SQL scripts under Config. It then calls graspcw_getzt and reports through needDog whether
 * the return value was -1. Bingding, CheckPosExsist and CheckZtExsist work on master..GrasPOS and
 * master..graspcwzt, while Login and CheckOutDate open a helper on the named database.
 * CreateTokenTable has to run before GetToken or UpdateToken can find master..POSAPiData.
 */
using System;
using System.Data;
using DAL.Utils;
using System.IO;

namespace DAL.Manage
{
    /// <summary>
    /// Has no fields. Each method builds its SQL text, binds parameters on a fresh GraspDBHelper
    /// disposed at the end of the call, and returns what the helper returns, so no helper is shared
    /// between calls.
    /// </summary>
    public class AccountDAL
    {        
        /// <summary>
        /// 获取账套
        /// </summary>
        /// <param name="dogNo">狗号</param>
        /// <param name="needDog">是否需要插狗号，值返回</param>
        /// <returns></returns>
        public DataTable GetZt(string dogNo, ref bool needDog)
        {
            // Setup runs on every call, before the procedure is used. The table statements are
            // guarded by IF NOT EXISTS, so repeating them leaves existing tables and columns as
            // they are.
            CreateGrasPro();
            // Runs second, so the tables exist before the scripts run. A missing script file
            // throws here, and graspcw_getzt is then never called.
            CreateGetZtPro();
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@DogNo", dogNo);
                int retVal;
                // retVal receives the procedure's return value and dt its result set. The table is
                // returned whatever retVal is.
                DataTable dt = dbHelper.ExecuteProcedureReturnValueAndResult(
                        "graspcw_getzt", out retVal);
                // A return value of -1 sets needDog to true, and any other value, such as 0 or 1,
                // sets it to false. The ref argument is therefore always overwritten and its
                // incoming value is never read.
                if (retVal == -1)
                {
                    needDog = true;
                }
                else
                {
                    needDog = false;
                }
                return dt;
            }
        }

        /// <summary>
        /// Creates master..GraspDog and master..GrasPOS if they are absent, and adds the DogType,
        /// sysinfo, syskey and postype columns to copies that lack them. Each statement checks the
        /// system catalogs first, so a second run changes nothing.
        /// </summary>
        private void CreateGrasPro()
        {
            // The CREATE already includes DogType, so on a fresh table the DogType check that
            // follows finds the column and does nothing.
            string crtGrasDogSql =
                                  "IF NOT EXISTS ( SELECT  1 " +
                                  "FROM    master..sysobjects " +
                                  " WHERE   NAME = 'GraspDog')" +
                                  " BEGIN " +
                                  " CREATE TABLE master..GraspDog( " +
                                  "DogNo VARCHAR(100) NOT NULL DEFAULT ''," +
                                  "value VARCHAR(2000) DEFAULT '' , " +
                                  " DogType INT NOT NULL DEFAULT 0)" +
                                  " END ";
            // The column checks join sysobjects to syscolumns on the object id and require xtype
            // 'U', a user table. The ALTER runs only when the table exists and lacks the column.
            // NOT NULL with DEFAULT 0 lets the column be added to a table that already has rows,
            // because existing rows receive the default.
            string addColDogTypeSql =
            " IF NOT EXISTS ( SELECT  1 " +
            " FROM    master..sysobjects c " +
            " JOIN master..syscolumns d ON c.id = d.id " +
            " WHERE   c.xtype = 'U' " +
            " AND c.name = 'GraspDog' " +
            " AND d.name = 'DogType' ) " +
            " BEGIN " +
            " ALTER TABLE master..GraspDog ADD DogType INT NOT NULL DEFAULT 0 " +
            " END ";

            // sysinfo and syskey are not in the CREATE TABLE text, so on a new server they always
            // come from these two ALTERs. Existing rows are filled with the empty-string default.
            string addColSYSINFOSql = " IF NOT EXISTS ( SELECT  1 " +
            " FROM    master..sysobjects c " +
            " JOIN master..syscolumns d ON c.id = d.id " +
            " WHERE   c.xtype = 'U' " +
            " AND c.name = 'GraspDog' " +
            " AND d.name = 'sysinfo' ) " +
            " BEGIN " +
            " ALTER TABLE master..GraspDog ADD sysinfo VARCHAR(2000) NOT NULL DEFAULT '' " +
            "END ";

            string addColSYSKEYSql = " IF NOT EXISTS ( SELECT  1 " +
           " FROM    master..sysobjects c " +
           " JOIN master..syscolumns d ON c.id = d.id " +
           " WHERE   c.xtype = 'U' " +
           " AND c.name = 'GraspDog' " +
           " AND d.name = 'syskey' ) " +
           " BEGIN " +
           " ALTER TABLE master..GraspDog ADD syskey VARCHAR(2000) NOT NULL DEFAULT '' " +
           "END ";

            // ID is an IDENTITY column, which is why the insert in Bingding leaves it out. postype
            // is not part of this CREATE and is added by the next statement.
            string creatPOSTable = "IF NOT EXISTS ( SELECT  1 " +
                   "FROM    master..sysobjects " +
                   " WHERE   NAME = 'GrasPOS')" +
                   " BEGIN " +
                   " CREATE TABLE master..GrasPOS(" +
                   "ID INT NOT NULL IDENTITY(1, 1) ," +
                   "DBName VARCHAR(100) NOT NULL DEFAULT '' , " +
                   " MenID INT NOT NULL DEFAULT 0 ," +
                   "MENNAME VARCHAR(100) NOT NULL DEFAULT '' , " +
                   " POSNAME VARCHAR(100) NOT NULL DEFAULT '' ," +                   
                   "DogNo VARCHAR(100) NOT NULL DEFAULT '' , " +
                   " value VARCHAR(2000) DEFAULT '' ," +
                   ")" +
                   " END ";

            string addPosTypeSql = " IF NOT EXISTS ( SELECT  1 " +
            " FROM    master..sysobjects c " +
            " JOIN master..syscolumns d ON c.id = d.id " +
            " WHERE   c.xtype = 'U' " +
            " AND c.name = 'GrasPOS' " +
            " AND d.name = 'postype' ) " +
            " BEGIN " +
            " ALTER TABLE master..GrasPOS ADD postype INT NOT NULL DEFAULT 0 " +
            " END ";
            // The order matters on a first run. The postype check only sees GrasPOS if the CREATE
            // for GrasPOS has already run; if it ran earlier, it would find no table and skip the
            // column.
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.ExecuteNonQuerySQL(crtGrasDogSql);
                dbHelper.ExecuteNonQuerySQL(addColDogTypeSql);
                dbHelper.ExecuteNonQuerySQL(addColSYSINFOSql);
                dbHelper.ExecuteNonQuerySQL(addColSYSKEYSql);
                dbHelper.ExecuteNonQuerySQL(creatPOSTable);
                dbHelper.ExecuteNonQuerySQL(addPosTypeSql);
            }
        }

        /// <summary>
        /// Reinstalls database objects from four SQL script files in the application's Config
        /// folder. All four files must exist before any is run; otherwise FileNotFoundException is
        /// thrown and nothing is executed.
        /// </summary>
        private void CreateGetZtPro()
        {
            // BaseDirectory is the folder the application was loaded from. Each script path
            // appends a backslash-led relative path to it.
            string basePath = AppDomain.CurrentDomain.BaseDirectory;
            if (!File.Exists(basePath + @"\Config\drop.txt") ||
                !File.Exists(basePath + @"\Config\CreateZt.txt") ||
                !File.Exists(basePath + @"\Config\DeleteZt.txt") ||
                !File.Exists(basePath + @"\Config\GetZt.txt"))
            {
                throw new FileNotFoundException("未找到配置文件！");
            }
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                // Each file's whole text is sent as one command, in the fixed order drop,
                // CreateZt, DeleteZt, GetZt, all on the same helper.
                dbHelper.ExecuteNonQuerySQL(File.ReadAllText(basePath + @"\Config\drop.txt"));
                dbHelper.ExecuteNonQuerySQL(File.ReadAllText(basePath + @"\Config\CreateZt.txt"));
                dbHelper.ExecuteNonQuerySQL(File.ReadAllText(basePath + @"\Config\DeleteZt.txt"));
                dbHelper.ExecuteNonQuerySQL(File.ReadAllText(basePath + @"\Config\GetZt.txt"));
            }
        }

        /// <summary>
        /// 查询红蜘蛛账套
        /// </summary>
        /// <returns>账套数量，无结果时为0</returns>
        public int GetGrasPro()
        {
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                // Counts the master..GrasPro rows whose RegType is 1.
                string sql = "select count(1) cnt from master..GrasPro where RegType = 1";
                DataRow dr = dbHelper.ExecuteFirstRowSQL(sql);
                // COUNT yields one row even when nothing matches, so a zero count arrives through
                // that row. The null branch also returns 0.
                if (null != dr)
                    return Convert.ToInt32(dr["cnt"]);
                return 0;
            }
        }
        /// <summary>
        /// 根据账套名获取门市
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataTable GetMen(string dbName)
        {
            // A database name cannot be passed as a parameter in a FROM clause, so it is
            // bracket-quoted in the text and each ] inside it is doubled; for example, a]b becomes
            // [a]]b]. Only MenInfo rows with MenType 3 and Deleted 0 are returned.
            string sql = string.Format(
                  @"SELECT menid,menname 
                            FROM [{0}].dbo.MenInfo 
                            WHERE MenType=3 AND Deleted=0", dbName.Replace("]", "]]"));
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                return dbHelper.ExecuteDataTable(sql);
            }
        }
        /// <summary>
        /// 绑定门市和机器
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="menid"></param>
        /// <param name="menName"></param>
        /// <param name="posName"></param>
        /// <param name="dogno"></param>
        /// <param name="uniqKey"></param>
        /// <returns></returns>
        public int Bingding(string dbName, int menid, string menName, string posName, string dogno, string uniqKey)
        {
            // Applies the same bracket quoting as GetMen, for the two POSINFO statements at the
            // end of the batch.
            string quotedDbName = "[" + dbName.Replace("]", "]]") + "]";
            // The first part upserts the master..GrasPOS row keyed by database name and POS name.
            // For an existing row only value is cleared to an empty string, and its MenID, MENNAME
            // and DogNo are kept. A new row gets all six fields, with uniqKey as value.
            string insertToGrasPos = " IF EXISTS ( SELECT  1 " +
        " FROM  master..GrasPOS " +
        " WHERE DBName = @dbname " +
        " AND POSNAME = @posname ) ";
            insertToGrasPos += "UPDATE  master..GrasPOS SET value = '' " +
            " WHERE  DBName = @dbname " +
            " AND POSNAME = @posname ";
            insertToGrasPos += " ELSE " +
            " INSERT  INTO master..GrasPOS( " +
            " DBName ,MenID ,MENNAME ,POSNAME ,DogNo ,value)" +
            " VALUES(" +
            "@dbname ," +
            "@menid ," +
            "@menname ," +
            "@posname ," +
            "@dogno ," +
            "@uniqkey)";

            // This part runs whichever branch was taken above. It adds a POSINFO row to the
            // account database when none exists for the same menid and posname, so calling
            // Bingding twice leaves one row in each table.
            insertToGrasPos += " IF NOT EXISTS (SELECT  1 FROM    " + quotedDbName +
            @"..POSINFO WHERE   menid = @menid AND posname = @posname ) " +
            " INSERT  INTO " + quotedDbName +
            @"..POSINFO( MENNAME, POSNAME, MenID )" +
            "VALUES(@menname, @posname, @menid )";
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@dbname", dbName);
                dbHelper.AddParameter("@menid", menid);
                dbHelper.AddParameter("@menname", menName);
                dbHelper.AddParameter("@posname", posName);
                dbHelper.AddParameter("@dogno", dogno);
                dbHelper.AddParameter("@uniqkey", uniqKey);
                // All statements share the same six bound parameters and run as one command; the
                // method returns the helper's result for the whole batch.
                return dbHelper.ExecuteNonQuerySQL(insertToGrasPos);
            }
        }
        /// <summary>
        /// 检查机器是否已经绑定
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="posName"></param>
        /// <returns></returns>
        public DataRow CheckPosExsist(string dbName, string posName)
        {
            // Returns the first GrasPOS row for this database and POS name. The other methods in
            // these files test ExecuteFirstRowSQL's result against null to detect no match.
            string sql = "select * from master..GrasPOS where DBName = @dbname and POSNAME = @posname";
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@dbname", dbName);
                dbHelper.AddParameter("@posname", posName);
                return dbHelper.ExecuteFirstRowSQL(sql);
            }
        }
        /// <summary>
        /// 检查这个账套有没有插狗号
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataRow CheckZtExsist(string dbName)
        {
            // Reads only the first master..graspcwzt row for the name. A null result means the
            // name is not listed there.
            string sql = "select * from master..graspcwzt where DBName = @dbname";
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@dbname", dbName);
                return dbHelper.ExecuteFirstRowSQL(sql);
            }
        }
        /// <summary>
        /// 检查是否已经过日结
        /// </summary>
        /// <param name="dbName"></param>
        /// <returns></returns>
        public DataRow CheckOutDate(string dbName)
        {
            // Counts DlyNdxRetail rows in the account database. COUNT gives one row even for an
            // empty table, so the caller receives cnt 0 rather than no row.
            string sql = "SELECT COUNT(1) cnt FROM DlyNdxRetail";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                return dbHelper.ExecuteFirstRowSQL(sql);
            }
        }
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="etypeid">用户名 可输入 编码或者姓名</param>
        /// <param name="password">密码</param>
        /// <param name="savemenid">是否保存本机门市</param>
        /// <returns></returns>
        public DataTable Login(string dbName, string etypeid, string password, string savemenid)
        {
            // Matches the user by full name or by user code. Both comparisons use
            // Chinese_PRC_CS_AI_WS, which is case-sensitive, so "Admin" does not match "admin".
            // The password uses the column's own collation. Employee is joined through the WHERE
            // clause on etypeid. LoginLimit is left-joined, so a user without a limit row still
            // comes back, with loginlimit null.
            string sql = @"select l.etypeid,lm.loginlimit,savemenid from loginuser l left join loginlimit lm on l.etypeid = lm.etypeid," +
                         @"dbo.employee e where l.etypeid = e.etypeid AND (e.efullname = @etypeid collate Chinese_PRC_CS_AI_WS " +
                           "OR e.eusercode = @etypeid collate Chinese_PRC_CS_AI_WS) and password = @password";
            using (GraspDBHelper dbHelper = new GraspDBHelper(dbName))
            {
                dbHelper.AddParameter("@etypeid", etypeid);
                dbHelper.AddParameter("@password", password);
                return dbHelper.ExecuteDataTable(sql);
            }
        }

        public void CreateTokenTable()
        {
            // SignToken is the primary key, so each token can be stored only once. ExpireTime is
            // kept as text rather than as a date type.
            string sql = "IF OBJECT_ID('POSAPiData')" +
                         " IS NULL " +
                         " BEGIN " +
                         " CREATE TABLE master..POSAPiData (SignToken VARCHAR(200) NOT NULL,Etypeid VARCHAR(50),ExpireTime VARCHAR(50)," +
                         "DbName VARCHAR(50), MenID VARCHAR(50),PosName VARCHAR(50),constraint pk_POSAPiData primary key (signtoken)) END";

            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.ExecuteNonQuerySQL(sql);
            }
        }

        public DataRow GetToken(string signToken)
        {
            // Returns the stored row for the token, or no row. ExpireTime comes back as stored
            // text and is not compared with the clock here.
            string sql = " SELECT signtoken,etypeid,expiretime,dbname,menid,posname FROM master..POSAPiData where SignToken = @signtoken";
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@signtoken", signToken);
                return dbHelper.ExecuteFirstRowSQL(sql);
            }
        }
        /// <summary>
        /// Replaces a session token in one batch: it purges expired rows, removes the old token's
        /// row, then inserts a row for signtoken.
        /// </summary>
        public void UpdateToken(string signtoken, string oldSignToken, string etypeid, string expiretime, string dbName, string menID, string posName)
        {
            // The expiry purge compares strings. ExpireTime values must use the same zero-padded
            // yyyy-MM-dd HH:mm:ss form for this comparison to order them by time.
            string sql = "DELETE FROM master..POSAPiData WHERE ExpireTime < '" + System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            // Passing the same value as signtoken and oldSignToken deletes and then re-inserts
            // that row, which refreshes its fields. If signtoken already exists and differs from
            // oldSignToken, the primary key rejects the insert.
            sql += " IF EXISTS(SELECT 1 FROM master..POSAPiData WHERE SignToken = @oldsigntoken) ";
            sql += "    DELETE FROM master..POSAPiData WHERE SignToken = @oldsigntoken ";
            sql += " INSERT INTO master..POSApiData(SignToken,etypeid,ExpireTime,DbName,MenID,PosName) VALUES(";
            sql += "@signtoken,@etypeid,@expiretime,@dbname,@menid,@posname)";
            using (GraspDBHelper dbHelper = new GraspDBHelper())
            {
                dbHelper.AddParameter("@signtoken", signtoken);
                dbHelper.AddParameter("@oldsigntoken", oldSignToken);
                dbHelper.AddParameter("@etypeid", etypeid);
                dbHelper.AddParameter("@expiretime", expiretime);
                dbHelper.AddParameter("@dbname", dbName);
                dbHelper.AddParameter("@menid", menID);
                dbHelper.AddParameter("@posname", posName);
                dbHelper.ExecuteNonQuerySQL(sql);
            }
        }
    }
}
