/*
 * Plans how magnesium boards are cut. GetCapLengths uses Split to divide the product length into
 * pick lengths. CalculateCutVm then fills each pick with feed blocks, taking the leftover piece
 * first and new boards after it. The leftover length and the one-time trim are kept in local
 * variables across all picks, so each pick starts from what the earlier ones left. The final
 * leftover goes back into the parameter object and into the result.
 */
using System;
using System.Collections.Generic;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 镁板切割计划：把产品长度分成抓取，再用余料和新原板切出每次抓取的送料块
    /// </summary>
    public class BmCutOpHelper
    {
        public static BmCutOpHelper Instance { get; } = new BmCutOpHelper();

        /// <summary>
        /// isCap 为 true 时按抓取分组（底玻），否则整个长度为一个组合（面玻）。新余料同时写入
        /// vm.CalculatedRemainLength 和结果的 RemianBmmLength。
        /// </summary>
        public BmCutOpResultVm CalculateCutVm(BmCutOpParamVm vm, bool isCap)
        {
            var result = new BmCutOpResultVm();
            var remain = vm.RemainLength;
            var trim = vm.FirstBoardTrimLength;
            foreach (var capLength in GetCapLengths(vm, isCap))
            {
                var cap = new BmCutCapVm { Length = capLength };
                var need = capLength;
                while (need > 0)
                {
                    // 有余料先用余料，否则取新原板；本次计划的第一块新原板先去掉修边长度
                    var fromRemain = remain > 0;
                    var sourceLength = fromRemain ? remain : vm.BmLength;
                    var usableLength = fromRemain ? remain : vm.BmLength - trim;
                    // Only a new board can get here. That happens when BmLength minus the trim is
                    // zero or less.
                    if (usableLength <= 0)
                    {
                        throw new Exception($"原板长度参数有误，原板长度:{vm.BmLength} 修边长度:{trim}");
                    }
                    var length = Math.Min(need, usableLength);
                    // 剩下的需求不足最小切割长度时，本块切短，让下一块正好为最小切割长度
                    if (need - length > 0 && need - length < vm.BmMinCutLength && need > vm.BmMinCutLength)
                    {
                        length = need - vm.BmMinCutLength;
                    }
                    var cutLength = sourceLength - length;
                    var isTrimmed = !fromRemain && trim > 0;
                    if (!fromRemain)
                    {
                        trim = 0;
                    }
                    // The first trimmed board never leaves a leftover, and a piece shorter than
                    // RemainMinLength is dropped. In both cases a nonzero cutLength is flagged as
                    // lost. cutLength is measured from the full source length, so on a trimmed
                    // board it includes the trim.
                    remain = !isTrimmed && cutLength >= vm.RemainMinLength ? cutLength : 0;
                    cap.SlList.Add(new WriteSlVm
                    {
                        Length = length,
                        CutLength = cutLength,
                        LostFlag = cutLength > 0 && remain == 0
                    });
                    need -= length;
                }
                result.CapList.Add(cap);
            }
            vm.CalculatedRemainLength = remain;
            result.RemianBmmLength = remain;
            return result;
        }

        /// <summary>
        /// 抓取长度：按最大抓取长度均分，余数归最后一次；第一次超过第一次最大抓取长度时，
        /// 第一次取该长度，其余再均分
        /// </summary>
        private static List<int> GetCapLengths(BmCutOpParamVm vm, bool isCap)
        {
            if (!isCap)
            {
                // Face glass gets one part covering the whole length. It gets no parts when the
                // length is zero or less.
                return Split(vm.BmProductLength, vm.BmProductLength);
            }
            var caps = Split(vm.BmProductLength, vm.CapMaxLength);
            var firstMax = vm.CompentCapFirstMaxLength;
            // Example: the 5000 split below with a first maximum of 1500 gives 1500, then 3500
            // split into 1750 and 1750.
            if (firstMax > 0 && caps.Count > 0 && caps[0] > firstMax)
            {
                caps = Split(vm.BmProductLength - firstMax, vm.CapMaxLength);
                caps.Insert(0, firstMax);
            }
            return caps;
        }

        private static List<int> Split(int length, int maxLength)
        {
            var list = new List<int>();
            if (length <= 0)
            {
                return list;
            }
            // count is the ceiling of length over maxLength. For example, 5000 over 2000 gives 3
            // parts: 1666, 1666 and 1668, with the last part taking the remainder.
            var count = (length + maxLength - 1) / maxLength;
            for (var i = 1; i < count; i++)
            {
                list.Add(length / count);
            }
            list.Add(length - length / count * (count - 1));
            return list;
        }
    }
}
