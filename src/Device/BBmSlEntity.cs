/*
 * Wraps the feed handshake in a device's _SL block, used for both bottom and face glass. Each
 * getter reads one PLC tag on every access. Each Write method sets one tag and returns false when
 * the write fails. CurSlLog and CurSlData are in-memory texts that Program prints when they
 * change.
 */
namespace Com.Welrivex.Device
{
    /// <summary>
    /// 送料：PLC 的请求标志、本程序的应答位和送料数据
    /// </summary>
    public class BBmSlEntity : PlcEntity
    {
        public BBmSlEntity(string block) : base(block)
        {
        }

        public string CurSlLog { get; set; }

        public string CurSlData { get; set; }

        public bool SlRequestFlag { get { return Read<bool>("SlRequestFlag"); } }

        public bool SlFinishFlag { get { return Read<bool>("SlFinishFlag"); } }

        /// <summary>
        /// Tag names such as SlCapRequsetFlag and SLCapFinishFlag go into the node id exactly as
        /// spelled, case included.
        /// </summary>
        public bool SlCapRequsetFlag { get { return Read<bool>("SlCapRequsetFlag"); } }

        public bool SLCapFinishFlag { get { return Read<bool>("SLCapFinishFlag"); } }

        public bool SlWriteRequestAction { get { return Read<bool>("SlRequestAction"); } }

        public bool SlWriteFinishAction { get { return Read<bool>("SlFinishAction"); } }

        /// <summary>
        /// Reads back the bit that WriteCapRequestAction sets; both use the tag SlCapRequestAction.
        /// </summary>
        public bool SlWriteCapRequestAction { get { return Read<bool>("SlCapRequestAction"); } }

        public bool SetSlRequestAction(bool value)
        {
            return Write("SlRequestAction", value);
        }

        public bool SetSlFinishAction(bool value)
        {
            return Write("SlFinishAction", value);
        }

        public bool WriteCapRequestAction(bool value)
        {
            return Write("SlCapRequestAction", value);
        }

        public bool WriteSlId(short value)
        {
            return Write("SlId", value);
        }

        public bool WriteSlLength(float value)
        {
            return Write("SlLength", value);
        }

        public bool WriteSlComponetLength(float value)
        {
            return Write("SlComponetLength", value);
        }

        public bool WriteSlCutFlag(bool value)
        {
            return Write("SlCutFlag", value);
        }

        public bool WriteSlLostFlag(bool value)
        {
            return Write("SlLostFlag", value);
        }

        /// <summary>
        /// The method name says SL, but the tag it writes is SlLostSuperFlag.
        /// </summary>
        public bool WriteSLLostSuperFlag(bool value)
        {
            return Write("SlLostSuperFlag", value);
        }

        public bool WriteSLBmLength(float value)
        {
            return Write("SlBmLength", value);
        }
    }
}
