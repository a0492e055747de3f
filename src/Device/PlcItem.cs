namespace Com.Welrivex.Device
{
    /// <summary>
    /// 一个有名称的 PLC 节点
    /// </summary>
    public class PlcItem
    {
        public string ItemName { get; set; }

        public string NodeId { get; set; }
    }
}
