using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Com.Toolkit.Plc;
using Com.Toolkit.ThreadEx;
using Com.Welrivex.Db;
using Com.Welrivex.Device;
using Dapper;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Com.Welrivex.Handler.Tests
{
    /// <summary>
    /// Each test starts from the shipped settings, empty tables in the test database, and the PLC's
    /// own flags and this program's replies down.
    /// </summary>
    public abstract class TestBase
    {
        protected TestBase()
        {
            ParamJsonRepo.Load(Path.Combine(AppContext.BaseDirectory, "appsettings.json"));
            var builder = new MySqlConnectionStringBuilder(ParamJsonRepo.GetValue<string>("ConnectionString")) { Database = "welrivex_test" };
            DbManager.Init(builder.ConnectionString);
            using var conn = DbManager.Open();
            conn.Execute("TRUNCATE BBmOp; TRUNCATE TBmOp; TRUNCATE MainOp; TRUNCATE Batch;");
            FailBBmUpdates(false);
            PlcStandIn.Connected = true;
            foreach (var tag in new[] { "SlRequestFlag", "SlFinishFlag", "SlCapRequsetFlag", "SLCapFinishFlag", "CapRequestFlag", "CapFinishFlag",
                "SlRequestAction", "SlFinishAction", "SlCapRequestAction", "CapRequestAction", "CapFinishAction" })
            {
                Plc($"ns=3;s=\"BBM_SL\".\"{tag}\"=false");
                Plc($"ns=3;s=\"BBM_CAP\".\"{tag}\"=false");
                Plc($"ns=3;s=\"TBM_SL\".\"{tag}\"=false");
            }
        }

        protected static BBmSlEntity SL { get { return DeviceManager.Instance.BBm.SL; } }

        /// <summary>
        /// Sets a node as the PLC would, as typed on the stand-in's console.
        /// </summary>
        protected static void Plc(string line)
        {
            PlcStandIn.SetFromLine(line);
        }

        protected static T Node<T>(string nodeId)
        {
            return PlcStandIn.Read<T>(nodeId);
        }

        protected static void AddMainOp(int serialNo, DateTime createTime)
        {
            DbManager.MainOp.AddList(new List<MainOp> { new MainOp { SerialNo = serialNo, BatchId = 1, CreateTime = createTime } });
        }

        /// <summary>
        /// Bottom feed rows (SlLength, CutLength, CapId), SlId going on from the stored maximum, CompentLength 2500.
        /// </summary>
        protected static void AddBBmRows(EmDbState state, params (int length, int cut, int capId)[] rows)
        {
            var id = DbManager.BBmOp.GetMaxSlId();
            DbManager.BBmOp.AddList(rows.Select(row => new BBmOp { SerialNo = 1, SlId = ++id, SlLength = row.length, CutLength = row.cut, CapId = row.capId, CapCount = 2, CompentLength = 2500, State = (int)state }).ToList());
        }

        /// <summary>
        /// While on, every update of a BBmOp row fails, as on a dropped database connection.
        /// </summary>
        protected static void FailBBmUpdates(bool fail)
        {
            using var conn = DbManager.Open();
            conn.Execute(fail ? "CREATE TRIGGER FailBBmUpdate BEFORE UPDATE ON BBmOp FOR EACH ROW SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'update refused'" : "DROP TRIGGER IF EXISTS FailBBmUpdate");
        }

        protected static int[] BBmStates()
        {
            using var conn = DbManager.Open();
            return conn.Query<int>("SELECT State FROM BBmOp ORDER BY Id").ToArray();
        }

        /// <summary>
        /// Runs one pass of a worker thread, as its background thread would on a wake-up.
        /// </summary>
        protected class BBmPass : BBmOpThread
        {
            public BBmPass(BmBaseDevice device) : base(device)
            {
            }

            public void Run()
            {
                OnStateChanged(new TransferValueEvent<object>(null));
            }
        }

        protected class MainOpPass : MainOpThread
        {
            public void Run()
            {
                OnStateChanged(new TransferValueEvent<object>(null));
            }
        }
    }
}
