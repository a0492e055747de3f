/*
 * Walks pick handling through BBmCapHandle on the bottom-glass device. First a request fails while
 * database updates fail, then a request succeeds and writes the pick data, then the pick finishes.
 * Last comes a request for a pick whose rows are not all fed.
 */
using Com.Welrivex.Db;
using Com.Welrivex.Device;
using Xunit;

namespace Com.Welrivex.Handler.Tests
{
    public class BBmCapHandleTests : TestBase
    {
        [Fact]
        public void PickRequestAndFinish_OnlyForAPickWhoseRowsAreAllFed()
        {
            SysParam.SysPosition = EmSysPosition.底玻;
            // The first two rows start at Sfinish (3) and the third at Inging (2).
            AddBBmRows(EmDbState.Sfinish, (2500, 530, 1), (530, 0, 2));
            AddBBmRows(EmDbState.Inging, (1970, 1060, 2));
            var device = DeviceManager.Instance.BBm;
            var handle = new BBmCapHandle();

            Plc("ns=3;s=\"BBM_CAP\".\"CapRequestFlag\"=true");
            FailBBmUpdates(true);
            handle.DoCapRequestProcess(device);
            Assert.False(device.Cap.CapWriteRequestAction);
            // When the state update fails, the request must stay unanswered so the next call can
            // retry it.
            Assert.Equal(new[] { 3, 3, 2 }, BBmStates());

            FailBBmUpdates(false);
            handle.DoCapRequestProcess(device);
            Assert.Equal((short)1, Node<short>("ns=3;s=\"BBM_CAP\".\"CapId\""));
            Assert.Equal((short)2, Node<short>("ns=3;s=\"BBM_CAP\".\"CapCount\""));
            Assert.Equal(2500f, Node<float>("ns=3;s=\"BBM_CAP\".\"CapLength\""));
            Assert.True(device.Cap.CapWriteRequestAction);
            // Only the first row advances, to Cinging (4).
            Assert.Equal(new[] { 4, 3, 2 }, BBmStates());

            Plc("ns=3;s=\"BBM_CAP\".\"CapRequestFlag\"=false");
            Plc("ns=3;s=\"BBM_CAP\".\"CapFinishFlag\"=true");
            handle.DoCapFinishProcess(device);
            // Calling the request step after finish shows that the request reply is cleared once
            // the PLC drops its flag.
            handle.DoCapRequestProcess(device);
            Assert.True(device.Cap.CapWriteFinishAction);
            Assert.False(device.Cap.CapWriteRequestAction);
            Assert.Equal(new[] { 5, 3, 2 }, BBmStates());

            Plc("ns=3;s=\"BBM_CAP\".\"CapFinishFlag\"=false");
            Plc("ns=3;s=\"BBM_CAP\".\"CapRequestFlag\"=true");
            handle.DoCapRequestProcess(device);
            Assert.Contains("capId:2", device.Cap.CurCapLog);
            Assert.False(device.Cap.CapWriteRequestAction);
            // Pick 2 still has an Inging row, so the request is logged under capId:2 but neither
            // answered nor allowed to change any state.
            Assert.Equal(new[] { 5, 3, 2 }, BBmStates());
        }
    }
}
