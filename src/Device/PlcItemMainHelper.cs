using System.Collections.Generic;

namespace Com.Welrivex.Device
{
    /// <summary>
    /// 主线 PLC 节点
    /// </summary>
    public static class PlcItemMainHelper
    {
        /// <summary>
        /// P01 要生产的总数量，P02 已生产数量
        /// </summary>
        public static List<PlcItem> DB_QtyItemList { get; } = new List<PlcItem>
        {
            new PlcItem { ItemName = "MAIN_DBQTY_P01", NodeId = "ns=3;s=\"MAIN_DBQTY\".\"P01\"" },
            new PlcItem { ItemName = "MAIN_DBQTY_P02", NodeId = "ns=3;s=\"MAIN_DBQTY\".\"P02\"" },
        };
    }
}
