/*
 * Manages the bottom board line's feed rows in the BBmOp table. It reports whether new rows are
 * needed, picks the next feed row for the PLC, moves rows through their states and generates new
 * rows from the cut calculation. New rows start in Wcinit, go to Init through UpdateInitById, then
 * to Inging while feeding and to Sfinish when fed. After that, BBmCapRepo groups them into picks
 * by CapId.
 */
using Com.Welrivex.Db;
using Com.Welrivex.Device;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 底玻镁支线，数据管理
    /// </summary>
    internal class BBmSlRepo : IBBmSlRepo
    {
        public bool HaveNotFinishTask()
        {
            return DbManager.BBmOp.GetNotFinishCount() > 0;
        }

        /// <summary>
        /// Returns the highest SerialNo, which grows by one with each AddSlData call.
        /// </summary>
        public int HaveProductCount()
        {
            return DbManager.BBmOp.GetMaxSerialNo();
        }

        public bool IsNeedCreateData()
        {
            // New data is needed only when no rows wait in Wcinit or Init; a null query result
            // counts as none.
            int state = Convert.ToInt32(EmDbState.Wcinit);
            var initList = DbManager.BBmOp.GetByState(state);
            if (initList != null && initList.Count > 0)
            {
                return false;
            }
            state = Convert.ToInt32(EmDbState.Init);
            initList = DbManager.BBmOp.GetByState(state);
            if (initList != null && initList.Count > 0)
            {
                return false;
            }
            return true;
        }


        public List<WriteSlVm> GetSlVmByWaitCap()
        {
            int state = Convert.ToInt32(EmDbState.Wcinit);
            var waitCapList = DbManager.BBmOp.GetByState(state);
            // A null query result gives null and an empty result gives an empty list; rows come
            // back in ascending Id order.
            if (waitCapList == null)
            {
                return null;
            }
            return waitCapList.OrderBy(x => x.Id).Select(x => WriteSlVm.CreateByDb(x)).ToList();
        }

        public WriteSlVm GetSlVmByInit()
        {
            // A single row still in Inging is returned again, so an unanswered feed is repeated;
            // the first Init row is taken only when none is feeding.
            int state = Convert.ToInt32(EmDbState.Inging);
            var ingList = DbManager.BBmOp.GetByState(state);
            if (ingList != null && ingList.Count > 0)
            {
                if (ingList.Count == 1)
                {
                    return WriteSlVm.CreateByDb(ingList.First());
                }
                else
                {
                    DeviceManager.Instance.BBm.SL.CurSlLog = "已收到送料请求，但存在多条送料中的数据，请确认其中是否有已经完成送料的数据";
                    return null;
                }
            }
            state = Convert.ToInt32(EmDbState.Init);
            var initList = DbManager.BBmOp.GetByState(state);
            if (initList == null || initList.Count == 0)
            {
                return null;
            }
            return WriteSlVm.CreateByDb(initList.First());
        }

        public WriteSlVm GetSlVmBySlIng()
        {
            int state = Convert.ToInt32(EmDbState.Inging);
            var ingList = DbManager.BBmOp.GetByState(state);
            if (ingList == null || ingList.Count == 0)
            {
                return null;
            }
            // More than one feeding row makes the finish flag ambiguous, so nothing is finished
            // until the data is checked.
            if (ingList.Count > 1)
            {
                DeviceManager.Instance.BBm.SL.CurSlLog = "已收到送料完成标志，但存在多条送料中的数据，请确认其中是否有已经完成送料的数据";
                return null;
            }
            var first = ingList.First();
            return new WriteSlVm
            {
                Id = first.Id,
                SlId = Convert.ToInt16(first.SlId),
                State = first.State
            };
        }



        public bool UpdateInitById(List<long> ids)
        {
            int state = Convert.ToInt32(EmDbState.Init);
            return DbManager.BBmOp.UpdateStateByIds(ids, state);
        }

        public bool UpdateSlIngById(long id)
        {
            int state = Convert.ToInt32(EmDbState.Inging);
            return DbManager.BBmOp.UpdateStateById(id, state);
        }

        public bool UpdateSlFinishById(long id)
        {
            int state = Convert.ToInt32(EmDbState.Sfinish);
            return DbManager.BBmOp.UpdateStateById(id, state);
        }

        public void AddSlData()
        {
            try
            {
                // The cut aims at the product length less the product interval and starts from the
                // stored remaining board length.
                BmCutOpParamVm inputVm = new BmCutOpParamVm
                {
                    BmLength = SysParam.BBmLength,
                    BmProductLength = SysParam.ProductLength - SysParam.ProductInterval,
                    RemainLength = SysParam.BBmRemainLength,
                    RemainMinLength = SysParam.RemainBmmMinLength,
                    BmMinCutLength = SysParam.BBmCutMinLength,
                    CapMaxLength = SysParam.BBmCapMaxLength,
                    CompentCapFirstMaxLength = SysParam.CompentCapFirstMaxLength,
                    CapType = EmUseJqrCap.BBmAndTbmCap
                };
                var cutResult = BmCutOpHelper.Instance.CalculateCutVm(inputVm, true);
                var op = DbManager.BBmOp;
                // Ids continue from the table's current maxima, so each call's rows share one new
                // SerialNo while CapId and SlId keep rising across calls.
                var serialNo = op.GetMaxSerialNo() + 1;
                var capId = op.GetMaxCapId();
                var slId = op.GetMaxSlId();
                var dataList = new List<BBmOp>();
                int capCount = cutResult.CapList.Count();
                // Example: with max CapId 7 and max SlId 30, caps of two feed pieces and one feed
                // piece give CapIds 8, 8, 9, SlIds 31, 32, 33 and CapCount 2 on each row.
                foreach (var item in cutResult.CapList)
                {
                    capId += 1;
                    foreach (var slItem in item.SlList)
                    {
                        BBmOp entity = new BBmOp
                        {
                            BatchId = 1,
                            SerialNo = serialNo,
                            SlId = ++slId,
                            SlLength = slItem.Length,
                            CompentLength = item.Length,
                            CutLength = slItem.CutLength,
                            LostFlag = slItem.LostFlag ? 1 : 0,
                            CapCount = capCount,
                            CapId = capId,
                            State = Convert.ToInt32(EmDbState.Wcinit)
                        };
                        dataList.Add(entity);
                    }
                }
                if (op.AddList(dataList))
                {
                    // The stored remaining length moves on only after the rows are saved, so a
                    // failed save leaves it for the next try.
                    SysParam.BBmRemainLength = cutResult.RemianBmmLength;
                }
                else
                {
                    throw new Exception("生成底玻镁板送料数据失败");
                }
            }
            catch (Exception ex)
            {
                // Errors, including the save failure above, are rethrown with this prefix, so a
                // save failure carries both messages.
                throw new Exception($"生成底玻镁板送料数据异常，{ex.Message}");
            }
        }
    }
}
