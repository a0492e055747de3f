/*
 * Manages the top board line's feed rows in the TBmOp table, with the same state steps and queries
 * as BBmSlRepo behind the same IBBmSlRepo members. Its rows carry no CapId or CapCount, and its
 * cut uses CapType OnlyBBmCap with false as the second CalculateCutVm argument. It reads the BBm*
 * size fields of SysParam, which DoVaild fills with TBm sizes when the position is not Above.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.Welrivex.Db;
using Com.Welrivex.Device;

namespace Com.Welrivex.Handler
{
    /// <summary>
    /// 面玻镁支线,数据管理
    /// </summary>
    internal class TBmSlRepo : IBBmSlRepo
    {
        /// <summary>
        /// The trim length passed as FirstBoardTrimLength, used only for the first serial number.
        /// </summary>
        const int StaggerCutLength = 300;
        public bool HaveNotFinishTask()
        {
            return DbManager.TBmOp.GetNotFinishCount() > 0;
        }

        public int HaveProductCount()
        {
            return DbManager.TBmOp.GetMaxSerialNo();
        }


        public bool IsNeedCreateData()
        {
            // Uses the same gate as BBmSlRepo: any rows waiting in Wcinit or Init block new data.
            int state = Convert.ToInt32(EmDbState.Wcinit);
            var initList = DbManager.TBmOp.GetByState(state);
            if (initList != null && initList.Count > 0)
            {
                return false;
            }
            state = Convert.ToInt32(EmDbState.Init);
            initList = DbManager.TBmOp.GetByState(state);
            if (initList != null && initList.Count > 0)
            {
                return false;
            }
            return true;
        }

        public List<WriteSlVm> GetSlVmByWaitCap()
        {
            int state = Convert.ToInt32(EmDbState.Wcinit);
            var waitCapList = DbManager.TBmOp.GetByState(state);
            if (waitCapList == null)
            {
                return null;
            }
            return waitCapList.OrderBy(x => x.Id).Select(x => WriteSlVm.CreateByDb(x)).ToList();
        }

        public WriteSlVm GetSlVmByInit()
        {
            // A lone Inging row is sent again before any Init row is taken; two or more give null
            // and a log entry on the TBm device.
            int state = Convert.ToInt32(EmDbState.Inging);
            var ingList = DbManager.TBmOp.GetByState(state);
            if (ingList != null && ingList.Count > 0)
            {
                if (ingList.Count == 1)
                {
                    return WriteSlVm.CreateByDb(ingList.First());
                }
                else
                {
                    DeviceManager.Instance.TBm.SL.CurSlLog = "已收到送料请求，但存在多条送料中的数据，请确认其中是否有已经完成送料的数据";
                    return null;
                }
            }
            state = Convert.ToInt32(EmDbState.Init);
            var initList = DbManager.TBmOp.GetByState(state);
            if (initList == null || initList.Count == 0)
            {
                return null;
            }
            return WriteSlVm.CreateByDb(initList.First());
        }

        public WriteSlVm GetSlVmBySlIng()
        {
            int state = Convert.ToInt32(EmDbState.Inging);
            var ingList = DbManager.TBmOp.GetByState(state);
            if (ingList == null || ingList.Count == 0)
            {
                return null;
            }
            // Only a single feeding row can be finished, and the result carries just Id, SlId and
            // State.
            if (ingList.Count > 1)
            {
                DeviceManager.Instance.TBm.SL.CurSlLog = "已收到送料完成标志，但存在多条送料中的数据，请确认其中是否有已经完成送料的数据";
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



        /// <summary>
        /// No state filter is applied here; all the listed ids go to Init in one update.
        /// </summary>
        public bool UpdateInitById(List<long> ids)
        {
            int state = Convert.ToInt32(EmDbState.Init);
            return DbManager.TBmOp.UpdateStateByIds(ids, state);
        }

        public bool UpdateSlFinishById(long id)
        {
            int state = Convert.ToInt32(EmDbState.Sfinish);
            return DbManager.TBmOp.UpdateStateById(id, state);
        }

        public bool UpdateSlIngById(long id)
        {
            int state = Convert.ToInt32(EmDbState.Inging);
            return DbManager.TBmOp.UpdateStateById(id, state);
        }



        public void AddSlData()
        {
            try
            {
                BmCutOpParamVm inputVm = new BmCutOpParamVm
                {
                    BmLength = SysParam.BBmLength,
                    BmProductLength = SysParam.ProductLength - SysParam.ProductInterval,
                    RemainLength = SysParam.BBmRemainLength,
                    RemainMinLength = SysParam.RemainBmmMinLength,
                    BmMinCutLength = SysParam.BBmCutMinLength,
                    CapMaxLength = SysParam.BBmCapMaxLength,
                    CompentCapFirstMaxLength = SysParam.CompentCapFirstMaxLength,
                    CapType = EmUseJqrCap.OnlyBBmCap
                };

                var op = DbManager.TBmOp;
                var serialNo = op.GetMaxSerialNo() + 1;
                // A serial number of 1 means GetMaxSerialNo returned 0, so only the first
                // generated run gets the stagger trim.
                if (serialNo == 1)
                {
                    inputVm.FirstBoardTrimLength = StaggerCutLength;
                }
                // The trim is set before this call so that the calculation sees it.
                var cutResult = BmCutOpHelper.Instance.CalculateCutVm(inputVm, false);

                var slId = op.GetMaxSlId();
                var dataList = new List<TBmOp>();
                // No CapId is assigned here: every piece of every cap gets only a rising SlId
                // under one SerialNo.
                foreach (var item in cutResult.CapList)
                {
                    foreach (var slItem in item.SlList)
                    {
                        TBmOp entity = new TBmOp
                        {
                            BatchId = 1,
                            SerialNo = serialNo,
                            SlId = ++slId,
                            SlLength = slItem.Length,
                            CompentLength = item.Length,
                            CutLength = slItem.CutLength,
                            LostFlag = slItem.LostFlag ? 1 : 0,
                            State = Convert.ToInt32(EmDbState.Wcinit)
                        };
                        dataList.Add(entity);
                    }
                }
                if (op.AddList(dataList))
                {
                    // Saved only after AddList succeeds; a failed save leaves
                    // SysParam.BBmRemainLength unchanged.
                    SysParam.BBmRemainLength = inputVm.CalculatedRemainLength;
                }
                else
                {
                    throw new Exception("生成面玻镁板送料数据失败");
                }
            }
            catch (Exception ex)
            {
                // Both the save failure and any other error come out with this prefix.
                throw new Exception($"生成面玻镁板送料数据异常，{ex.Message}");
            }
        }
    }
}
