/*
 * Handles the pick side of the bottom board line for one device pass. DoCapFinishProcess answers
 * the PLC's pick-finished flag by moving the picking rows to Cfinish through BBmCapRepo.
 * DoCapRequestProcess answers a pick request by writing the next pick's id, count and length to
 * the PLC and then moving its rows to picking. The two methods share _lastWriteCapDate to space
 * out repeated writes, and BBmOpThread calls finish before request in each pass. Failures are
 * reported through d.Cap.CurCapLog rather than thrown.
 */
using Com.Welrivex.Db;
using Com.Welrivex.Device;
using System;
using System.Linq;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 底玻镁板支线，抓取处理
    /// </summary>
    internal class BBmCapHandle
    {
        private BBmCapRepo _repo;
        /// <summary>
        /// 底玻镁板支线最近写入PLC数据的时间
        /// </summary>
        private DateTime _lastWriteCapDate;

        public BBmCapHandle()
        {
            _repo = new BBmCapRepo();
            // Starts at DateTime's minimum value, so the first write-interval check in
            // DoCapRequestProcess passes at once.
            this._lastWriteCapDate = new DateTime();
        }



        public void DoCapFinishProcess(BmBaseDevice d)
        {
            try
            {
                if (d.Cap.CapFinishFlag)
                {
                    // Cleared before the lookup, so the old pick text is gone even if the lookup
                    // or the update below fails.
                    d.Cap.CurCapData = string.Empty;
                    var capFinishResult = _repo.GetCapVmByCapIng();
                    if (capFinishResult == null)
                    {
                        d.Cap.SetCapFinishAction(true);//没有正在抓取中的数据
                        return;
                    }

                    // The finish reply is set only once the rows reach Cfinish; if the update
                    // fails it stays unset and the flag is handled again on the next pass.
                    if (_repo.UpdateCapFinish(capFinishResult.CapId))
                    {
                        d.Cap.SetCapFinishAction(true);
                    }
                }
                var id = d.Cap.PutFinishId;//抓取完成请求
            }
            catch (Exception ex)
            {
                d.Cap.CurCapLog = "底玻镁板支线，抓取完成处理异常，" + ex.Message;
            }
        }
        public void DoCapRequestProcess(BmBaseDevice d)
        {
            try
            {

                // With no request pending, the only step is to clear a request reply that is still
                // set, which ends the handshake.
                if (!d.Cap.CapRequestFlag)
                {
                    if (d.Cap.CapWriteRequestAction)
                    {
                        d.Cap.SetCapRequestAction(false);//写请求应答为false
                    }
                    return;
                }
                if (d.Cap.CapWriteFinishAction)
                {
                    d.Cap.SetCapFinishAction(false);//写完成应答为false
                }
                // Example with WriteInterval 5: after a write at t=0 with the reply still set, a
                // request seen at t=3 returns here and one at t=5 goes on.
                if (d.Cap.CapWriteRequestAction)
                {
                    //等待答位False ,此时写数据需至少间隔5秒.
                    if (DateTime.Now.Subtract(this._lastWriteCapDate).TotalSeconds < BBmOpThread.WriteInterval)
                    {
                        return;
                    }
                }
                var capResult = _repo.GetCapVmByInit();
                if (capResult == null)
                {
                    return;//没有等待下发的抓取数据
                }
                if (!capResult.VaildSuccess(out string msg))
                {
                    d.Cap.CurCapLog = "底玻镁板支线线程，" + msg;
                    return;
                }
                // All three writes run before the check, so a failed id write does not stop the
                // count and length writes.
                var b1 = d.Cap.WriteCapId(capResult.CapId);
                var b2 = d.Cap.WriteCapCount(capResult.Count);
                var b3 = d.Cap.WriteCapLength(capResult.Length);
                if (new[] { b1, b2, b3 }.All(x => x))
                {
                    // The rows move to picking before the reply is set, and the reply waits on that
                    // update; a picking pick is the one sent again if the reply fails.
                    if (this._repo.UpdateCapIng(capResult.CapId) && d.Cap.SetCapRequestAction(true))
                    {
                        // Recorded only after the reply is set, so the interval counts from the
                        // last complete handshake.
                        this._lastWriteCapDate = DateTime.Now;
                        d.Cap.CurCapData = capResult.ToString();
                        Common.LogHelper.Info($"写入抓取数据内容为：抓取ID:{capResult.CapId} 抓取次数:{capResult.Count} 抓取长度:{capResult.Length} 请求应答:True");
                    }
                }
                else
                {
                    d.Cap.CurCapLog = "底玻镁板支线写抓取PLC数据失败";
                }

            }
            catch (Exception ex)
            {
                d.Cap.CurCapLog = "底玻镁板支线，抓取请求处理异常，" + ex.Message;
            }
        }
    }
}
