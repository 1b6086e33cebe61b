using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace RENRILIA.Cargo.NetFax.Tests
{
    /// <summary>
    /// The dialog as the calling program opens it, on a document of its own.
    /// </summary>
    public class frmSendFaxTests : IDisposable
    {
        private frmSendFax form = new frmSendFax();

        public frmSendFaxTests()
        {
            form.pathFile = Path.GetTempFileName();
            File.WriteAllText(form.pathFile, "fax document");
            form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
            File.Delete(form.pathFile);
        }

        [Fact]
        public void OpensWithTheParameterPanelHidden()
        {
            Assert.True(Ui.Get<GroupBox>(form, "groupBox1").Left >= form.ClientSize.Width);
        }

        [Fact]
        public void ParameterLinkShowsThePanelAndHidesItAgain()
        {
            GroupBox panel = Ui.Get<GroupBox>(form, "groupBox1");
            Ui.Call(form, "labConfig_Click");
            Assert.Equal(1060, form.Width);
            Assert.True(panel.Left < form.ClientSize.Width);
            Ui.Call(form, "labConfig_Click");
            Assert.Equal(511, form.Width);
            Assert.True(panel.Left >= form.ClientSize.Width);
        }

        [Fact]
        public void ExitClosesTheDialog()
        {
            Ui.Get<Button>(form, "btnCancel").PerformClick();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void PartnerFaxNumberIsAddedWithoutHyphensAndSpaces()
        {
            TextBox numbers = Ui.Get<TextBox>(form, "txtFaxNumList");
            numbers.Text = "01012345678";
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
            Assert.Equal("01012345678;057487654321", numbers.Text);
        }

        [Fact]
        public void ConfigButtonOpensTheSettingsOnTheDocumentPath()
        {
            List<string> said = Ui.Answer(delegate(Form config)
            {
                config.Close();
                return ((frmConfig)config).txtFaxFilePath.Text;
            });
            Ui.Call(form, "btnConfig_Click");
            Assert.Equal(form.pathFile, said[0]);
        }

        [Fact]
        public void SetConfigurationSavesAnAppSettingOfTheProgram()
        {
            string value = Guid.NewGuid().ToString();
            frmSendFax.SetConfiguration("FaxSetting", value);
            Configuration saved = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            Assert.Equal(value, saved.AppSettings.Settings["FaxSetting"].Value);
        }
    }
}
