using System.Collections.Generic;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 一次抓取（面玻为整个组合）及其送料块
    /// </summary>
    public class BmCutCapVm
    {
        public int Length { get; set; }

        /// <summary>
        /// 送料块，只填 Length、CutLength、LostFlag
        /// </summary>
        public List<WriteSlVm> SlList { get; } = new List<WriteSlVm>();
    }
}
