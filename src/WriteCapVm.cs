/*
 * Holds one pick's CapId, count and length for writing to the PLC. ToString gives the text stored
 * in CurCapData, and VaildSuccess checks the values before BBmCapHandle writes them.
 */
using Com.Welrivex.Db;
using System;
using System.Linq;
using System.Text;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 需要写如PLC的抓取
    /// </summary>
    public class WriteCapVm
    {

        public short CapId { get; set; }


        public short Count { get; set; }


        public float Length { get; set; }



        public int State { get; set; }



        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"抓取ID：{CapId} \r\n");
            sb.Append($"抓取次数：{Count} 次\r\n");
            sb.Append($"抓取长度：{Length} mm");
            return sb.ToString();
        }

        public bool VaildSuccess(out string msg)
        {
            // Checks run in order and stop at the first failure: CapId and Count must be positive
            // and Length at least RemainBmmMinLength. For example, CapId 3 with a Length below
            // that limit fails on length.
            if (this.CapId <= 0)
            {
                msg = $"写PLC抓取CapID数据有误，CapId:{this.CapId}";
                return false;
            }
            if (this.Length < SysParam.RemainBmmMinLength)
            {
                msg = $"写PLC抓取长度数据有误，Length:{this.Length}";
                return false;
            }
            if (this.Count <= 0)
            {
                msg = $"写PLC抓取次数数据有误，Count:{this.Count}";
                return false;
            }

            msg = string.Empty;
            return true;
        }
    }
}
