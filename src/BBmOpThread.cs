/*
 * Drives one line's feed and pick handshakes with the PLC on each state-change callback from
 * SyncSimpleProcess. Each pass first reads the production counts, then checks the start switch
 * and, in Model2, the current batch. It then lets BBmSlHandle create feed data up to the allowed
 * count. Once the device's initial parameters are set, it runs the feed handlers and then the pick
 * handlers in a fixed order, all sharing the one BmBaseDevice passed in.
 */
using Com.Welrivex.Db;
using Com.Welrivex.Device;
using System;
using System.Threading;
using Com.Toolkit.ThreadEx;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 底玻镁支线线程
    /// </summary>
    public class BBmOpThread : SyncSimpleProcess<object>
    {
        /// <summary>
        /// Seconds between feed or pick writes while the earlier reply is still set.
        /// </summary>
        public static readonly double WriteInterval = 5;
        public BBmOpThread(BmBaseDevice device)
        {
            _device = device;
            this._slHandle = new BBmSlHandle();
            _capHandle = new BBmCapHandle();
            // The node ids are looked up by item name in the quantity item list; a missing item
            // leaves the id null.
            _totalProdCountNodeId = PlcItemMainHelper.DB_QtyItemList.Find(x => x.ItemName.Equals("MAIN_DBQTY_P01"))?.NodeId;
            _haveProdCountNodeId = PlcItemMainHelper.DB_QtyItemList.Find(x => x.ItemName.Equals("MAIN_DBQTY_P02"))?.NodeId;
        }
        private readonly string _haveProdCountNodeId;
        private readonly string _totalProdCountNodeId;
        BBmSlHandle _slHandle;
        BBmCapHandle _capHandle;
        private BmBaseDevice _device;

        /// <summary>
        /// Errors are logged, and the finally block pauses 100 ms and clears IsComplete on every
        /// pass, including passes skipped because the count read failed.
        /// </summary>
        protected override void OnStateChanged(TransferValueEvent<object> eventArgs)
        {
            try
            {
                if (!setProdCount(_device))
                {
                    return;
                }
                this.DoProcess();
            }
            catch (Exception ex)
            {
                Common.LogHelper.Error("玻镁板长度计算线程处理异常，" + ex.Message);
            }
            finally
            {
                Thread.Sleep(100);
                eventArgs.IsComplete = false;
            }
        }


        private void DoProcess()
        {
            // With the start switch off, work already created is still carried through; the pass
            // stops only when no unfinished rows remain.
            if (!SysParam.BBmStart)
            {
                if (!_slHandle.HaveNotFinishTask())
                {
                    _device.SL.CurSlLog = "未开始生产任务";
                    return;
                }
                _device.SL.CurSlLog = "已暂停下发新的任务，正在处理已下发的任务中.......";
            }
            // In Model2 the current batch gates the pass, and DoVaild also loads the product and
            // board sizes into SysParam.
            if (SysParam.SysRunModel == EmSysRunModel.Model2)
            {
                Batch batch = DbManager.Batch.GetByCur();
                if (!DoVaild(batch))
                {
                    return;
                }
            }
            var count = getProdCount(_device);
            _slHandle.CreateSlData(count);
            // Handshakes wait until the device's initial parameters are accepted; until then each
            // pass calls SetCmParam again and stops.
            if (!_device.IsCanStartTask())
            {
                _device.SL.CurSlLog = "初始参数未设置完成，正在初始化参数设置中....";
                _device.SetCmParam();
                return;
            }
            _device.SL.CurSlLog = "";
            this._slHandle.DoSlFinishProcess(_device.SL);
            this._slHandle.DoRequestProcess(_device.SL);
            this._slHandle.DoSlCapRequest(_device.SL);
            this._slHandle.DoSlCapFinish(_device.SL);
            if (_device.Cap != null)
            {
                _device.Cap.CurCapLog = "";
                // Finish runs before request so a finished pick leaves Cinging first; otherwise
                // GetCapVmByInit, which prefers picking rows, would offer the same pick again.
                this._capHandle.DoCapFinishProcess(_device);
                this._capHandle.DoCapRequestProcess(_device);
            }
        }

        private bool DoVaild(Batch b)
        {
            _device.SL.CurSlLog = "";
            if (b == null)
            {
                _device.SL.CurSlLog = "当前没有创建待生产的订单任务";
                return false;
            }
            // The sizes are written before the later checks, so they change even when the batch is
            // then rejected.
            SysParam.ProductLength = b.ProductLength;
            SysParam.ProductWidth = b.ProductWidth;
            var content = b.GetContnet();
            bool isNeedAssign;
            // Both branches fill the same BBm* fields, so the feed repos read either the BBm or
            // the TBm sizes through one set of names.
            if (SysParam.SysPosition == EmSysPosition.Above)
            {
                isNeedAssign = content.UseBBmFlag == 1;
                SysParam.BBmLength = (int)content.BBmLength;
                SysParam.BBmWidth = (int)content.BBmWidth;
                SysParam.BBmHeight = (int)content.BBmHeight;
            }
            else
            {
                isNeedAssign = content.UseTBmFlag == 1;
                SysParam.BBmLength = (int)content.TBmLength;
                SysParam.BBmWidth = (int)content.TBmWidth;
                SysParam.BBmHeight = (int)content.TBmHeight;
            }
            if (!isNeedAssign)
            {
                _device.SL.CurSlLog = "当前生产任务不需要开启当前支线";
                return false;
            }
            if (b.State == Convert.ToInt32(EmBatchState.Plan))
            {
                _device.SL.CurSlLog = "当前生产任务还未开始生产";
                return false;
            }
            else if (b.State == Convert.ToInt32(EmBatchState.Complete))
            {
                // A completed batch still passes, so rows already created keep being handled; it
                // differs from ProdIng only in the message.
                _device.SL.CurSlLog = "当前生产任务已生产完成";
                return true;
            }
            else if (b.State != Convert.ToInt32(EmBatchState.ProdIng))
            {
                _device.SL.CurSlLog = "当前生产任务状态未处于生产中";
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取可以生产的数量
        /// </summary>
        /// <param name="device">设备对象</param>
        /// <returns></returns>
        private int getProdCount(BmBaseDevice device)
        {
            // In Model2 the count is the smaller of the produced and total quantities: total 20
            // with produced 25 gives 20, and produced 12 gives 12. Other modes have no limit.
            if (SysParam.SysRunModel == EmSysRunModel.Model2)
            {
                if (device.ProdProductQty >= device.TotalProductQty)
                {
                    return device.TotalProductQty;
                }
                return device.ProdProductQty;
            }
            return Int32.MaxValue;
        }

        /// <summary>
        /// 读取生产数量到设备对象
        /// </summary>
        /// <param name="device">设备对象</param>
        private bool setProdCount(BmBaseDevice device)
        {
            try
            {
                if (SysParam.SysRunModel != EmSysRunModel.Model2)
                {
                    // Outside Model2 both counts are set to Int16.MaxValue (32767) instead of
                    // being read.
                    device.TotalProductQty = Int16.MaxValue;
                    device.ProdProductQty = Int16.MaxValue;
                    return true;
                }
                // Both values are read from the PLC as Int16; if a read fails, the method returns
                // false and OnStateChanged skips the pass.
                device.TotalProductQty = DeviceManager.Instance.ReadItemValue<Int16>(_totalProdCountNodeId);
                device.ProdProductQty = DeviceManager.Instance.ReadItemValue<Int16>(_haveProdCountNodeId);
                return true;
            }
            catch (Exception ex)
            {
                _device.SL.CurSlLog = "读取生产数量异常，" + ex.Message;
                return false;
            }
        }
    }
}
