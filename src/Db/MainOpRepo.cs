/*
 * Dapper queries on the MainOp table, each opening and disposing its own connection through
 * DbManager.Open. Rows are found by serial number or by state, in Id order, and inserted within
 * one transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 主线成型板记录仓储
    /// </summary>
    public class MainOpRepo
    {
        public List<MainOp> GetBySerialNo(int serialNo)
        {
            using var conn = DbManager.Open();
            return conn.Query<MainOp>("SELECT * FROM MainOp WHERE SerialNo = @serialNo ORDER BY Id", new { serialNo }).ToList();
        }

        /// <summary>
        /// 最新一条记录（按 Id）的序号，没有记录时为 0
        /// </summary>
        public int GetTopSerialNo()
        {
            using var conn = DbManager.Open();
            // Picks the row with the highest Id, not the highest SerialNo.
            return conn.ExecuteScalar<int?>("SELECT SerialNo FROM MainOp ORDER BY Id DESC LIMIT 1") ?? 0;
        }

        public bool AddList(List<MainOp> list)
        {
            using var conn = DbManager.Open();
            using var tran = conn.BeginTransaction();
            // Unlike BmOpRepo, CreateTime is part of the insert, so each item must carry its own
            // time.
            var count = conn.Execute("INSERT INTO MainOp (SerialNo, BatchId, State, CreateTime) VALUES (@SerialNo, @BatchId, @State, @CreateTime)", list, tran);
            tran.Commit();
            return count == list.Count;
        }

        public List<MainOp> GetByState(int state)
        {
            using var conn = DbManager.Open();
            return conn.Query<MainOp>("SELECT * FROM MainOp WHERE State = @state ORDER BY Id", new { state }).ToList();
        }

        public bool UpdateStateById(long id, int state)
        {
            using var conn = DbManager.Open();
            // True when at least one row matched the id; BmOpRepo instead compares exact counts.
            return conn.Execute("UPDATE MainOp SET State = @state WHERE Id = @id", new { state, id }) > 0;
        }
    }
}
