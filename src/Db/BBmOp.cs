/*
 * One feed row of the bottom-glass or face-glass feed table, mapped by BmOpRepo through matching
 * column names.
 */
using System;

namespace Com.Welrivex.Db
{
    /// <summary>
    /// 底玻镁板送料数据，一行一次送料
    /// </summary>
    public class BBmOp
    {
        public long Id { get; set; }

        public int BatchId { get; set; }

        public int SerialNo { get; set; }

        public int CapId { get; set; }

        public int CapCount { get; set; }

        public int SlId { get; set; }

        public int SlLength { get; set; }

        public int CompentLength { get; set; }

        public int CutLength { get; set; }

        public int LostFlag { get; set; }

        /// <summary>
        /// Holds an EmDbState value as an int, and the repositories compare it by number.
        /// </summary>
        public int State { get; set; }

        /// <summary>
        /// 插入时由数据库填写
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// LostFlag is stored as an int, and only the value 1 counts as lost.
        /// </summary>
        public bool IsLost { get { return LostFlag == 1; } }
    }
}
