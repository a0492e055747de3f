/*
 * Dapper repository that takes the table name as a parameter, so one class serves both feed
 * tables, and both map rows to BBmOp. Each method opens its own connection through DbManager.Open
 * and disposes it when done. The last state passed to the constructor decides which rows count as
 * unfinished. The update and insert methods return true only when the affected row count equals
 * the input count.
 */
using System.Collections.Generic;
using System.Linq;
using Dapper;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 送料数据仓储，底玻（BBmOp）与面玻（TBmOp）两张表共用
    /// </summary>
    public class BmOpRepo
    {
        /// <summary>
        /// Inserted straight into the SQL text. In DbManager it is set only to BBmOp or TBmOp.
        /// </summary>
        private readonly string _table;
        private readonly int _lastState;

        public BmOpRepo(string table, EmDbState lastState)
        {
            _table = table;
            _lastState = (int)lastState;
        }

        /// <summary>
        /// 按 Id 排序
        /// </summary>
        public List<BBmOp> GetByState(int state)
        {
            using var conn = DbManager.Open();
            return conn.Query<BBmOp>($"SELECT * FROM {_table} WHERE State = @state ORDER BY Id", new { state }).ToList();
        }

        public List<BBmOp> GetListByCapId(int capId)
        {
            using var conn = DbManager.Open();
            return conn.Query<BBmOp>($"SELECT * FROM {_table} WHERE CapId = @capId ORDER BY Id", new { capId }).ToList();
        }

        public bool UpdateStateByIds(List<long> ids, int state)
        {
            using var conn = DbManager.Open();
            // Dapper expands the list into an IN clause. A repeated id, or an id with no row,
            // makes the count differ, so the method can return false even though some rows
            // changed.
            return conn.Execute($"UPDATE {_table} SET State = @state WHERE Id IN @ids", new { state, ids }) == ids.Count;
        }

        public bool UpdateStateById(long id, int state)
        {
            return UpdateStateByIds(new List<long> { id }, state);
        }

        /// <summary>
        /// 未到本表最后状态的行数
        /// </summary>
        public int GetNotFinishCount()
        {
            using var conn = DbManager.Open();
            // Relies on EmDbState values rising along the workflow: any state below the table's
            // last state counts as unfinished.
            return conn.ExecuteScalar<int>($"SELECT COUNT(*) FROM {_table} WHERE State < @lastState", new { lastState = _lastState });
        }

        public int GetMaxSerialNo()
        {
            return GetMax("SerialNo");
        }

        public int GetMaxSlId()
        {
            return GetMax("SlId");
        }

        public int GetMaxCapId()
        {
            return GetMax("CapId");
        }

        /// <summary>
        /// 在一个事务中插入，CreateTime 由数据库填写
        /// </summary>
        public bool AddList(IReadOnlyCollection<BBmOp> list)
        {
            using var conn = DbManager.Open();
            using var tran = conn.BeginTransaction();
            // Dapper runs the statement once per element and adds up the affected rows. Id and
            // CreateTime are not in the column list.
            var count = conn.Execute($"INSERT INTO {_table} (BatchId, SerialNo, CapId, CapCount, SlId, SlLength, CompentLength, CutLength, LostFlag, State) " +
                "VALUES (@BatchId, @SerialNo, @CapId, @CapCount, @SlId, @SlLength, @CompentLength, @CutLength, @LostFlag, @State)", list, tran);
            // The commit happens before the count check, so a false result still leaves the
            // inserted rows in place.
            tran.Commit();
            return count == list.Count;
        }

        private int GetMax(string column)
        {
            using var conn = DbManager.Open();
            // COALESCE makes an empty table give 0 instead of null.
            return conn.ExecuteScalar<int>($"SELECT COALESCE(MAX({column}), 0) FROM {_table}");
        }
    }
}
