using Com.Welrivex.Db;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 切割计算参数，长度单位均为 mm
    /// </summary>
    public class BmCutOpParamVm
    {
        /// <summary>
        /// 新原板长度
        /// </summary>
        public int BmLength { get; set; }

        /// <summary>
        /// 需要覆盖的产品长度
        /// </summary>
        public int BmProductLength { get; set; }

        /// <summary>
        /// 上次计划留在线上的余料长度
        /// </summary>
        public int RemainLength { get; set; }

        /// <summary>
        /// 更短的余料为废料
        /// </summary>
        public int RemainMinLength { get; set; }

        /// <summary>
        /// 不切出比它更短的块
        /// </summary>
        public int BmMinCutLength { get; set; }

        public int CapMaxLength { get; set; }

        /// <summary>
        /// 第一次抓取的最大长度，0 为不限
        /// </summary>
        public int CompentCapFirstMaxLength { get; set; }

        public EmUseJqrCap CapType { get; set; }

        /// <summary>
        /// 本次计划第一块新原板的修边长度
        /// </summary>
        public int FirstBoardTrimLength { get; set; }

        /// <summary>
        /// 计算后的新余料长度
        /// </summary>
        public int CalculatedRemainLength { get; set; }
    }
}
