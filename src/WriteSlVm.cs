/*
 * Holds one feed row as sent to the PLC, built from a database row by CreateByDb. It adds derived
 * cut, board-length and scrap flags, a multi-line ToString for display, and VaildSuccess checks
 * that run before writing.
 */
using Com.Welrivex.Db;
using System;
using System.Linq;
using System.Text;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 需要写如PLC的送料
    /// </summary>
    public class WriteSlVm
    {
        public long Id { get; set; }

        public short SlId { get; set; }

        public int Length { get; set; }

        public int CompentLength { get; set; }

        public int CutLength { get; set; }

        /// <summary>
        /// 送料丢弃标志
        /// </summary>
        public bool LostFlag { get; set; }

        /// <summary>
        /// A piece is cut when CutLength is positive, and the board length is the piece plus the
        /// cut: for example, 1200 + 300 = 1500 mm.
        /// </summary>
        public bool CutFlag { get { return CutLength > 0; } }
        public float CurBmLength { get { return Length + CutLength; } }

        /// <summary>
        /// 废料超长标志，
        /// </summary>
        public bool LostSuperFlag
        {
            get
            {
                // Scrap counts as over-long only when the piece is discarded and its CutLength
                // exceeds SysParam.BBmLostSuperLength.
                if (!LostFlag)
                {
                    return false;
                }              
                return CutLength > SysParam.BBmLostSuperLength;
            }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public int State { get; set; }

        public DateTime CreateTime { get; set; }


        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"送料ID：{SlId} \r\n");
            sb.Append($"组合长度：{CompentLength} mm \r\n");
            sb.Append($"送料长度：{Length} mm \r\n");

            var cutFlag = CutFlag ? "裁剪" : "不裁剪";
            sb.Append($"裁剪标志：{cutFlag} \r\n");
            var lostFlag = LostFlag ? "丢弃" : "不丢弃";
            sb.Append($"丢弃标志：{lostFlag} \r\n");
            var isSuperFlag = LostSuperFlag ? "超长" : "不超长";
            sb.Append($"废料超长：{isSuperFlag} \r\n");
            sb.Append($"原板长度：{CurBmLength} mm \r\n");
            // The remaining length shown here is CutLength.
            sb.Append($"剩余长度：{CutLength} mm \r\n");
            return sb.ToString();
        }

        public bool VaildSuccess(out string msg)
        {
            // SlId must be positive, and both Length and CompentLength must be at least
            // RemainBmmMinLength; the first failing check sets msg.
            if (this.SlId <= 0)
            {
                msg = $"写PLC送料ID数据有误，slId:{this.SlId}";
                return false;
            }
            if (this.Length < SysParam.RemainBmmMinLength)
            {
                msg = $"写PLC送料长度数据有误，Length:{this.Length}";
                return false;
            }
            if (this.CompentLength < SysParam.RemainBmmMinLength)
            {
                msg = $"写PLC送料组合长度数据有误，CompentLength:{this.CompentLength}";
                return false;
            }

            msg = string.Empty;
            return true;
        }

        public static WriteSlVm CreateByDb(BBmOp op)
        {
            // Convert.ToInt16 throws OverflowException for an SlId above 32767.
            return new WriteSlVm
            {
                Id = op.Id,
                SlId = Convert.ToInt16(op.SlId),
                Length = op.SlLength,
                CompentLength = op.CompentLength,
                CutLength = op.CutLength,
                LostFlag = op.IsLost,
                State = op.State,
                CreateTime = op.CreateTime
            };
        }
    }
}
