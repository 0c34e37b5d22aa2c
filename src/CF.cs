/*
 * Wraps one SqlConnection made from the ConnStr connection string and runs raw SQL text on it.
 * YX_sql opens the connection on demand and hands out readers that also close the connection when
 * they are closed. SQLHelper opens, runs a scalar or non-query command and closes in finally, so
 * its connection is shut again after each call.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace CF
{
    /// <summary>
    /// 数据库连接（web.config 的 ConnStr）
    /// </summary>
    public class YX_sql
    {
        /// <summary>
        /// The connection string is read at construction, so a missing ConnStr entry throws
        /// NullReferenceException here.
        /// </summary>
        public SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["ConnStr"].ConnectionString);

        public void Open()
        {
            if (con.State == ConnectionState.Closed)
                con.Open();
        }

        public void Close()
        {
            con.Close();
        }

        /// <summary>
        /// 执行查询，关闭读取器时关闭连接
        /// </summary>
        public SqlDataReader Re_dr(string sql)
        {
            Open();
            return new SqlCommand(sql, con).ExecuteReader(CommandBehavior.CloseConnection);
        }
    }
}

namespace CF.DataBase
{
    public class SQLHelper
    {
        YX_sql exsql = new YX_sql();

        public object ExecScalar(string sql)
        {
            exsql.Open();
            try { return new SqlCommand(sql, exsql.con).ExecuteScalar(); }
            finally { exsql.Close(); }
        }

        public int ExecSQL(string sql)
        {
            exsql.Open();
            try { return new SqlCommand(sql, exsql.con).ExecuteNonQuery(); }
            finally { exsql.Close(); }
        }

        public DataSet GetDataSet(string sql)
        {
            DataSet ds = new DataSet();
            // Fill opens a closed connection by itself and closes it again afterwards.
            new SqlDataAdapter(sql, exsql.con).Fill(ds);
            return ds;
        }
    }
}
