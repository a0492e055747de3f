/*
 * Runs one polling pass per state change, guarded by system position. On the main-line position it
 * records a MainOp row each time the PLC product count changes. On the 封片 position it writes the
 * oldest unreleased MainOp serial number back to the PLC once BBM_DelayTime_Key seconds have
 * passed, then marks that row with state 1. The delay here uses the same parameter that
 * BBmSlHandle.CreateSlData applies to MainOp rows. Exceptions are logged, and the 100 ms pause
 * runs after every pass.
 */
using Com.Welrivex.Db;
using Com.Common;
using Com.Toolkit.ThreadEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Com.Welrivex.Device;
using Com.Toolkit;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 主线成型板线程,主线才需要创建数据
    /// </summary>
    public class MainOpThread : SyncSimpleProcess<object>
    {
        private readonly string _haveProdCountNodeId;
        private const string WriteItemName = "ns=3;s=\"MU.出板延时\".\"可出板数量\"";
        public MainOpThread()
        {
            // The node id is null when no item named MAIN_DBQTY_P02 is in the list.
            _haveProdCountNodeId = PlcItemMainHelper.DB_QtyItemList.Find(x => x.ItemName.Equals("MAIN_DBQTY_P02"))?.NodeId;
        }

        protected override void OnStateChanged(TransferValueEvent<object> eventArgs)
        {
            try
            {
                CreateMain();
                DoWriteTopSerialNo();
            }
            catch (Exception ex)
            {
                LogHelper.Error("主线成型板记录线程处理异常，" + ex.Message);
            }
            finally
            {
                Thread.Sleep(100);
                eventArgs.IsComplete = false;
            }
        }



        /*
         1，主线必须创建数据，以便于后续查询对应的批次
         2，其余机位写数据时查询不到对应的数据，那么写对应的批次Id即可
        */

        private void CreateMain()
        {
            if (SysParam.SysPosition != EmSysPosition.主线)
            {
                return;
            }

            var dbQty = DeviceManager.Instance.ReadItemValue<short>(_haveProdCountNodeId);
            // A count of zero or less is not recorded.
            if (dbQty <= 0)
            {
                return;
            }

            // One row is recorded per distinct count. With the PLC at 7 and the top stored serial
            // at 6, a row with serial 7 is added; at 7 nothing is added.
            if (DbManager.MainOp.GetTopSerialNo() == dbQty)
            {
                return;
            }

            var mainOp = new MainOp()
            {
                SerialNo = dbQty,
                BatchId = 1, 
                State = 0,
                CreateTime = DateTime.Now,
            };

            DbManager.MainOp.AddList(new List<MainOp>() { mainOp });
        }

        private void DoWriteTopSerialNo()
        {
            if (SysParam.SysPosition != EmSysPosition.封片)
            {
                return;
            }

            var list = DbManager.MainOp.GetByState(0);
            if (list == null || list.Count == 0)
            {
                return;
            }
            // The unreleased row with the lowest Id is released first, so rows go out in creation
            // order.
            var topMainOp = list.OrderBy(x => x.Id).First();
            var delayParam = ParamJsonRepo.GetValue<BBM_DelayTimeParam>("BBM_DelayTime_Key");
            // A row younger than DelayTime seconds is held back, and so are all rows behind it.
            if (DateTime.Now.Subtract(topMainOp.CreateTime).TotalSeconds < delayParam.DelayTime)
            {
                return;
            }

            // The record is marked released (state 1) only when the write succeeds, so a failed
            // write is tried again on the next pass.
            if (DeviceManager.Instance.WriteItemValue(WriteItemName, (short)topMainOp.SerialNo))
            {
                topMainOp.State = 1;
                DbManager.MainOp.UpdateStateById(topMainOp.Id, topMainOp.State);
            }
        }
    }
}
