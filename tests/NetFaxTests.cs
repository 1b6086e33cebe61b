using System;
using System.Data;
using System.IO;
using RENRILIA.Base.Base;
using Xunit;

namespace RENRILIA.Cargo.NetFax.Tests
{
    /// <summary>
    /// NetFax as frmSendFax calls it, on rows of the dialog's own table, against the stand-in fax
    /// service.
    /// </summary>
    public class NetFaxTests : IDisposable
    {
        /// <summary>
        /// Saved so that Dispose can restore it. Without this, tests that run later would keep the
        /// deleted temporary folder as startupPath.
        /// </summary>
        private string shippedFolder = Helper.startupPath;
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GUID-named folder.
        /// </summary>
        private string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private string document;

        public NetFaxTests()
        {
            // Starts the server only on the first call. Later constructors reuse the same server,
            // so batch numbers keep counting up across tests.
            Ui.StartService();
            Directory.CreateDirectory(folder);
            document = Path.Combine(folder, "fax.txt");
            File.WriteAllText(document, "fax document");
        }

        public void Dispose()
        {
            Helper.startupPath = shippedFolder;
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The form serves only to reach its private methods. The returned table outlives the
        /// disposed form, and the tests then use one row for each number given.
        /// </summary>
        private static DataTable FaxList(params string[] numbers)
        {
            using (frmSendFax form = new frmSendFax())
            {
                return (DataTable)Ui.Call(form, "funSetFaxList", numbers, Ui.Call(form, "initDataTable"));
            }
        }

        /// <summary>
        /// Fixed settings: three resends, a delay of 1, and sendTime formatted as yyyy-MM-dd
        /// HH:mm:ss. strErr and strInputXML start empty, so a test can tell whether the call wrote
        /// them. The tests check the returned code against 0, -1 or -2.
        /// </summary>
        private static int Send(DataRow row, string pathFile, DateTime sendTime, out string strErr, out string strInputXML)
        {
            NetFax netfax = new NetFax();
            netfax.Pathfile = pathFile;
            SendFax sendfax = new SendFax();
            sendfax.PageHead = "To: From:";
            sendfax.Footer = "";
            sendfax.SendTime = sendTime.ToString("yyyy-MM-dd HH:mm:ss");
            sendfax.ResendTimes = "3";
            sendfax.ResendDelay = "1";
            DataRow outputrow = null;
            strErr = "";
            strInputXML = "";
            return netfax.funSendFaxSingle(row, ref outputrow, sendfax, ref strErr, ref strInputXML);
        }

        /// <summary>
        /// Always points startupPath at the temporary folder. With null hosts no FaxConfigHost.xml
        /// is written, so the folder holds no config.
        /// </summary>
        private void UseConfig(string hosts)
        {
            Helper.startupPath = folder;
            if (hosts != null)
            {
                File.WriteAllText(Path.Combine(folder, "FaxConfigHost.xml"), "<FaxConfig>" + hosts + "</FaxConfig>");
            }
        }

        [Fact]
        public void AcceptedFaxesAreFollowedToTheirEnd()
        {
            DataTable faxes = FaxList("01012345678", "02087654321", "075512345678,208");
            string strErr, strInputXML;
            Assert.Equal(0, Send(faxes.Rows[0], document, DateTime.Now, out strErr, out strInputXML));
            string empty = Path.Combine(folder, "empty.txt");
            File.WriteAllText(empty, "");
            Assert.Equal(0, Send(faxes.Rows[1], empty, DateTime.Now, out strErr, out strInputXML));
            Assert.Equal(0, Send(faxes.Rows[2], document, DateTime.Now.AddHours(1), out strErr, out strInputXML));
            foreach (DataRow row in faxes.Rows)
            {
                Assert.Equal("1", row["submitflg"]);
                Assert.Equal("提交成功", row["submitcn"]);
                Assert.NotEqual("", row["BatchNo"]);
                Assert.NotEqual("", row["RefID"]);
                // The same row object comes back updated in place, which the sendflg checks below
                // rely on.
                Assert.Same(row, new NetFax().funCheckSendState(row));
            }
            Assert.Equal("1", faxes.Rows[0]["sendflg"]);
            Assert.Equal("发送成功", faxes.Rows[0]["sendcn"]);
            Assert.Equal("-1", faxes.Rows[1]["sendflg"]);
            Assert.Equal("发送失败", faxes.Rows[1]["sendcn"]);
            Assert.Equal("失败原因：文件不存在", faxes.Rows[1]["failedReason"]);
            Assert.Equal("0", faxes.Rows[2]["sendflg"]);
            // The stand-in cannot read a query whose batch number holds a bare "&", and answers it
            // with a fault: the fax stays unfinished.
            faxes.Rows[2]["BatchNo"] = "B&1";
            Assert.Same(faxes.Rows[2], new NetFax().funCheckSendState(faxes.Rows[2]));
            Assert.Equal("0", faxes.Rows[2]["sendflg"]);
        }

        [Fact]
        public void RefusedSendEndsTheFax()
        {
            DataTable faxes = FaxList("1.5");
            string strErr, strInputXML;
            Assert.Equal(0, Send(faxes.Rows[0], document, DateTime.Now, out strErr, out strInputXML));
            Assert.Equal("", strInputXML);
            Assert.Equal("-1", faxes.Rows[0]["submitflg"]);
            Assert.Equal("提交失败", faxes.Rows[0]["submitcn"]);
            Assert.StartsWith("错误代码：103      错误信息：", faxes.Rows[0]["failedReason"].ToString());
        }

        [Fact]
        public void RefusedLoginSendsAndQueriesNothing()
        {
            UseConfig("<Hosts><HostType>AppKey</HostType><HostName>RENRILIA</HostName></Hosts>");
            DataTable faxes = FaxList("01012345678");
            string strErr, strInputXML;
            Assert.Equal(-1, Send(faxes.Rows[0], document, DateTime.Now, out strErr, out strInputXML));
            Assert.Equal("会话建立失败，失败原因：AppKey或LoginCode为空", strErr);
            Assert.Equal("0", faxes.Rows[0]["submitflg"]);
            // Marking the row as submitted shows that, with no session, the state check leaves
            // sendflg at 0 and copies the login failure into failedReason.
            faxes.Rows[0]["submitflg"] = "1";
            new NetFax().funCheckSendState(faxes.Rows[0]);
            Assert.Equal("0", faxes.Rows[0]["sendflg"]);
            Assert.Equal("会话建立失败，失败原因：AppKey或LoginCode为空", faxes.Rows[0]["failedReason"]);
        }

        [Fact]
        public void MissingConfigFileSendsAndQueriesNothing()
        {
            UseConfig(null);
            DataTable faxes = FaxList("01012345678");
            string strErr, strInputXML;
            // With no FaxConfigHost.xml the expected return is -2, and the state check then gives
            // null instead of the row.
            Assert.Equal(-2, Send(faxes.Rows[0], document, DateTime.Now, out strErr, out strInputXML));
            Assert.Equal("参数配置文件不存在", strErr);
            Assert.Null(new NetFax().funCheckSendState(faxes.Rows[0]));
        }
    }
}
