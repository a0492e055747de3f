/*
 * Base for PLC blocks. It turns a tag name into an OPC UA node id inside this block and sends
 * reads and writes through DeviceManager.Instance.
 */
namespace Com.Welrivex.Device
{
    /// <summary>
    /// PLC 中的一个数据块，节点为 ns=3;s="数据块"."变量"
    /// </summary>
    public class PlcEntity
    {
        private readonly string _block;

        public PlcEntity(string block)
        {
            _block = block;
        }

        protected string NodeId(string tag)
        {
            // Example: block BBM_CAP with tag CapId gives ns=3;s="BBM_CAP"."CapId".
            return $"ns=3;s=\"{_block}\".\"{tag}\"";
        }

        protected T Read<T>(string tag)
        {
            return DeviceManager.Instance.ReadItemValue<T>(NodeId(tag));
        }

        protected bool Write(string tag, object value)
        {
            return DeviceManager.Instance.WriteItemValue(NodeId(tag), value);
        }
    }
}
