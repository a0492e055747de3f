/*
 * Static entry point holding one repository per table and the connection string. Init must run
 * before any Open call, because Open builds a new connection from that string every time.
 */
using System;
using System.IO;
using MySqlConnector;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 数据库入口：各表的仓储，所有机位共用一个 MariaDB 数据库
    /// </summary>
    public static class DbManager
    {
        private static string _connectionString;

        /// <summary>
        /// 底玻送料数据，最后状态为抓取完成
        /// </summary>
        public static BmOpRepo BBmOp { get; } = new BmOpRepo("BBmOp", EmDbState.Cfinish);

        /// <summary>
        /// 面玻送料数据，面玻不抓取，最后状态为送料完成
        /// </summary>
        public static BmOpRepo TBmOp { get; } = new BmOpRepo("TBmOp", EmDbState.Sfinish);

        public static MainOpRepo MainOp { get; } = new MainOpRepo();

        public static BatchRepo Batch { get; } = new BatchRepo();

        /// <summary>
        /// 记下连接字符串，并执行 schema.sql 建表
        /// </summary>
        public static void Init(string connectionString)
        {
            _connectionString = connectionString;
            using var conn = Open();
            // The whole schema.sql from the program folder runs as one command on every Init.
            using var cmd = new MySqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")), conn);
            cmd.ExecuteNonQuery();
        }

        public static MySqlConnection Open()
        {
            var conn = new MySqlConnection(_connectionString);
            conn.Open();
            return conn;
        }
    }
}
