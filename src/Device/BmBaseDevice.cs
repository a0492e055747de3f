/*
 * One board machine, built from its name. Parameter tags live in NAME_PARAM, the feed part in
 * NAME_SL and, when requested, the pick part in NAME_CAP. SetCmParam writes the board size from
 * SysParam, and IsCanStartTask compares the PLC values against it.
 */
using Com.Welrivex.Db;

namespace Com.Welrivex.Device
{
    /// <summary>
    /// 镁板设备：送料、抓取（仅底玻）和原板参数，参数节点在 "设备_PARAM" 数据块
    /// </summary>
    public class BmBaseDevice : PlcEntity
    {
        public BmBaseDevice(string name, bool haveCap) : base(name + "_PARAM")
        {
            SL = new BBmSlEntity(name + "_SL");
            if (haveCap)
            {
                Cap = new BBmCapEntity(name + "_CAP");
            }
        }

        public BBmSlEntity SL { get; }

        /// <summary>
        /// 抓取，面玻为 null
        /// </summary>
        public BBmCapEntity Cap { get; }

        public int TotalProductQty { get; set; }

        public int ProdProductQty { get; set; }

        /// <summary>
        /// PLC 的原板长宽高参数与 SysParam 一致时才可开始任务
        /// </summary>
        public bool IsCanStartTask()
        {
            // Float reads are compared with ints by exact equality, so 2500.0 matches 2500, but
            // any fractional difference blocks the start.
            return Read<float>("BmLength") == SysParam.BBmLength
                && Read<float>("BmWidth") == SysParam.BBmWidth
                && Read<float>("BmHeight") == SysParam.BBmHeight;
        }

        public void SetCmParam()
        {
            Write("BmLength", (float)SysParam.BBmLength);
            Write("BmWidth", (float)SysParam.BBmWidth);
            Write("BmHeight", (float)SysParam.BBmHeight);
        }
    }
}
