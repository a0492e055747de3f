/*
 * Wraps the pick handshake in the BBM_CAP block. The getters read flags set by the PLC, and the
 * setters write this program's reply bits and the pick data. CurCapLog and CurCapData live only in
 * memory, and Program prints them when they change.
 */
namespace Com.Welrivex.Device
{
    /// <summary>
    /// 抓取（仅底玻）：PLC 的请求标志、本程序的应答位和抓取数据
    /// </summary>
    public class BBmCapEntity : PlcEntity
    {
        public BBmCapEntity(string block) : base(block)
        {
        }

        public string CurCapLog { get; set; }

        public string CurCapData { get; set; }

        /// <summary>
        /// These properties read the PLC on every access; nothing is cached.
        /// </summary>
        public bool CapRequestFlag { get { return Read<bool>("CapRequestFlag"); } }

        public bool CapFinishFlag { get { return Read<bool>("CapFinishFlag"); } }

        public short PutFinishId { get { return Read<short>("PutFinishId"); } }

        /// <summary>
        /// Reads back the reply bits this program wrote, under the CapRequestAction and
        /// CapFinishAction tags.
        /// </summary>
        public bool CapWriteRequestAction { get { return Read<bool>("CapRequestAction"); } }

        public bool CapWriteFinishAction { get { return Read<bool>("CapFinishAction"); } }

        public bool SetCapRequestAction(bool value)
        {
            return Write("CapRequestAction", value);
        }

        public bool SetCapFinishAction(bool value)
        {
            return Write("CapFinishAction", value);
        }

        public bool WriteCapId(short value)
        {
            return Write("CapId", value);
        }

        public bool WriteCapCount(short value)
        {
            return Write("CapCount", value);
        }

        public bool WriteCapLength(float value)
        {
            return Write("CapLength", value);
        }
    }
}
