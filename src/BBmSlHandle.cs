/*
 * Runs the feed handshake for one board branch line between a BBmSlEntity, which holds PLC flags,
 * replies and log text, and a feed-data repository chosen by system position. A feed row moves
 * from waiting-for-capture to init in the capture handlers, then to feeding in DoRequestProcess,
 * then to finished in DoSlFinishProcess. CreateSlData adds new rows, paced by the
 * BBM_DelayTime_Key delay. _lastCreateDataTime paces that creation and _lastWriteSlDate throttles
 * repeated feed writes. Each handler returns quietly when its flag is off and puts exceptions into
 * SL.CurSlLog instead of throwing.
 */
using System;
using Com.Common;
using Com.Welrivex.Db;
using System.Collections.Generic;
using System.Linq;
using Com.Welrivex.Device;
using System.Text;
using System.Threading;

namespace Com.Welrivex.Handler
{
    internal class BBmSlHandle
    {
        private IBBmSlRepo _repo;
        private DateTime _lastWriteSlDate;
        private DateTime _lastCreateDataTime;
        public BBmSlHandle()
        {
            // 底玻 uses BBmSlRepo and 面玻 uses TBmSlRepo; the choice is fixed for the life of the
            // handler.
            if (SysParam.SysPosition == EmSysPosition.底玻)
            {
                _repo = new BBmSlRepo();
            }
            if (SysParam.SysPosition == EmSysPosition.面玻)
            {
                _repo = new TBmSlRepo();
            }
            // Starting both timestamps at construction means the first creation and the first feed
            // rewrite both wait a full interval.
            _lastWriteSlDate = DateTime.Now;
            
            _lastCreateDataTime = DateTime.Now;
        }

        public bool HaveNotFinishTask()
        {
            return _repo.HaveNotFinishTask();
        }

        /// <summary>
        /// 1，创建后需要按延时参数延时
        /// </summary>
        /// <param name="prodCount"></param>
        public void CreateSlData(int prodCount)
        {
            // Resetting the timestamp while there is no product makes the delay count from the
            // moment a positive count first arrives.
            if (prodCount <= 0)
            {
                _lastCreateDataTime = DateTime.Now;
                return;
            }

            // Creation stops once the repository already holds prodCount products, so each call
            // adds at most one.
            var haveCount = _repo.HaveProductCount();
            if (haveCount >= prodCount)
            {
                return;
            }

            // The next product number is used as a MainOp serial number. For example, with 3
            // products held and prodCount 5, serial 4 is looked up.
            haveCount++;
            var delayParam = ParamJsonRepo.GetValue<BBM_DelayTimeParam>("BBM_DelayTime_Key");
            var mainOps = DbManager.MainOp.GetBySerialNo(haveCount);
            if (mainOps == null || mainOps.Count == 0)
            {
                // With no MainOp record for that serial, the delay runs from the last creation.
                // With DelayTime 10 and the last creation 6 s ago, the call returns; at 12 s it
                // goes on.
                if (DateTime.Now.Subtract(_lastCreateDataTime).TotalSeconds < delayParam.DelayTime)
                {
                    return;
                }
            }
            else
            {
                // When several records share the serial, the one with the highest Id sets the
                // delay start.
                var lastMainOp = mainOps.OrderByDescending(x => x.Id).First();
                if (DateTime.Now.Subtract(lastMainOp.CreateTime).TotalSeconds < delayParam.DelayTime)
                {
                    return;
                }
            }

            if (_repo.IsNeedCreateData() && SysParam.BBmStart)
            {
                _repo.AddSlData();
                // The timestamp is renewed only when a row is actually added.
                _lastCreateDataTime = DateTime.Now;
            }
        }

        /// <summary>
        /// 处理送料完成流程
        /// </summary>
        public void DoSlFinishProcess(BBmSlEntity SL)
        {
            try
            {
                if (!SL.SlFinishFlag)
                {
                    return;
                }
                
                LogHelper.Info($"开始处理送料完成流程，当前送料完成标志:{SL.SlFinishFlag}");
                // Clears the shown feed data first, so the display is cleared even if the update
                // below fails.
                SL.CurSlData = string.Empty;
                var curSlVm = _repo.GetSlVmBySlIng();
                if (curSlVm == null)
                {
                    // The finish is still acknowledged when no row is in feeding, so the handshake
                    // can complete.
                    SL.SetSlFinishAction(true);
                    return;
                }


                if (_repo.UpdateSlFinishById(curSlVm.Id))
                {
                    SL.SetSlFinishAction(true);
                    LogHelper.Info($"更新送料ID：{curSlVm.SlId} 的状态为送料完成");
                }
                else
                {
                    // The finish is not acknowledged here, so the next pass retries while
                    // SlFinishFlag stays set.
                    SL.CurSlLog = $"更新送料ID：{curSlVm.SlId} 的状态为送料完成失败";
                }


            }
            catch (Exception ex)
            {
                SL.CurSlLog = "底玻镁板支线，送料完成处理异常，" + ex.Message;
            }

        }


        /// <summary>
        /// 处理送料请求流程
        /// </summary>
        public void DoRequestProcess(BBmSlEntity SL)
        {
            try
            {
                if (!SL.SlRequestFlag)
                {
                    // When the request drops, a reply still set to true is cleared to close the
                    // handshake.
                    if (SL.SlWriteRequestAction)
                    {
                        SL.SetSlRequestAction(false);
                    }
                    return;
                }

                if (SL.SlWriteFinishAction)
                {
                    // A new request clears the reply from the previous finish.
                    SL.SetSlFinishAction(false);
                }
                if (SL.SlWriteRequestAction)
                {
                    // If the reply is already set, the same row is re-sent at most once every
                    // BBmOpThread.WriteInterval seconds.
                    if (DateTime.Now.Subtract(_lastWriteSlDate).TotalSeconds < BBmOpThread.WriteInterval)
                    {
                        return;
                    }
                }
                // Only the first init row is taken each pass.
                var vm = _repo.GetSlVmByInit();
                if (vm == null)
                {
                    return;
                }
                //如果第一块不满足，终止本轮，进入下一轮循环
                if (!vm.VaildSuccess(out var errMsg))
                {
                    SL.CurSlLog = "底玻镁板支线线程，" + errMsg;
                    return;
                }

                // An array initializer evaluates every element, so all seven values are written
                // even when an earlier write fails. All then requires every write to have
                // succeeded.
                if (new bool[]
                {
                    SL.WriteSlId(vm.SlId),
                    SL.WriteSlLength(vm.Length),
                    SL.WriteSlComponetLength(vm.CompentLength),
                    SL.WriteSlCutFlag(vm.CutFlag),
                    SL.WriteSlLostFlag(vm.LostFlag),
                    SL.WriteSLLostSuperFlag(vm.LostSuperFlag),
                    SL.WriteSLBmLength(vm.CurBmLength),
                }.All(x => x))
                {
                    // The row moves to feeding before the acknowledgement, which waits on that
                    // update; a failed acknowledgement leaves the feeding row to be sent again.
                    if (_repo.UpdateSlIngById(vm.Id) && SL.SetSlRequestAction(true))
                    {
                        // The rewrite throttle restarts only after the row update and the reply
                        // have both succeeded.
                        _lastWriteSlDate = DateTime.Now;
                        SL.CurSlData = vm.ToString();
                        LogHelper.Info($"写入送料数据内容为：送料ID:{vm.SlId} 原板长度:{vm.CurBmLength} 送料长度:{vm.Length} 组合长度:{vm.CompentLength} 裁剪标志:{vm.CutFlag} 丢弃标志:{vm.LostFlag} 请求应答:True");
                    }
                }
                else
                {
                    SL.CurSlLog = "底玻镁板支线写送料PLC数据失败";
                }
            }
            catch (Exception ex)
            {
                SL.CurSlLog = "底玻镁板支线，送料请求处理异常，" + ex.Message;
            }
        }


        /// <summary>
        /// 处理送料前抓板请求
        /// </summary>
        public void DoSlCapRequest(BBmSlEntity SL)
        {
            try
            {
                // A capture request is ignored while a feed finish is still pending.
                if (!SL.SlCapRequsetFlag)
                {
                    return;
                }

                if (SL.SlFinishFlag)
                {
                    return;
                }
                var vms = _repo.GetSlVmByWaitCap();
                if (vms == null || vms.Count == 0)
                {
                    // With nothing waiting for capture, the reply is set to false.
                    SL.WriteCapRequestAction(false);
                    return;
                }
                //取出一个玻璃的全部切割块
                var validVms = new List<WriteSlVm>();
                // Collects the rows ahead of the first row whose whole length equals
                // SysParam.BBmLength, and leaves that row out. For lengths 1200, 800 and a full
                // board, the first two move to init. If the first row is full length, nothing
                // moves.
                foreach (var vm in vms)
                {
                    if ((int)vm.CurBmLength == SysParam.BBmLength)
                    {
                        break;
                    }

                    validVms.Add(vm);
                }

                _repo.UpdateInitById(validVms.Select(x => x.Id).ToList());
                // The reply is true only if rows are still waiting for capture after the move.
                vms = _repo.GetSlVmByWaitCap();
                if (vms == null || vms.Count == 0)
                {
                    SL.WriteCapRequestAction(false);
                    return;
                }

                SL.WriteCapRequestAction(true);
            }
            catch (Exception ex)
            {
                SL.CurSlLog = "玻镁板支线，送料前抓板请求处理异常，" + ex.Message;
            }
        }


        /// <summary>
        /// 处理送料前抓板完成
        /// </summary>
        public void DoSlCapFinish(BBmSlEntity SL)
        {
            try
            {
                if (!SL.SLCapFinishFlag)
                {
                    return;
                }
                // The finish is handled only after the capture reply was set to true.
                if (!SL.SlWriteCapRequestAction)
                {
                    return;
                }

                LogHelper.Info($"开始处理送料前抓板完成流程，当前抓板完成标志:{SL.SLCapFinishFlag}");

                var vms = _repo.GetSlVmByWaitCap();
                if (vms == null || vms.Count == 0)
                {
                    SL.WriteCapRequestAction(false);
                    LogHelper.Info("完成处理送料前抓板完成流程，当前没有待抓板数据，设置允许抓料标志为false");
                    return;
                }

                //取出一个玻璃的全部切割块
                var validVms = new List<WriteSlVm>();
                // Unlike DoSlCapRequest, this loop includes the first full-length row and stops
                // after it. For a full board followed by a 600 row, only the full board moves.
                foreach (var vm in vms)
                {
                    validVms.Add(vm);
                    if ((int)vm.CurBmLength == SysParam.BBmLength)
                    {
                        break;
                    }
                }
       
                // If the update fails, the reply stays true and the next pass tries again.
                if (_repo.UpdateInitById(validVms.Select(x => x.Id).ToList()))
                {
                    SL.WriteCapRequestAction(false);
                    var idSb = new StringBuilder();
                    validVms.Select(x => x.SlId).Distinct().ToList().ForEach(x => idSb.Append($"{x},"));
                    LogHelper.Info("完成处理送料前抓板完成流程，更新ids:" + idSb.ToString() + " 的为待送料（抓板完成），设置允许抓料标志为false");
                    // Blocks the calling thread for 1.5 s after a successful capture finish.
                    Thread.Sleep(1500);
                }
                
                

            }
            catch (Exception ex)
            {
                SL.CurSlLog = "玻镁板支线，送料前抓板完成处理异常，" + ex.Message;
            }
        }

    }
}
