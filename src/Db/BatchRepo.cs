using Dapper;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 订单批次仓储，批次由订单系统写入
    /// </summary>
    public class BatchRepo
    {
        /// <summary>
        /// 最新的批次（按 Id），不论状态；没有时为 null
        /// </summary>
        public Batch GetByCur()
        {
            using var conn = DbManager.Open();
            return conn.QueryFirstOrDefault<Batch>("SELECT * FROM Batch ORDER BY Id DESC LIMIT 1");
        }
    }
}
