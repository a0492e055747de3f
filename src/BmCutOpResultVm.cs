/*
 * Output of CalculateCutVm: the picks in order with their feed blocks, and the leftover length
 * afterwards.
 */
using System.Collections.Generic;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 切割计划结果
    /// </summary>
    public class BmCutOpResultVm
    {
        public List<BmCutCapVm> CapList { get; } = new List<BmCutCapVm>();

        /// <summary>
        /// 新余料长度
        /// </summary>
        public int RemianBmmLength { get; set; }
    }
}
