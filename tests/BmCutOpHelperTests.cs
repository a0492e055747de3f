/*
 * Checks BmCutOpHelper's split of a product length into grab lengths, and of each grab into board
 * pieces, using a 3030 board with a 500 minimum for both leftovers and pieces.
 */
using System.Linq;
using Xunit;

namespace Com.Welrivex.Handler.Tests
{
    public class BmCutOpHelperTests
    {
        private static BmCutOpParamVm Param(int productLength, int remainLength, int firstMaxLength)
        {
            return new BmCutOpParamVm
            {
                BmLength = 3030,
                BmProductLength = productLength,
                RemainLength = remainLength,
                RemainMinLength = 500,
                BmMinCutLength = 500,
                CapMaxLength = 3100,
                CompentCapFirstMaxLength = firstMaxLength
            };
        }

        [Fact]
        public void Picks_FirstPickLimitAndOddMillimetres()
        {
            // 7001 splits into the 2000 first-grab limit, then 5001 shared as 2500 and 2501, with
            // the odd millimetre going to the last.
            var result = BmCutOpHelper.Instance.CalculateCutVm(Param(7001, 0, 2000), true);

            Assert.Equal(new[] { 2000, 2500, 2501 }, result.CapList.Select(x => x.Length));
        }

        [Fact]
        public void Pieces_ShortCutOffIsLostAndNoPieceLeavesLessThanTheMinimum()
        {
            var vm = Param(2500, 2200, 3100);

            // Using the whole 2200 remainder would leave a 300 piece, below the 500 minimum, so it
            // gives only 2000 and its 200 off-cut is lost. Taking 500 from a new board leaves
            // 2530, which is also written back to CalculatedRemainLength.
            var result = BmCutOpHelper.Instance.CalculateCutVm(vm, true);

            Assert.Equal(new[] { (2000, 200, true), (500, 2530, false) },
                result.CapList.Single().SlList.Select(x => (x.Length, x.CutLength, x.LostFlag)));
            Assert.Equal(2530, result.RemianBmmLength);
            Assert.Equal(2530, vm.CalculatedRemainLength);
        }
    }
}
