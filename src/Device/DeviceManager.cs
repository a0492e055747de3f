/*
 * Process-wide singleton that holds the two board devices. Every PlcEntity read and write passes
 * through its two methods into PlcStandIn.
 */
using Com.Toolkit.Plc;

namespace Com.Welrivex.Device
{
    /// <summary>
    /// 设备入口：底玻、面玻两台镁板设备，PLC 节点读写
    /// </summary>
    public class DeviceManager
    {
        public static DeviceManager Instance { get; } = new DeviceManager();

        /// <summary>
        /// 底玻镁板设备，带抓取
        /// </summary>
        public BmBaseDevice BBm { get; } = new BmBaseDevice("BBM", true);

        /// <summary>
        /// 面玻镁板设备，不抓取
        /// </summary>
        public BmBaseDevice TBm { get; } = new BmBaseDevice("TBM", false);

        public T ReadItemValue<T>(string nodeId)
        {
            return PlcStandIn.Read<T>(nodeId);
        }

        /// <summary>
        /// Returns the PlcStandIn result, which is false while it is disconnected.
        /// </summary>
        public bool WriteItemValue(string nodeId, object value)
        {
            return PlcStandIn.Write(nodeId, value);
        }
    }
}
