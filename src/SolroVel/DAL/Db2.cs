/*
 * Wraps one SqlConnection and an optional SqlTransaction for SQL Server, running commands through
 * MSSQL.SqlHelper. The connection string is resolved when an object is built. The static open
 * overloads remember the first non-empty string in connstr, and the constructor remembers its
 * first non-empty one in GlobalConnString; an empty argument falls back to these, and the
 * connection opens at once. Query, scalar and exec calls go through Trans when a transaction is
 * begun and through Conn otherwise. Rows map onto objects by matching column names to property
 * names, ignoring case. insert and update build parameterised statements from alternating
 * name/value arguments and record each statement's text in listSql.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using MSSQL.SqlHelper;
using System.Reflection;
using System.Diagnostics;

namespace SolroVel.DAL
{
    public class Db2 : IDisposable
    {
        //当前yuxi db连接类的连接字符串属性
        public string CurrentConnString { get; set; }
        
        //当前yuxi db连接类连接对象
        public SqlConnection Conn { get; set; }
        //当前yuxi db连接对象transaction事务对象
        public SqlTransaction Trans { get; set; }
        //全局默认yuxi db连接字符串属性
        public static string GlobalConnString { get; set; }
        //私用初始yuxi db连接字符串属性
        static string connstr;

        /// <summary>
        /// Name of the extended property that getColumnDescription reads, joined into its SQL as a
        /// literal.
        /// </summary>
        private const string ExtendedPropertie_Name_MS_Description = "MS_Description";

        //所需层测试的SQL语句缓存列表
        public List<string> listSql = new List<string>();

        /// <summary>
        /// db初始化器
        /// </summary>
        /// <param name="connString"></param>
        public Db2(string connString)
        {
            //如果连接字符串为空，则函数直接返回。


            //注意：
            //GlobalConnString 全局连接字符串只初始化一次
            //connString当前yuxi db连接类连接的连接字符串
            //CurrentConnString   当前yuxi db连接类连接的连接字符串
            if (string.IsNullOrEmpty(GlobalConnString) && string.IsNullOrEmpty(connString)) return;


            //查询链接字符串为空，取全局变量连接字符串
            if (string.IsNullOrEmpty(GlobalConnString))
                GlobalConnString = connString;

            //如果传入的连接字符串为空时，取全局连接字符串
            if (string.IsNullOrEmpty(connString))
                connString = GlobalConnString;



            // Traced: a first Db2("A") with GlobalConnString empty stores A globally and connects
            // with A; a later Db2("") connects with A; a later Db2("B") connects with B but leaves
            // the global at A. When both are empty, the constructor returned earlier and Conn
            // stays null.
            CurrentConnString = connString;  //直接赋值 CurrentConnString 当前对象的连接属性字符串
            if (Conn == null) Conn = new SqlConnection(CurrentConnString);
            // Conn is null on every new object, so a SqlConnection is created and opened here;
            // Open throws on a bad string or an unreachable server, and that exception leaves the
            // constructor.
            if (Conn != null && Conn.State == ConnectionState.Closed) Conn.Open();
        }
        /// <summary>
        /// 直接初始yuxi db的连接
        /// </summary>
        /// <param name="server"></param>
        /// <param name="database"></param>
        /// <param name="userid"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static Db2 open(string server, string database, string userid, string password)
        {
            // Joins the four parts into one connection string and hands it to the single-string
            // open, which may keep it as connstr.
            return open("Server=" + server
                + ";Database=" + database
                + ";User Id=" + userid
                + ";Password=" + password + ";");
        }
        
        /// <summary>
        /// 静态函数--用于直接构建db对象
        /// </summary>
        /// <param name="connString">初始链接字符串</param>
        /// <returns>Db对象</returns>
        public static Db2 open(string connString = "")
        {
            //保证solrovel.db2 这个类中静态连接字符串，只有第一次好是从外部传入的链接字符串来初始化
            if (string.IsNullOrEmpty(connstr))
                connstr = connString;

            //如果链接字符串为空时，使用静态变量的连接字符串初始化
            //当初始静态变量connstr为空时，函数与上一个函数重载一致。
            if (string.IsNullOrEmpty(connString))
                connString = connstr;

            // connstr is set only while it is still empty. After the first non-empty call, later
            // arguments open their own objects but never replace it; only init changes it
            // afterwards.
            return new Db2(connString);
        }

        /// <summary>
        /// 不判断是否重复连接，直接new 连接生成一个yuxi db2 对象
        /// </summary>
        /// <param name="connString">初始连接字符</param>
        /// <returns>alnevia Db对象</returns>
        public static Db2 openNewConn(string connString = "")
        {
            // Skips connstr entirely: an empty argument falls back only to GlobalConnString inside
            // the constructor.
            return new Db2(connString);
        }

        public static void init(string connString)
        {
            // Overwrites connstr unconditionally, unlike open; GlobalConnString is left as it was.
            connstr = connString;
        }

        /// <summary>
        /// alnevia Db连接测试方法
        /// </summary>
        /// <returns></returns>
        public static bool checkConnection()
        {
            try
            {
                // open("") resolves through connstr and then GlobalConnString. Any exception while
                // opening yields false, and using closes the test connection.
                using (Db2 db = open(""))
                {
                    return db.isOpen();
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 判断当前的yuxi db连接是否处理打开的状态
        /// </summary>
        /// <returns>
        /// </returns>
        public bool isOpen()
        {
            return Conn != null && Conn.State == ConnectionState.Open;
        }

        /// <summary>
        /// 开启事务
        /// </summary>
        public void beginTransaction()
        {
            // Conn must already be open. Until commit or rollback clears Trans, every query,
            // scalar and exec call runs inside this ReadCommitted transaction.
            Trans = Conn.BeginTransaction(IsolationLevel.ReadCommitted, "tran1");
        }
        /// <summary>
        /// 提交事务
        /// </summary>
        public void commit()
        {
            if (Trans != null && Conn != null && isOpen())
            {
                Trans.Commit();
            }
            // Trans is cleared even when nothing was committed because the connection had closed;
            // later calls then run outside any transaction.
            Trans = null;
        }
        /// <summary>
        /// 回滚事务
        /// </summary>
        public void rollback()
        {
            if (Trans != null && Conn != null && isOpen())
            {
                Trans.Rollback();
            }
            // Same clearing as commit: after this call, commands go straight to Conn again.
            Trans = null;
        }
        /// <summary>
        /// 释放连接，使数据库连接处于关闭状态
        /// </summary>
        public void close()
        {
            // Only closes; Conn and Trans keep their references, and since Open is only called in
            // the constructor, this object stays closed.
            if (Conn != null && Conn.State == ConnectionState.Open) Conn.Close();
        }

        /// <summary>
        /// 执行数据库查询语句，并返回查询的表对象
        /// </summary>
        /// <param name="sql">sql查询语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns>条件查询结果表对象</returns>
        public DataTable query(object sql, params SqlParameter[] commandParameters)
        {
            // sql can be any object whose ToString gives the statement, such as a StringBuilder.
            // Trans is passed while set because SqlClient rejects a command on a connection with a
            // pending transaction unless the command carries it.
            if (Trans != null)
                return SqlHelper.ExecuteDataTable(Trans, CommandType.Text, sql.ToString(), commandParameters);
            return SqlHelper.ExecuteDataTable(Conn, CommandType.Text, sql.ToString(), commandParameters);
        }

        /// <summary>
        /// 通过查询语句返回List集合对象。结果来源于DataTable对象转对像地集合列表List<T>类型
        /// </summary>
        /// <typeparam name="T"></typeparam>结果类型泛型对象
        /// <param name="sql">sql查询语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns>返回list对象</returns>
        public List<T> query<T>(object sql, params SqlParameter[] commandParameters)
        {
            DataTable dt = query(sql, commandParameters);
            // A null or empty table gives an empty list, never null.
            return TableToList<T>(dt);
        }

        /// <summary>
        /// 执行则数据库的查询语句，返回DataSet对象
        /// </summary>
        /// <param name="sql">sql查询语句</param>
        /// <returns>DataSet对象</returns>
        public DataSet queryDataset(object sql)
        {
            if (Trans != null)
                return SqlHelper.ExecuteDataset(Trans, CommandType.Text, sql.ToString());
            return SqlHelper.ExecuteDataset(Conn, CommandType.Text, sql.ToString());
        }

        /// <summary>
        /// 执行查询语句返回结果数据的第一条数据，DataRow类型结果。
        /// </summary>
        /// <param name="sql">sql查询语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns>DataRow 类型结果对象第一条数据</returns>
        public DataRow querydRow(object sql, params SqlParameter[] commandParameters)
        {
            DataTable dt = query(sql, commandParameters);
            // Returns null when the query yields no rows; querydRow<T> then gives default(T).
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }
            return null;
        }


        /// <summary>
        /// 查询语句，结果返回数据库第一行数据（DataRow）对应的泛型类型结果
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="sql"></param>
        /// <param name="commandParameters"></param>
        /// <returns></returns>
        public T querydRow<T>(object sql, params SqlParameter[] commandParameters)
        {
            DataRow row = querydRow(sql, commandParameters);
            // With no row, a class T yields null; otherwise a new T with the matching columns
            // copied in.
            return RowToModel<T>(row);
        }

        /// <summary>
        /// 查询返回第一条数据结果，查询结果数据是DataRow行，根据行数据构建的字符串，int，long类型结果字段
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commandParameters"></param>
        /// <returns></returns>
        public string scalarStr(object sql, params SqlParameter[] commandParameters)
        {
            // Convert.ToString turns a null or DBNull result into an empty string, so a missing
            // value and a real empty string look the same.
            object r = scalar(sql, commandParameters);
            try
            {
                return Convert.ToString(r);
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 查询返回第一条数据结果，查询结果数据是DataRow行，根据行数据构建的字符串，int，long类型结果字段
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commandParameters"></param>
        /// <returns></returns>
        public long scalarLong(object sql, params SqlParameter[] commandParameters)
        {
            object r = scalar(sql, commandParameters);
            try
            {
                // A null result converts to 0. DBNull or non-numeric text throws, is caught and
                // also gives 0, so 0 cannot be told apart from a real zero.
                return Convert.ToInt64(r);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// 查询返回第一条数据结果，查询结果数据是DataRow行，根据行数据构建的字符串，int，long类型结果字段
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commandParameters"></param>
        /// <returns></returns>
        public int scalarInt(object sql, params SqlParameter[] commandParameters)
        {
            object r = scalar(sql, commandParameters);
            try
            {
                // Like scalarLong but 32-bit: a value such as 3000000000 overflows Int32, the
                // exception is caught and 0 is returned.
                return Convert.ToInt32(r);
            }
            catch
            {
                return 0;
            }
        }


        /// <summary>
        /// 查询则数据库文本语句，查询返回结果对象
        /// </summary>
        /// <param name="sql">sql查询语句</param>
        /// <param name="commandParameters">参数</param>
        /// <returns></returns>
        public object scalar(object sql, params SqlParameter[] commandParameters)
        {
            // Returns whatever SqlHelper.ExecuteScalar gives; the typed wrappers above deal with
            // null and DBNull.
            if (Trans != null)
                return SqlHelper.ExecuteScalar(Trans, CommandType.Text, sql.ToString(), commandParameters);
            return SqlHelper.ExecuteScalar(Conn, CommandType.Text, sql.ToString(), commandParameters);
        }


        /// <summary>
        /// 封装执行insert ,update, delete语句。
        /// insert语句：没有结果变量返回，注意：如果是要返回主键，指应将SQL语句修改后再执行。
        /// update语句，delete语句：返回影响的数据行数
        /// 参数说明：sql--SQL语句字符串对象
        /// commandParameters---查询参数变量数组
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commandParameters"></param>
        /// <returns></returns>
        public int exec(object sql, params SqlParameter[] commandParameters)
        {
            if (Trans != null)
                return SqlHelper.ExecuteNonQuery(Trans, CommandType.Text, sql.ToString(), commandParameters);
            // Returns the count from SqlHelper.ExecuteNonQuery, routed through Trans while one is
            // open, as in query.
            return SqlHelper.ExecuteNonQuery(Conn, CommandType.Text, sql.ToString(), commandParameters);
        }
        
        /// <summary>
        /// 旧的执行sql语句
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="commandParameters"></param>
        /// <returns></returns>
        public int exec2(object sql, params SqlParameter[] commandParameters)
        {
            // Unlike exec, never passes Trans; the command runs on Conn alone, and the given
            // SqlParameter objects are attached to this command's collection.
            SqlCommand sqlComm = new SqlCommand(sql.ToString(), Conn);
            sqlComm.CommandType = CommandType.Text;
            sqlComm.Parameters.AddRange(commandParameters);
            return sqlComm.ExecuteNonQuery();
        }

        /// <summary>
        /// 删除数据库表
        /// </summary>
        /// <param name="table"></param>
        public void dropTable(string table)
        {
            try
            {
                // Every error, including a missing table, is swallowed, so callers cannot tell
                // whether anything was dropped.
                exec("drop table " + table);
            }
            catch
            {

            }
        }


        /// <summary>
        /// 数据表转实体类对象列表返回
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <returns></returns>
        public List<T> TableToList<T>(DataTable table)
        {
            List<T> ret = new List<T>();
            if (table == null || table.Rows.Count == 0) return ret;

            foreach (DataRow row in table.Rows)
            {
                ret.Add(RowToModel<T>(row));
            }

            return ret;
        }
        /// <summary>
        /// 数据集行转实体类对象返回
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="row"></param>
        /// <returns></returns>
        public T RowToModel<T>(DataRow row)
        {
            T newObj = default(T);
            // A null row returns default(T) without creating an instance.
            if (row == null) return newObj;
            PropertyInfo[] propertys = null;
            string fieldName = string.Empty;
            // T needs a public parameterless constructor, or Activator throws here and the
            // exception leaves this method.
            newObj = Activator.CreateInstance<T>();
            propertys = newObj.GetType().GetProperties();

            // Keys are upper-cased column names mapped to the real ones; if two columns differ
            // only by case, the first is kept and the second ignored.
            Dictionary<string, string> columns = new Dictionary<string, string>();
            foreach (DataColumn col in row.Table.Columns)
            {
                string f = col.ColumnName.ToUpper();
                if (columns.ContainsKey(f)) continue;
                columns.Add(f, col.ColumnName);
            }

            foreach (PropertyInfo p in propertys)
            {
                // Matching ignores case: a property GxId picks up a column GXID or gxid.
                // Properties without a column keep the values their constructor set.
                fieldName = p.Name.ToUpper();
                if (columns.ContainsKey(fieldName))
                {
                    string key = columns[fieldName];
                    object obj = row[key];
                    // A null reaching a non-nullable value property makes SetValue throw; that
                    // exception is caught and the property keeps its default.
                    if (obj.GetType() == typeof(System.DBNull))
                    {
                        obj = null;
                    }
                    try
                    {

                        if (obj != null)
                        {
                            // A value not of the property's type is converted to it, such as a byte
                            // column (SQL tinyint) 1 onto a bool property as true, or a decimal
                            // column onto a double property.
                            if (!p.PropertyType.IsInstanceOfType(obj))
                                obj = Convert.ChangeType(obj, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
                        }

                        // Failures are caught per property, such as the text abc going to an int
                        // property, so one bad column never stops the others being copied.
                        p.SetValue(newObj, obj, null);
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine(ex);
                    }
                }
            }
            return newObj;
        }

        /// <summary>
        /// 封装执行insert语句，参数对象数据（带字段1，值1，字段2，值2 与表的字段对应的值）至少2个参数。
        /// </summary>
        /// <param name="table"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int insert(string table, params object[] parameters)
        {
            // Arguments alternate name, value: ("Name","x","Age",3) has 4 items. An odd count or
            // none throws before any SQL is built.
            if (parameters == null || parameters.Length == 0 || parameters.Length % 2 != 0)
                throw new Exception("参数错误2");

            StringBuilder field = new StringBuilder();
            StringBuilder sqlp = new StringBuilder();
            //sqlp string parameter字符串参数，如sql声明使用的@参数1，@参数2，@参数3..
            //field string 带别名的字段 变量。

            int i = 1;

            List<SqlParameter> ListSqlParameter = new List<SqlParameter>();




            // Traced with ("Name","x","Age",3): i=1 adds parameter Name and field ",Name"; i=2
            // sets its value and appends ",@Name"; i=3 and i=4 do the same for Age.
            foreach (var o in parameters)
            {
                if (i % 2 != 0)  // i为奇数的时候 传入对象的参数值o是带有字段的别名属性对象。
                {
                    ListSqlParameter.Add(new SqlParameter());  // 将字段别名先放入SqlParamter里面。
                    ListSqlParameter.Last().ParameterName = o.ToString(); //o就是带字段的别名属性对象。
                    field.Append("," + ListSqlParameter.Last().ParameterName); //修改field里面存入字段名。
                }
                else
                {
                    //i为双数时候，传入对象的参数值为。
                    //将SqlParameter里面的值。
                    ListSqlParameter.Last().Value = o;
                    sqlp.Append(",@" + ListSqlParameter.Last().ParameterName);
                }
                i++;
            }

            // Dropping the leading commas gives Name,Age and @Name,@Age, so the statement reads
            // INSERT INTO [T](Name,Age) values(@Name,@Age).
            field.Remove(0, 1);
            sqlp.Remove(0, 1);

            string sql = string.Format("INSERT INTO [{0}]({1}) values({2})",
                table, field, sqlp);

            try
            {
                // The text is recorded before running, so getLastSql shows it even when exec
                // throws. Values are assigned as given rather than through sqlParam, so a null
                // stays null and is not turned into DBNull.
                listSql.Add(sql);
                return exec(sql, ListSqlParameter.ToArray());
            }
            catch (Exception ex)
            {
                // The message goes to debug output before the exception is passed on to the
                // caller.
                Debug.WriteLine(ex.Message);
                throw ex;
            }
        }


        /// <summary>
        /// 数据表的更新主用函数
        /// </summary>
        /// <param name="table"></param>
        /// <param name="where"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public int update(string table, string where, params object[] parameters)
        {

            // A blank where throws, so this method never runs without a condition. The text is
            // inserted as written, and any @names it uses must be among the name/value pairs,
            // since only those are sent.
            if (string.IsNullOrWhiteSpace(where))
                throw new Exception("参数错误1");
            if (parameters == null || parameters.Length == 0 || parameters.Length % 2 != 0)
                throw new Exception("参数错误2");

            StringBuilder sqlp = new StringBuilder();
            int i = 1;
            List<SqlParameter> ListSqlParameter = new List<SqlParameter>();

            foreach (var o in parameters)
            {
                if (i % 2 != 0)  // i为奇数的时候 传入对象的参数值o是带有字段的别名属性对象。
                {
                    ListSqlParameter.Add(new SqlParameter()); // 将字段别名先放入SqlParamter里面。
                    var s = o.ToString();
                    ListSqlParameter.Last().ParameterName = s; //o就是带字段的别名属性对象
                    // ("Name","x") yields Name=@Name, so the column and its parameter share one
                    // name.
                    sqlp.Append("," + s + "=@" + s);//修改field里面存入字段名。
                }
                else
                {
                    //i为双数时候，传入对象的参数值为。
                    //将SqlParameter里面的值。
                    ListSqlParameter.Last().Value = o;
                }
                i++;
            }

            sqlp.Remove(0, 1);

            // For example: Update [T] set Name=@Name,Age=@Age where Id=5.
            string sql = string.Format("Update [{0}] set {1} where {2}", table, sqlp, where);

            listSql.Add(sql);
            return exec(sql, ListSqlParameter.ToArray());
        }

        /// <summary>
        /// 判断数据表table是否存在
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public bool existsTable(string table)
        {
            // OBJECT_ID resolves the name in the current database; an unknown name gives NULL, a
            // count of 0 and false.
            var sql = "select count(1) from sys.tables where object_id=OBJECT_ID(@table)";
            listSql.Add(sql);
            return scalarInt(sql, sqlParam("@table", table)) > 0;
        }
        /// <summary>
        /// 判断数据表是否存在特定的字段字段
        /// </summary>
        /// <param name="table"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public bool existsColumn(string table, string col)
        {
            // Both the table and the column name must match; an unknown table gives a count of 0.
            var sql = "select count(1) from sys.columns where object_id=OBJECT_ID(@table) and name=@col";
            listSql.Add(sql);
            return scalarInt(sql, sqlParam("@table", table), sqlParam("@col", col)) > 0;
        }


        /// <summary>
        /// 判断数据库中是否存在sql存储过程
        /// </summary>
        /// <param name="p"></param>
        /// <returns></returns>
        public bool existsProcedure(string p)
        {
            // Matches type P rows by bare name, without a schema.
            var sql = @"select count(1) from dbo.sysobjects where TYPE='P' and name=@p";
            listSql.Add(sql);
            return scalarInt(sql, sqlParam("@p", p)) > 0;

        }

        /// <summary>
        /// 获取数据库表中字段的扩展属性
        /// </summary>
        /// <param name="table"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        public string getColumnDescription(string table, string col)
        {
            // Finds the column's id in that table, then its MS_Description property; no match
            // gives null, which scalarStr returns as an empty string.
            string sql = @"select top 1 value from sys.extended_properties where minor_id in (
select top 1 column_id from sys.columns where object_id=major_id and name=@col
) and major_id=Object_ID(@table) and name='" + ExtendedPropertie_Name_MS_Description + "'";

            return scalarStr(sql, sqlParam("@col", col), sqlParam("@table", table));
        }

        /// <summary>
        /// 获取数据库表试图或者存储过程内置参数最小标签中定义的参数
        /// </summary>
        /// <param name="table">视图名称</param>
        /// <param name="name">属性名</param>
        /// <returns></returns>
        public string getExtendedPropertie(string table, string name)
        {
            // minor_id 0 selects a property on the table, view or procedure itself rather than on
            // one of its columns.
            string sql = @"select top 1 value from sys.extended_properties where minor_id ='0' 
and major_id=Object_ID(@table) and name=@name";

            return scalarStr(sql, sqlParam("@table", table), sqlParam("@name", name));
        }

        /// <summary>
        /// 给数据中extended扩展属性表赋值
        /// </summary>
        /// <param name="table"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void setExtendedPropertie(string table, string name, string value)
        {
            try
            {
                // The old property is dropped first, and any failure is ignored, including one
                // where the property does not exist yet; this lets the add below run without
                // clashing with an existing one. Both calls target schema dbo at TABLE level.
                exec(@"EXEC sys.sp_dropextendedproperty  @name=@name,@level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=@table",
                    sqlParam("@name", name), sqlParam("@table", table));
            }
            catch
            {

            }
            exec(@"EXEC sys.sp_addextendedproperty @name=@name, @value=@value , @level0type=N'SCHEMA',@level0name=N'dbo', @level1type=N'TABLE',@level1name=@table",
                sqlParam("@name", name), sqlParam("@value", value), sqlParam("@table", table));
        }

        /// <summary>
        /// 获取数据表的版本扩展属性
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        public string getTableVersion(string table)
        {
            return getExtendedPropertie(table, "Version");
        }


        public void setTableVersion(string table, string value)
        {
            // Stored as the Version extended property, read back by getTableVersion.
            setExtendedPropertie(table, "Version", value);
        }



        public SqlParameter getParam(string name, object value)
        {
            // Unlike sqlParam, passes the value as given, so a null is not replaced by DBNull.
            return new SqlParameter(name, value);
        }

        private static SqlParameter sqlParam(string name, object value)
        {
            // null becomes DBNull.Value so the parameter is sent as SQL NULL.
            return new SqlParameter(name, value ?? DBNull.Value);
        }

        /// <summary>
        /// 获取sql语句缓存中的最后一次记录的sql语句
        /// 缓存超过20条时，先移除最早的10条
        /// </summary>
        /// <returns></returns>
        public string getLastSql()
        {
            // Trimming happens only here: with 21 entries the first 10 go and 11 remain. listSql
            // grows without limit between calls, and the newest entry is returned either way.
            if (listSql.Count == 0) return "";
            if (listSql.Count > 20)
            {
                listSql.RemoveRange(0, 10);
            }

            return listSql.LastOrDefault();
        }


        public void Dispose()
        {
            // Only calls close; Trans is not cleared and the connection object is kept.
            close();
        }
    }
}
