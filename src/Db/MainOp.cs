/*
 * One row of the MainOp table. MainOpRepo.AddList inserts it with CreateTime supplied by the
 * caller.
 */
using System;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 主线成型板记录，一行一块板
    /// </summary>
    public class MainOp
    {
        public long Id { get; set; }

        public int SerialNo { get; set; }

        public int BatchId { get; set; }

        public int State { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
