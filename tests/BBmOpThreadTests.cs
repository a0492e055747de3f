/*
 * Drives single passes of the bottom-glass worker through BBmPass and checks what each pass writes
 * to PLC nodes, the database and the branch log. The parameter test shows a pass spent on writing
 * board dimensions before any grab request is answered. The Model2 test walks the gates a batch
 * must pass and shows that the produced count, not the stored serials, limits how far planning
 * runs.
 */
using System;
using Com.Welrivex.Db;
using Com.Welrivex.Device;
using Dapper;
using Xunit;

namespace Com.Welrivex.Handler.Tests
{
    public class BBmOpThreadTests : TestBase
    {
        [Fact]
        public void ParameterInit_ComesBeforeAnyHandshake()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            // With BmLength at 0, the first pass reports that parameters are still being set.
            Plc("ns=3;s=\"BBM_PARAM\".\"BmLength\"=0");
            AddBBmRows(EmDbState.Wcinit, (2500, 530, 1));
            Plc("ns=3;s=\"BBM_SL\".\"SlCapRequsetFlag\"=true");
            var pass = new BBmPass(DeviceManager.Instance.BBm);

            pass.Run();
            Assert.Equal("初始参数未设置完成，正在初始化参数设置中....", SL.CurSlLog);
            // The request flag set above is left unanswered on this pass and answered on the next,
            // once 3030, 1220 and 8 have been written.
            Assert.False(SL.SlWriteCapRequestAction);
            Assert.Equal(3030f, Node<float>("ns=3;s=\"BBM_PARAM\".\"BmLength\""));
            Assert.Equal(1220f, Node<float>("ns=3;s=\"BBM_PARAM\".\"BmWidth\""));
            Assert.Equal(8f, Node<float>("ns=3;s=\"BBM_PARAM\".\"BmHeight\""));

            pass.Run();
            Assert.Equal("", SL.CurSlLog);
            Assert.True(SL.SlWriteCapRequestAction);
        }

        [Fact]
        public void Model2_RunsOnlyForAStartedBatchAndTheProducedCount_AndThePauseStopsNewPlans()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            SysParam.SysRunModel = EmSysRunModel.Model2;
            // Both serials are an hour old, so their creation time does not hold them back; the
            // P02 count decides which may be planned.
            AddMainOp(1, DateTime.Now.AddHours(-1));
            AddMainOp(2, DateTime.Now.AddHours(-1));
            Plc("ns=3;s=\"MAIN_DBQTY\".\"P01\"=5");
            Plc("ns=3;s=\"MAIN_DBQTY\".\"P02\"=0");
            var pass = new BBmPass(DeviceManager.Instance.BBm);

            pass.Run();
            Assert.Equal("当前没有创建待生产的订单任务", SL.CurSlLog);

            AddBatch(EmBatchState.Plan, 1);
            pass.Run();
            Assert.Equal("当前生产任务还未开始生产", SL.CurSlLog);

            AddBatch(EmBatchState.ProdIng, 0);
            pass.Run();
            Assert.Equal("当前生产任务不需要开启当前支线", SL.CurSlLog);

            AddBatch(EmBatchState.ProdIng, 1);
            pass.Run();
            // 2440 is the BBmLength inside the batch's Content JSON, taken up once a started batch
            // has UseBBmFlag 1; with P02 at 0, no serial is planned yet.
            Assert.Equal(2440, SysParam.BBmLength);
            Assert.Equal(0, DbManager.BBmOp.GetMaxSerialNo());

            Plc("ns=3;s=\"MAIN_DBQTY\".\"P02\"=1");
            pass.Run();
            // A P02 of 1 lets serial 1 through while serial 2 waits, although both MainOp rows
            // exist.
            Assert.Equal(1, DbManager.BBmOp.GetMaxSerialNo());

            // Clearing BBmStart stops new plans: P02 of 2 leaves the maximum serial at 1, while
            // the feed request on the rows moved to Init is still answered.
            SysParam.BBmStart = false;
            Plc("ns=3;s=\"MAIN_DBQTY\".\"P02\"=2");
            DbManager.BBmOp.UpdateStateByIds(DbManager.BBmOp.GetByState((int)EmDbState.Wcinit).ConvertAll(x => x.Id), (int)EmDbState.Init);
            Plc("ns=3;s=\"BBM_SL\".\"SlRequestFlag\"=true");
            pass.Run();
            pass.Run();
            Assert.Equal(1, DbManager.BBmOp.GetMaxSerialNo());
            Assert.True(SL.SlWriteRequestAction);

            using (var conn = DbManager.Open())
            {
                // With every row finished, the pass falls back to its idle log message.
                conn.Execute("UPDATE BBmOp SET State = @state", new { state = (int)EmDbState.Cfinish });
            }
            pass.Run();
            Assert.Equal("未开始生产任务", SL.CurSlLog);
        }

        private static void AddBatch(EmBatchState state, int useBBmFlag)
        {
            using var conn = DbManager.Open();
            // Content carries the branch flags and board sizes that the asserts above depend on,
            // such as UseBBmFlag and BBmLength 2440.
            conn.Execute("INSERT INTO Batch (ProductLength, ProductWidth, State, Content) VALUES (5050, 1220, @state, @content)", new
            {
                state = (int)state,
                content = $"{{\"UseBBmFlag\":{useBBmFlag},\"UseTBmFlag\":1,\"BBmLength\":2440,\"BBmWidth\":1220,\"BBmHeight\":10,\"TBmLength\":3030,\"TBmWidth\":1220,\"TBmHeight\":8}}"
            });
        }
    }
}
