/*
 * Exercises the fax-sending dialog end to end. Each test builds a fresh frmSendFax on a temporary
 * document and drives its controls and private handlers by name. It then checks the fax table the
 * form returns, the messages and child dialogs it raises, and the state of its two worker threads.
 * The constructor and Dispose bracket every test, and Dispose stops any thread still alive before
 * the form and its file go away. Tests that send wait in LoopsEnded until both threads finish, and
 * they read shared rows under a lock on their table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RENRILIA.Cargo.NetFax.Tests
{
    /// <summary>
    /// The dialog as the calling program opens it, on a document of its own.
    /// </summary>
    public class frmSendFaxTests : IDisposable
    {
        /// <summary>
        /// A new dialog is created per test instance; xUnit creates one instance for each test, so
        /// no form state carries from one test to the next.
        /// </summary>
        private frmSendFax form = new frmSendFax();

        public frmSendFaxTests()
        {
            Ui.StartService();
            // The path is set and the file written before Show, so whatever the form does when it
            // is shown already finds the document in place.
            form.pathFile = Path.GetTempFileName();
            File.WriteAllText(form.pathFile, "fax document");
            form.Show();
            // Pumps pending window messages so the shown form finishes its layout before a test
            // reads control positions or sizes.
            Application.DoEvents();
        }

        public void Dispose()
        {
            Ui.StopAnswering();
            // Both worker threads are looked up by field name; either may be null when the test
            // never sent, which the null check covers.
            foreach (string loop in new string[] { "pri_threadSubmit", "pri_threadSend" })
            {
                Thread thread = Ui.Get<Thread>(form, loop);
                if (thread != null && thread.IsAlive)
                {
                    // Only after a failure: Mono may crash on an aborted thread.
                    thread.Abort();
                    // Join waits for the aborted thread to finish, so the form is not disposed
                    // while that thread may still touch it.
                    thread.Join();
                }
            }
            form.Dispose();
            // The file is deleted after the form is disposed, using the path the form still holds.
            File.Delete(form.pathFile);
        }

        [Fact]
        public void OpensWithTheParameterPanelHidden()
        {
            // A panel whose left edge lies at or beyond the client width is outside the visible
            // area; this is how hidden is checked here and in the next test.
            Assert.True(Ui.Get<GroupBox>(form, "groupBox1").Left >= form.ClientSize.Width);
        }

        [Fact]
        public void ParameterLinkShowsThePanelAndHidesItAgain()
        {
            GroupBox panel = Ui.Get<GroupBox>(form, "groupBox1");
            // The click handler toggles: the first call widens the form to 1060 and brings the
            // panel in, and the second narrows it back to 511 and pushes it out.
            Ui.Call(form, "labConfig_Click", null, null);
            Assert.Equal(1060, form.Width);
            Assert.True(panel.Left < form.ClientSize.Width);
            Ui.Call(form, "labConfig_Click", null, null);
            Assert.Equal(511, form.Width);
            Assert.True(panel.Left >= form.ClientSize.Width);
        }

        [Fact]
        public void ExitClosesTheDialog()
        {
            // Pressing exit must leave the form disposed, not merely hidden.
            Ui.Get<Button>(form, "btnCancel").PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void PartnerFaxNumberIsAddedWithoutHyphensAndSpaces()
        {
            TextBox numbers = Ui.Get<TextBox>(form, "txtFaxNumList");
            numbers.Text = "01012345678";
            // The delegate acts on the selection dialog: it records each row's name and fax, picks
            // the second row's fax cell and confirms, and the string it returns is what said[0] is
            // compared with.
            List<string> said = Ui.Answer(delegate(Form select)
            {
                DataGridView grid = (DataGridView)select.Controls["grid"];
                List<string> names = new List<string>();
                foreach (DataGridViewRow row in grid.Rows)
                {
                    names.Add(row.Cells["CoagentNameCN"].Value + " " + row.Cells["CoagentFax"].Value);
                }
                grid.CurrentCell = grid.Rows[1].Cells["CoagentFax"];
                ((Button)select.Controls["btnOK"]).PerformClick();
                return string.Join("; ", names);
            });
            Ui.Get<Button>(form, "UBSelectCoagent").PerformClick();
            Assert.Equal("上海海联货运代理有限公司 021-6888-1234; 宁波港通物流有限公司 0574 8765 4321; "
                + "深圳远达国际货运有限公司 0755-2666 8888", said[0]);
            // The second row's fax is appended after a semicolon with its spaces removed, while
            // the number typed earlier stays first.
            Assert.Equal("01012345678;057487654321", numbers.Text);
        }

        [Fact]
        public void ConfigButtonOpensTheSettingsOnTheDocumentPath()
        {
            List<string> said = Ui.Answer(delegate(Form config)
            {
                config.Close();
                // The text is read after Close; the assertion checks that the settings dialog was
                // opened on the document path.
                return ((frmConfig)config).txtFaxFilePath.Text;
            });
            Ui.Call(form, "btnConfig_Click", null, null);
            Assert.Equal(form.pathFile, said[0]);
        }

        private bool LoopsEnded()
        {
            // True only once both send threads have stopped; both fields must already be set, so
            // this is used only after a send has started.
            return Ui.WaitFor(() => !Ui.Get<Thread>(form, "pri_threadSubmit").IsAlive && !Ui.Get<Thread>(form, "pri_threadSend").IsAlive);
        }

        [Fact]
        public void SendSubmitsEachNumberAndFollowsItToItsEnd()
        {
            // The stand-in refuses 1.5, which passes the dialog's check.
            Ui.Get<TextBox>(form, "txtFaxNumList").Text = "01012345678;02087654321,208;1.5";
            Ui.Get<Button>(form, "btnSendFax").PerformClick();
            Assert.True(LoopsEnded());
            DataTable faxes = form.funsenddt();
            // The first two numbers, including the one with a comma-separated extension, must be
            // both submitted and sent; the third row must show a submit failure and a reason
            // starting with the error-code prefix.
            for (int i = 0; i < 2; i++)
            {
                Assert.Equal("提交成功", faxes.Rows[i]["submitcn"]);
                Assert.Equal("发送成功", faxes.Rows[i]["sendcn"]);
            }
            Assert.Equal("提交失败", faxes.Rows[2]["submitcn"]);
            Assert.StartsWith("错误代码：", faxes.Rows[2]["failedReason"].ToString());
            // With no time picked, the fax is sent now.
            Assert.InRange(DateTime.Parse(form.funsendfax().SendTime), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        /// <summary>
        /// Each case leaves one input bad: the number list, the resend interval, or a send time
        /// sendInDays away, where zero leaves the picker untouched. The refusal text must match,
        /// and pri_threadSubmit must stay null, which shows no thread was started.
        /// </summary>
        [Theory]
        [InlineData("", "3", 0, "请至少输入一个传真号码")]
        [InlineData("01012345678;010-1234", "3", 0, "传真号码'010-1234'格式错误，请更改")]
        [InlineData("01012345678;01012345678", "3", 0, "传真号码'01012345678'有重复")]
        [InlineData("01012345678", "3a", 0, "重发间隔时间'3a'格式错误，请更改")]
        [InlineData("01012345678", "1.5", 0, "重发间隔时间'1.5'格式错误，请更改")]
        [InlineData("01012345678", "31", 0, "重发间隔时间为30分钟以内，请重新设定")]
        [InlineData("01012345678", "3", -1, "发送时间早于当前时间，请重新设定")]
        [InlineData("01012345678", "3", 32, "发送时间大于当前时间超过一个月，请重新设定")]
        public void SendRefusesWhatItsChecksFind(string numbers, string resendInterval, int sendInDays, string message)
        {
            Ui.Get<TextBox>(form, "txtFaxNumList").Text = numbers;
            Ui.Get<TextBox>(form, "txtResendTimes").Text = resendInterval;
            if (sendInDays != 0)
            {
                Ui.Get<UCDateTimePick>(form, "ucDateTimePick1").DateTimeValue = DateTime.Now.AddDays(sendInDays).ToString("yyyy-MM-dd HH:mm:ss");
            }
            List<string> said = Ui.Answer(Ui.Press("OK"));
            Ui.Get<Button>(form, "btnSendFax").PerformClick();
            Assert.Equal(message, said[0]);
            Assert.Null(Ui.Get<Thread>(form, "pri_threadSubmit"));
        }

        [Fact]
        public void ScheduledSendTimeIsPickedAndSentAsSendTime()
        {
            UCDateTimePick picker = Ui.Get<UCDateTimePick>(form, "ucDateTimePick1");
            Ui.Get<CheckBox>(form, "checkBox1").Checked = true;
            // The picker's private mouse handler opens its calendar before the date and time are
            // set and confirmed; five seconds ahead keeps the time in the future through the send
            // check.
            Ui.Call(picker, "txtDateTimeValue_MouseDown", null, null);
            DateTime later = DateTime.Now.AddSeconds(5);
            picker.monthCalendar1.SetDate(later.Date);
            picker.dateTimePicker1.Value = later;
            Ui.Get<Button>(picker, "btnOK").PerformClick();
            string picked = later.ToString("yyyy-MM-dd HH:mm:ss");
            Assert.Equal(picked, Ui.Get<TextBox>(picker, "txtDateTimeValue").Text);

            Ui.Get<TextBox>(form, "txtFaxNumList").Text = "01012345678";
            // Should the time have passed meanwhile, the refusal is answered, not left open.
            List<string> said = Ui.Answer(Ui.Press("OK"));
            Ui.Get<Button>(form, "btnSendFax").PerformClick();
            // No message may have been shown, so the future time passed every check.
            Assert.Empty(said);
            Assert.Equal(picked, form.funsendfax().SendTime);
            DataRow fax = form.funsenddt().Rows[0];
            // Before the picked time the row must reach the expected in-progress status with
            // sendflg "0".
            Assert.True(Ui.WaitFor(delegate()
            {
                // Read in the status loop's turn.
                lock (fax.Table)
                {
                    return fax["sendcn"].ToString() == "正在发送" && fax["sendflg"].ToString() == "0";
                }
            }));
            Assert.True(LoopsEnded());
            Assert.Equal("发送成功", fax["sendcn"]);
            // Completion must come no earlier than the picked time.
            Assert.True(DateTime.Now >= DateTime.Parse(picked));
        }

        [Fact]
        public void UnansweredSubmissionShowsTheRequestXmlOnYesAndGoesOn()
        {
            // The stand-in cannot read a request whose page header holds a bare "&", and answers
            // it with a fault.
            Ui.Get<TextBox>(form, "txtPageHead").Text = "To: A&B";
            Ui.Get<TextBox>(form, "txtFaxNumList").Text = "01012345678;02087654321";
            // The delegates handle, in turn, the first failure prompt with Yes, the request XML
            // dialog, and the second failure with No; the assertions read their results as
            // said[0], said[1] and said[2].
            List<string> said = Ui.Answer(Ui.Press("Yes"), delegate(Form shown)
            {
                shown.Close();
                return ((frmReturnXML)shown).INPUTXML;
            }, Ui.Press("No"));
            Ui.Get<Button>(form, "btnSendFax").PerformClick();
            Assert.True(Ui.WaitFor(() => said.Count == 3));
            Assert.StartsWith("传真提交失败，失败原因：", said[0]);
            Assert.Contains("<ActionCode>Fax01</ActionCode>", said[1]);
            // The request XML shown holds the header text with its bare ampersand, exactly as it
            // was typed.
            Assert.Contains("<PageHead>To: A&B</PageHead>", said[1]);
            Assert.StartsWith("传真提交失败，失败原因：", said[2]);
            Assert.True(LoopsEnded());
            // Both numbers end as submit failures with a send-failure reason, so answering No to
            // the second prompt still lets both loops finish.
            foreach (DataRow fax in form.funsenddt().Rows)
            {
                Assert.Equal("提交失败", fax["submitcn"]);
                Assert.StartsWith("传真发送失败，失败原因：", fax["failedReason"].ToString());
            }
        }

        [Fact]
        public void SendingAgainLeavesTheFirstFaxesToTheirEnd()
        {
            TextBox numbers = Ui.Get<TextBox>(form, "txtFaxNumList");
            numbers.Text = "01012345678;02087654321";
            Ui.Get<Button>(form, "btnSendFax").PerformClick();
            // The first send's table is kept so its rows can still be checked after the second
            // send starts.
            DataTable first = form.funsenddt();
            // Sent again while the first send's loops still run.
            numbers.Text = "075512345678";
            Ui.Get<Button>(form, "btnSendFax").PerformClick();
            Assert.True(LoopsEnded());
            Assert.Equal("发送成功", form.funsenddt().Rows[0]["sendcn"]);
            Assert.True(Ui.WaitFor(delegate()
            {
                // Locked because the first send's threads may still be writing these rows.
                lock (first)
                {
                    return first.Rows[0]["sendcn"].ToString() == "发送成功" && first.Rows[1]["sendcn"].ToString() == "发送成功";
                }
            }));
        }

        [Fact]
        public void FailedLoginEndsBothLoops()
        {
            // Nothing listens on port 1 of this machine.
            Ui.ServiceAt(1);
            try
            {
                Ui.Get<TextBox>(form, "txtFaxNumList").Text = "01012345678;02087654321";
                List<string> said = Ui.Answer(Ui.Press("OK"));
                Ui.Get<Button>(form, "btnSendFax").PerformClick();
                Assert.True(Ui.WaitFor(() => said.Count == 1));
                // The login failure is reported once as a single message, and both loops must then
                // end.
                Assert.StartsWith("提交失败，失败原因：会话建立失败", said[0]);
                Assert.True(LoopsEnded());
            }
            finally
            {
                // Restores the normal service port even when an assertion fails, so later tests
                // reach the service again.
                Ui.ServiceAt(Ui.ServicePort);
            }
        }

        [Fact]
        public void UntickedScheduleSendsNow()
        {
            // A past time is set while the box is ticked and then unticked; the send must ignore
            // that time, raise no message and send now.
            Ui.Get<CheckBox>(form, "checkBox1").Checked = true;
            Ui.Get<UCDateTimePick>(form, "ucDateTimePick1").DateTimeValue = DateTime.Now.AddSeconds(-1).ToString("yyyy-MM-dd HH:mm:ss");
            Ui.Get<CheckBox>(form, "checkBox1").Checked = false;
            Ui.Get<TextBox>(form, "txtFaxNumList").Text = "01012345678";
            List<string> said = Ui.Answer(Ui.Press("OK"));
            Ui.Get<Button>(form, "btnSendFax").PerformClick();
            Assert.Empty(said);
            Assert.InRange(DateTime.Parse(form.funsendfax().SendTime), DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.True(LoopsEnded());
        }

        [Fact]
        public void SetConfigurationSavesAnAppSettingOfTheProgram()
        {
            string value = Guid.NewGuid().ToString();
            // SetConfiguration writes to the executable's config file, which is reopened from disk
            // here; a fresh random value keeps a value saved by an earlier run from passing the
            // check.
            frmSendFax.SetConfiguration("FaxSetting", value);
            Configuration saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            Assert.Equal(value, saved.AppSettings.Settings["FaxSetting"].Value);
        }
    }
}
