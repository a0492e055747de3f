/*
 * Calls BBmSlHandle methods one at a time against seeded MainOp and feed rows, then checks the
 * planned rows, row states, PLC reply nodes and log. Planning tests trace how each serial is split
 * across 3030 boards, with the remainder carried to the next serial; the position set in SysParam
 * decides whether rows land in BBmOp or TBmOp. Handshake tests show requests and finishes moving
 * row states forward, and a failed update or a bad row leaving the reply unwritten.
 */
using System;
using System.Linq;
using Com.Welrivex.Db;
using Dapper;
using Xunit;

namespace Com.Welrivex.Handler.Tests
{
    public class BBmSlHandleTests : TestBase
    {
        [Fact]
        public void BottomPlan_AfterTheDelay_StoresRowsAndRemainder()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            AddMainOp(1, DateTime.Now);
            var handle = new BBmSlHandle();

            // A MainOp row created just now is not planned; it must age first, as the backdated
            // CreateTime below shows.
            handle.CreateSlData(int.MaxValue);
            Assert.Empty(DbManager.BBmOp.GetByState((int)EmDbState.Wcinit));

            using (var conn = DbManager.Open())
            {
                conn.Execute("UPDATE MainOp SET CreateTime = @time", new { time = DateTime.Now.AddHours(-1) });
            }
            handle.CreateSlData(int.MaxValue);
            // The repeated call adds nothing, so a serial is planned only once.
            handle.CreateSlData(int.MaxValue);

            var rows = DbManager.BBmOp.GetByState((int)EmDbState.Wcinit);
            // Worked numbers: piece 1 takes 2500 of a 3030 board, leaving 530; that 530 plus 1970
            // from a fresh board makes the second 2500 component, and the 1060 left of that board
            // becomes BBmRemainLength.
            Assert.Equal(new[] { (1, 1, 1, 2, 2500, 2500, 530, 0), (1, 2, 2, 2, 2500, 530, 0, 0), (1, 3, 2, 2, 2500, 1970, 1060, 0) },
                rows.Select(x => (x.SerialNo, x.SlId, x.CapId, x.CapCount, x.CompentLength, x.SlLength, x.CutLength, x.LostFlag)));
            Assert.Equal(1060, SysParam.BBmRemainLength);
        }

        [Fact]
        public void TopPlan_TrimsOnlyTheFirstSerial()
        {
            SysParam.SysPosition = EmSysPosition.面玻;
            AddMainOp(1, DateTime.Now.AddHours(-1));
            AddMainOp(2, DateTime.Now.AddHours(-1));
            var handle = new BBmSlHandle();

            handle.CreateSlData(int.MaxValue);
            var first = DbManager.TBmOp.GetByState((int)EmDbState.Wcinit);
            // After serial 1's rows are moved out of Wcinit, the next call plans serial 2 only.
            DbManager.TBmOp.UpdateStateByIds(first.Select(x => x.Id).ToList(), (int)EmDbState.Sfinish);
            handle.CreateSlData(int.MaxValue);
            var second = DbManager.TBmOp.GetByState((int)EmDbState.Wcinit);

            // Each serial's pieces sum to 5000 here: 2730 plus 2270, then the 760 leftover plus
            // 3030 plus 1210. Only the first piece's 300 off-cut is flagged lost, and 3030 minus
            // 1210 leaves the 1820 remainder.
            Assert.Equal(new[] { (1, 1, 2730, 300, 1), (1, 2, 2270, 760, 0) },
                first.Select(x => (x.SerialNo, x.SlId, x.SlLength, x.CutLength, x.LostFlag)));
            Assert.Equal(new[] { (2, 3, 760, 0, 0), (2, 4, 3030, 0, 0), (2, 5, 1210, 1820, 0) },
                second.Select(x => (x.SerialNo, x.SlId, x.SlLength, x.CutLength, x.LostFlag)));
            Assert.Equal(1820, SysParam.BBmRemainLength);
        }

        [Fact]
        public void GrabHandshake_LeftoverPiecesNeedNoGrab()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            AddBBmRows(EmDbState.Wcinit, (2500, 530, 1), (530, 0, 2), (1970, 1060, 2));
            var handle = new BBmSlHandle();

            Plc("ns=3;s=\"BBM_SL\".\"SlCapRequsetFlag\"=true");
            // A grab request writes the reply but moves no row.
            handle.DoSlCapRequest(SL);
            Assert.True(SL.SlWriteCapRequestAction);
            Assert.Equal(new[] { 0, 0, 0 }, BBmStates());

            Plc("ns=3;s=\"BBM_SL\".\"SlCapRequsetFlag\"=false");
            Plc("ns=3;s=\"BBM_SL\".\"SLCapFinishFlag\"=true");
            // The finish drops the reply and moves the first cap's row to state 1.
            handle.DoSlCapFinish(SL);
            Assert.False(SL.SlWriteCapRequestAction);
            Assert.Equal(new[] { 1, 0, 0 }, BBmStates());

            Plc("ns=3;s=\"BBM_SL\".\"SLCapFinishFlag\"=false");
            Plc("ns=3;s=\"BBM_SL\".\"SlCapRequsetFlag\"=true");
            // The next request moves the 530 leftover row to state 1 at once, since it needs no
            // grab, while the 1970 row waits.
            handle.DoSlCapRequest(SL);
            Assert.True(SL.SlWriteCapRequestAction);
            Assert.Equal(new[] { 1, 1, 0 }, BBmStates());
        }

        [Fact]
        public void FeedRequest_WritesTheRowAndTheReply()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            AddBBmRows(EmDbState.Init, (2500, 530, 1));
            Plc("ns=3;s=\"BBM_SL\".\"SlRequestFlag\"=true");
            // While the trigger makes the state update throw, the reply is not written and the row
            // stays in state 1, so the PLC is not told of a feed the table failed to record.
            FailBBmUpdates(true);
            new BBmSlHandle().DoRequestProcess(SL);
            Assert.False(SL.SlWriteRequestAction);
            Assert.Equal(new[] { 1 }, BBmStates());

            FailBBmUpdates(false);
            new BBmSlHandle().DoRequestProcess(SL);

            Assert.Equal((short)1, Node<short>("ns=3;s=\"BBM_SL\".\"SlId\""));
            Assert.Equal(2500f, Node<float>("ns=3;s=\"BBM_SL\".\"SlLength\""));
            Assert.Equal(2500f, Node<float>("ns=3;s=\"BBM_SL\".\"SlComponetLength\""));
            Assert.True(Node<bool>("ns=3;s=\"BBM_SL\".\"SlCutFlag\""));
            Assert.False(Node<bool>("ns=3;s=\"BBM_SL\".\"SlLostFlag\""));
            Assert.False(Node<bool>("ns=3;s=\"BBM_SL\".\"SlLostSuperFlag\""));
            // SlBmLength carries the 3030 board length, and the row reaches state 2 once the reply
            // is written.
            Assert.Equal(3030f, Node<float>("ns=3;s=\"BBM_SL\".\"SlBmLength\""));
            Assert.True(SL.SlWriteRequestAction);
            Assert.Equal(new[] { 2 }, BBmStates());
        }

        [Fact]
        public void FeedRequest_BadRowIsLoggedAndNotSent()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            // A 300 piece with 2730 still to cut is rejected: only the log records it, and no
            // reply or state change follows.
            AddBBmRows(EmDbState.Init, (300, 2730, 1));
            Plc("ns=3;s=\"BBM_SL\".\"SlRequestFlag\"=true");

            new BBmSlHandle().DoRequestProcess(SL);

            Assert.Contains("写PLC送料长度数据有误", SL.CurSlLog);
            Assert.False(SL.SlWriteRequestAction);
            Assert.Equal(new[] { 1 }, BBmStates());
        }

        [Fact]
        public void FeedFinish_FinishesTheFeedingRow()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            AddBBmRows(EmDbState.Sfinish, (2500, 530, 1));
            AddBBmRows(EmDbState.Inging, (530, 0, 2));
            // CurSlData names feed ID 2, the row in progress; the finish moves it and the earlier
            // Sfinish row to state 3 and clears the text.
            SL.CurSlData = "送料ID：2";
            Plc("ns=3;s=\"BBM_SL\".\"SlFinishFlag\"=true");

            new BBmSlHandle().DoSlFinishProcess(SL);

            Assert.True(SL.SlWriteFinishAction);
            Assert.Equal(string.Empty, SL.CurSlData);
            Assert.Equal(new[] { 3, 3 }, BBmStates());
        }
    }
}
