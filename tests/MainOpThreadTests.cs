/*
 * Runs single MainOpThread passes and checks which serials it records or releases in MainOp, and
 * what it writes to the PLC.
 */
using System;
using System.Linq;
using Com.Toolkit.Plc;
using Com.Welrivex.Db;
using Xunit;

namespace Com.Welrivex.Handler.Tests
{
    public class MainOpThreadTests : TestBase
    {
        private const string ProducedNode = "ns=3;s=\"MAIN_DBQTY\".\"P02\"";

        [Fact]
        public void MainLine_RecordsEachNewProducedCount()
        {
            SysParam.SysPosition = EmSysPosition.主线;
            var pass = new MainOpPass();

            // A count of 0 is not recorded, a repeated 3 is recorded once, and a drop to 1 still
            // counts as a new value.
            Plc(ProducedNode + "=0");
            pass.Run();
            Plc(ProducedNode + "=3");
            pass.Run();
            pass.Run();
            Plc(ProducedNode + "=1");
            pass.Run();

            Assert.Equal(new[] { 3, 1 }, DbManager.MainOp.GetByState(0).Select(x => x.SerialNo));
        }

        [Fact]
        public void Sealing_ReleasesSerialsAfterTheDelay()
        {
            SysParam.SysPosition = EmSysPosition.封片;
            AddMainOp(7, DateTime.Now.AddHours(-1));
            AddMainOp(8, DateTime.Now);
            Plc(ProducedNode + "=9");
            var pass = new MainOpPass();

            // While disconnected, the pass changes nothing.
            PlcStandIn.Connected = false;
            pass.Run();
            Assert.Equal(2, DbManager.MainOp.GetByState(0).Count);

            PlcStandIn.Connected = true;
            pass.Run();
            // Only the hour-old serial 7 is released: its number goes to the outgoing-count node
            // and its row moves to state 1, while the fresh serial 8 stays at 0.
            pass.Run();

            Assert.Equal((short)7, Node<short>("ns=3;s=\"MU.出板延时\".\"可出板数量\""));
            Assert.Equal(new[] { 7 }, DbManager.MainOp.GetByState(1).Select(x => x.SerialNo));
            Assert.Equal(new[] { 8 }, DbManager.MainOp.GetByState(0).Select(x => x.SerialNo));
        }
    }
}
