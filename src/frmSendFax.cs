/*
 * Collects fax numbers and send settings, validates them, and turns each number into one row of a
 * per-send DataTable that the grid shows. After the grid is bound, two background threads work on
 * that table: funSubmitFax hands each row to a NetFax instance together with the shared SendFax
 * settings and writes submitflg, and funSendFlg polls the send state of submitted rows and writes
 * sendflg. For both flags, "0" means the row is still pending, and "1" or "-1" ends that row's
 * turn. The threads meet only through the table's row fields and its lock, and both rebind the
 * grid as they go.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using RENRILIA.Base.Base;
using RENRILIA.Base.Common;
using System.Threading;
using System.Configuration;
namespace RENRILIA.Cargo.NetFax
{
    public class frmSendFax : Form
    {
        public frmSendFax()
        {
            InitializeComponent();
            // CheckForIllegalCrossThreadCalls is static, so this applies to every control in the
            // process. It lets the worker threads assign dataGridView1.DataSource directly without
            // the cross-thread check throwing.
            Control.CheckForIllegalCrossThreadCalls = false;
        }

        /// <summary>
        /// Validation runs in a fixed order: list present, each number numeric, no duplicates,
        /// resend interval, then send time. Any failure shows a warning and returns before the grid
        /// is rebound or any thread starts.
        /// </summary>
        private void btnSendFax_Click(object sender, EventArgs e)
        {
            string[] strFaxNumList;
            string strFaxNum = "";
            // The field is replaced even when validation later fails, so funsenddt returns an
            // empty table after a rejected click.
            senddt = initDataTable();

            if (txtFaxNumList.Text == "")
            {
                MessageBox.Show("请至少输入一个传真号码", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // The split does not trim, so a trailing ';' yields an empty entry. For example,
            // "0101;" gives ["0101", ""], and the format check then reports the empty number.
            strFaxNumList = funGetFaxNumList();

            if (!funCheckFaxNumFormat(strFaxNumList, ref strFaxNum))
            {
                MessageBox.Show("传真号码'" + strFaxNum + "'格式错误，请更改", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (!funCheckSameFaxNum(strFaxNumList, ref strFaxNum))
            {
                MessageBox.Show("传真号码'" + strFaxNum + "'有重复", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            sendfax.PageHead = txtPageHead.Text;
            sendfax.Footer = txtFooter.Text;

            // An empty box skips both checks, and the empty string is still stored in ResendTimes
            // below.
            if (txtResendTimes.Text != "")
            {
                if (!funCheckResendTimesFormat(txtResendTimes.Text))
                {
                    MessageBox.Show("重发间隔时间'" + txtResendTimes.Text + "'格式错误，请更改", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                // int.Parse cannot fail here because funCheckResendTimesFormat has already parsed
                // the same text.
                if (int.Parse(txtResendTimes.Text) > 30)
                {
                    MessageBox.Show("重发间隔时间为30分钟以内，请重新设定", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            sendfax.ResendTimes = txtResendTimes.Text;
            sendfax.ResendDelay = comResendDelay.Text;

            // The value is a string. It is null unless the scheduled-send box is ticked; see
            // checkBox1_CheckedChanged.
            if (ucDateTimePick1.DateTimeValue != null)
            {
                // Each of the three calls re-parses the text and reads DateTime.Now afresh.
                if (funCheckSendTimeFormat(ucDateTimePick1.DateTimeValue) == -1)
                {
                    MessageBox.Show("发送时间'" + ucDateTimePick1.DateTimeValue + "'格式错误，请更改", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (funCheckSendTimeFormat(ucDateTimePick1.DateTimeValue) == -2)
                {
                    MessageBox.Show("发送时间早于当前时间，请重新设定", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                if (funCheckSendTimeFormat(ucDateTimePick1.DateTimeValue) == -3)
                {
                    MessageBox.Show("发送时间大于当前时间超过一个月，请重新设定", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                sendfax.SendTime = ucDateTimePick1.DateTimeValue;
            }
            else
            {
                // An unscheduled send is stamped with the current time, in the same text form the
                // picker supplies.
                sendfax.SendTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            }

            // The grid takes the new table under the lock of the table it showed, so that a send
            // still running does not update the grid meanwhile.
            lock (dataGridView1.DataSource ?? dataGridView1)
            {
                // funSetFaxList appends one row per entry to the fresh table, so the grid order
                // follows the typed order.
                senddt = funSetFaxList(strFaxNumList, senddt);
                dataGridView1.DataSource = senddt;
                // The grid adds a column, named after the field, for each table field that the
                // designer columns do not bind; the flag and key fields among them are hidden.
                dataGridView1.Columns["submitflg"].Visible = false;
                dataGridView1.Columns["sendflg"].Visible = false;
                dataGridView1.Columns["BatchNo"].Visible = false;
                dataGridView1.Columns["RefID"].Visible = false;
            }

            // Submission and status polling run on two threads that share this send's table and
            // lock it for each row's turn; a later send gets a table and threads of its own. The
            // status thread only picks up rows once the submit thread has set submitflg to "1".
            // Both are background threads, so they end with the program.
            WindowState = FormWindowState.Minimized;
            // The local copies are captured by the delegates, so each thread keeps this send's
            // table even after a later click reassigns the senddt field.
            DataTable sendTable = senddt;
            ThreadStart submitStart = new ThreadStart(delegate() { funSubmitFax(sendTable); });
            this.pri_threadSubmit = new Thread(submitStart);
            this.pri_threadSubmit.IsBackground = true;
            this.pri_threadSubmit.Start();

            // The status thread checks IsAlive on this send's own submit thread, because
            // pri_threadSubmit is overwritten by the next click.
            Thread submitThread = this.pri_threadSubmit;
            ThreadStart SendFlgStart = new ThreadStart(delegate() { funSendFlg(sendTable, submitThread); });
            this.pri_threadSend = new Thread(SendFlgStart);
            this.pri_threadSend.IsBackground = true;
            this.pri_threadSend.Start();
        }

        /// <summary>
        /// A plain pass-through to strFlg, also returned by funFlg.
        /// </summary>
        public String FLG
        {
            get { return strFlg; }
            set { strFlg = value; }
        }
        public string funFlg()
        {
            return FLG;
        }
        private IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The four grid columns bind to the table fields faxnum, submitcn, sendcn
        /// and failedReason. The schedule picker starts disabled with a null value.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmSendFax));
            this.btnSendFax = new Button();
            this.groupBox2 = new GroupBox();
            this.btnCancel = new Button();
            this.label2 = new Label();
            this.label22 = new Label();
            this.label1 = new Label();
            this.txtFaxNumList = new TextBox();
            this.groupBox1 = new GroupBox();
            this.btnConfig = new Button();
            this.label23 = new Label();
            this.checkBox1 = new CheckBox();
            this.comResendDelay = new ComboBox();
            this.label20 = new Label();
            this.label21 = new Label();
            this.txtResendTimes = new TextBox();
            this.txtPageHead = new TextBox();
            this.label14 = new Label();
            this.label17 = new Label();
            this.txtFooter = new TextBox();
            this.label16 = new Label();
            this.label12 = new Label();
            this.label15 = new Label();
            this.label19 = new Label();
            this.label13 = new Label();
            this.label18 = new Label();
            this.label11 = new Label();
            this.labConfig = new Label();
            this.dataGridView1 = new DataGridView();
            this.faxnum = new DataGridViewTextBoxColumn();
            this.submitcn = new DataGridViewTextBoxColumn();
            this.sendstatus = new DataGridViewTextBoxColumn();
            this.failedReason = new DataGridViewTextBoxColumn();
            this.groupBox3 = new GroupBox();
            this.ucDateTimePick1 = new UCDateTimePick();
            this.UBSelectCoagent = new Button();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSendFax
            // 
            this.btnSendFax.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnSendFax.ForeColor = SystemColors.ControlText;
            this.btnSendFax.Location = new Point(319, 181);
            this.btnSendFax.Name = "btnSendFax";
            this.btnSendFax.Size = new Size(75, 27);
            this.btnSendFax.TabIndex = 1;
            this.btnSendFax.Text = "发送";
            this.btnSendFax.UseVisualStyleBackColor = true;
            this.btnSendFax.Click += new EventHandler(this.btnSendFax_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.UBSelectCoagent);
            this.groupBox2.Controls.Add(this.btnCancel);
            this.groupBox2.Controls.Add(this.btnSendFax);
            this.groupBox2.Controls.Add(this.label2);
            this.groupBox2.Controls.Add(this.label22);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.txtFaxNumList);
            this.groupBox2.Location = new Point(11, 9);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(483, 219);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "传真号码列表";
            // 
            // btnCancel
            // 
            this.btnCancel.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.btnCancel.ForeColor = SystemColors.ControlText;
            this.btnCancel.Location = new Point(398, 181);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(76, 27);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "退出";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // label2
            // 
            this.label2.ForeColor = Color.Maroon;
            this.label2.Location = new Point(6, 68);
            this.label2.Name = "label2";
            this.label2.Size = new Size(270, 14);
            this.label2.TabIndex = 5;
            this.label2.Text = "如需群发，传真号码用“;”(英文半角分号)隔开";
            // 
            // label22
            // 
            this.label22.ForeColor = Color.Maroon;
            this.label22.Location = new Point(7, 39);
            this.label22.Name = "label22";
            this.label22.Size = new Size(341, 35);
            this.label22.TabIndex = 5;
            this.label22.Text = "传真号格式(区号+传真号码;无需符号隔开)，例 01012345678;如有分机，请加 “,”(英文半角格式)，例 01012345678,208";
            // 
            // label1
            // 
            this.label1.ForeColor = Color.Maroon;
            this.label1.Location = new Point(9, 23);
            this.label1.Name = "label1";
            this.label1.Size = new Size(305, 16);
            this.label1.TabIndex = 5;
            this.label1.Text = "注:请在下方文本框内输入对方传真号码；";
            // 
            // txtFaxNumList
            // 
            this.txtFaxNumList.Location = new Point(10, 87);
            this.txtFaxNumList.Multiline = true;
            this.txtFaxNumList.Name = "txtFaxNumList";
            this.txtFaxNumList.Size = new Size(464, 87);
            this.txtFaxNumList.TabIndex = 7;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnConfig);
            this.groupBox1.Controls.Add(this.ucDateTimePick1);
            this.groupBox1.Controls.Add(this.label23);
            this.groupBox1.Controls.Add(this.checkBox1);
            this.groupBox1.Controls.Add(this.comResendDelay);
            this.groupBox1.Controls.Add(this.label20);
            this.groupBox1.Controls.Add(this.label21);
            this.groupBox1.Controls.Add(this.txtResendTimes);
            this.groupBox1.Controls.Add(this.txtPageHead);
            this.groupBox1.Controls.Add(this.label14);
            this.groupBox1.Controls.Add(this.label17);
            this.groupBox1.Controls.Add(this.txtFooter);
            this.groupBox1.Controls.Add(this.label16);
            this.groupBox1.Controls.Add(this.label12);
            this.groupBox1.Controls.Add(this.label15);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.label18);
            this.groupBox1.Controls.Add(this.label11);
            this.groupBox1.Location = new Point(514, 9);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(531, 460);
            this.groupBox1.TabIndex = 8;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "传真参数";
            // 
            // btnConfig
            // 
            this.btnConfig.Location = new Point(389, 28);
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.Size = new Size(102, 27);
            this.btnConfig.TabIndex = 14;
            this.btnConfig.Text = "更多参数配置";
            this.btnConfig.UseVisualStyleBackColor = true;
            this.btnConfig.Visible = false;
            this.btnConfig.Click += new EventHandler(this.btnConfig_Click);
            // 
            // label23
            // 
            this.label23.AutoSize = true;
            this.label23.ForeColor = Color.Black;
            this.label23.Location = new Point(234, 438);
            this.label23.Name = "label23";
            this.label23.Size = new Size(29, 12);
            this.label23.TabIndex = 13;
            this.label23.Text = "分钟";
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(18, 43);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(84, 16);
            this.checkBox1.TabIndex = 15;
            this.checkBox1.Text = "定时发送：";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
            // 
            // comResendDelay
            // 
            this.comResendDelay.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comResendDelay.FormattingEnabled = true;
            this.comResendDelay.Items.AddRange(new object[] {
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9",
            "10"});
            this.comResendDelay.Location = new Point(189, 406);
            this.comResendDelay.Name = "comResendDelay";
            this.comResendDelay.Size = new Size(42, 20);
            this.comResendDelay.TabIndex = 11;
            // 
            // label20
            // 
            this.label20.AutoSize = true;
            this.label20.Location = new Point(107, 43);
            this.label20.Name = "label20";
            this.label20.Size = new Size(0, 12);
            this.label20.TabIndex = 8;
            // 
            // label21
            // 
            this.label21.ForeColor = Color.Maroon;
            this.label21.Location = new Point(95, 22);
            this.label21.Name = "label21";
            this.label21.Size = new Size(228, 16);
            this.label21.TabIndex = 12;
            this.label21.Text = "(默认为当前日期时间，不能大于1个月)  ";
            // 
            // txtResendTimes
            // 
            this.txtResendTimes.Location = new Point(189, 432);
            this.txtResendTimes.Name = "txtResendTimes";
            this.txtResendTimes.Size = new Size(41, 21);
            this.txtResendTimes.TabIndex = 10;
            this.txtResendTimes.Text = "3";
            // 
            // txtPageHead
            // 
            this.txtPageHead.Location = new Point(101, 101);
            this.txtPageHead.Multiline = true;
            this.txtPageHead.Name = "txtPageHead";
            this.txtPageHead.Size = new Size(403, 86);
            this.txtPageHead.TabIndex = 9;
            this.txtPageHead.Text = "To: From:";
            // 
            // label14
            // 
            this.label14.ForeColor = Color.Maroon;
            this.label14.Location = new Point(99, 374);
            this.label14.Name = "label14";
            this.label14.Size = new Size(411, 29);
            this.label14.TabIndex = 8;
            this.label14.Text = "**在未能发送如无人接听、线路忙,号码未接通等状态下,系统根据所设置的重发次数及重发间隔时间自动重发**";
            // 
            // label17
            // 
            this.label17.AutoSize = true;
            this.label17.ForeColor = Color.Maroon;
            this.label17.Location = new Point(235, 437);
            this.label17.Name = "label17";
            this.label17.Size = new Size(269, 12);
            this.label17.TabIndex = 8;
            this.label17.Text = "分钟(间隔时间限制为30分钟内,系统默认为3分钟)";
            // 
            // txtFooter
            // 
            this.txtFooter.Location = new Point(101, 232);
            this.txtFooter.Multiline = true;
            this.txtFooter.Name = "txtFooter";
            this.txtFooter.Size = new Size(403, 85);
            this.txtFooter.TabIndex = 10;
            // 
            // label16
            // 
            this.label16.AutoSize = true;
            this.label16.Location = new Point(102, 438);
            this.label16.Name = "label16";
            this.label16.Size = new Size(89, 12);
            this.label16.TabIndex = 8;
            this.label16.Text = "重发间隔时间：";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new Point(33, 104);
            this.label12.Name = "label12";
            this.label12.Size = new Size(65, 12);
            this.label12.TabIndex = 8;
            this.label12.Text = "页    眉：";
            // 
            // label15
            // 
            this.label15.AutoSize = true;
            this.label15.Location = new Point(102, 411);
            this.label15.Name = "label15";
            this.label15.Size = new Size(65, 12);
            this.label15.TabIndex = 8;
            this.label15.Text = "重发次数：";
            // 
            // label19
            // 
            this.label19.AutoSize = true;
            this.label19.ForeColor = Color.Maroon;
            this.label19.Location = new Point(99, 320);
            this.label19.Name = "label19";
            this.label19.Size = new Size(149, 12);
            this.label19.TabIndex = 8;
            this.label19.Text = "(40个字符或者20个汉字内)";
            // 
            // label13
            // 
            this.label13.AutoSize = true;
            this.label13.Location = new Point(30, 410);
            this.label13.Name = "label13";
            this.label13.Size = new Size(65, 12);
            this.label13.TabIndex = 8;
            this.label13.Text = "自动重发：";
            // 
            // label18
            // 
            this.label18.AutoSize = true;
            this.label18.ForeColor = Color.Maroon;
            this.label18.Location = new Point(97, 190);
            this.label18.Name = "label18";
            this.label18.Size = new Size(335, 12);
            this.label18.TabIndex = 8;
            this.label18.Text = "(40个字符或者20个汉字内,格式:\"To：收件人 From：发件人\")";
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new Point(30, 235);
            this.label11.Name = "label11";
            this.label11.Size = new Size(65, 12);
            this.label11.TabIndex = 8;
            this.label11.Text = "页    脚：";
            // 
            // labConfig
            // 
            this.labConfig.AutoSize = true;
            this.labConfig.Cursor = Cursors.Hand;
            this.labConfig.Font = new Font("宋体", 9F, FontStyle.Underline, GraphicsUnit.Point, ((byte)(134)));
            this.labConfig.ForeColor = Color.Navy;
            this.labConfig.Location = new Point(407, 457);
            this.labConfig.Name = "labConfig";
            this.labConfig.Size = new Size(89, 12);
            this.labConfig.TabIndex = 11;
            this.labConfig.Text = "传真参数设置>>";
            this.labConfig.Click += new EventHandler(this.labConfig_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.faxnum,
            this.submitcn,
            this.sendstatus,
            this.failedReason});
            this.dataGridView1.Location = new Point(11, 20);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.RowTemplate.Height = 23;
            this.dataGridView1.Size = new Size(463, 178);
            this.dataGridView1.TabIndex = 12;
            // 
            // faxnum
            // 
            this.faxnum.DataPropertyName = "faxnum";
            this.faxnum.HeaderText = "传真号";
            this.faxnum.Name = "faxnum";
            this.faxnum.ReadOnly = true;
            // 
            // submitcn
            // 
            this.submitcn.DataPropertyName = "submitcn";
            this.submitcn.HeaderText = "提交状态";
            this.submitcn.Name = "submitcn";
            this.submitcn.ReadOnly = true;
            // 
            // sendstatus
            // 
            this.sendstatus.DataPropertyName = "sendcn";
            this.sendstatus.HeaderText = "发送状态";
            this.sendstatus.Name = "sendstatus";
            this.sendstatus.ReadOnly = true;
            // 
            // failedReason
            // 
            this.failedReason.DataPropertyName = "failedReason";
            this.failedReason.HeaderText = "错误原因";
            this.failedReason.Name = "failedReason";
            this.failedReason.ReadOnly = true;
            this.failedReason.Width = 400;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.dataGridView1);
            this.groupBox3.Location = new Point(11, 230);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new Size(483, 212);
            this.groupBox3.TabIndex = 13;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "发送状态";
            // 
            // ucDateTimePick1
            // 
            this.ucDateTimePick1.BackColor = Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ucDateTimePick1.DateTimeValue = null;
            this.ucDateTimePick1.Enabled = false;
            this.ucDateTimePick1.Location = new Point(101, 41);
            this.ucDateTimePick1.Name = "ucDateTimePick1";
            this.ucDateTimePick1.Size = new Size(270, 21);
            this.ucDateTimePick1.TabIndex = 14;
            // 
            // UBSelectCoagent
            // 
            this.UBSelectCoagent.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.UBSelectCoagent.ForeColor = SystemColors.ControlText;
            this.UBSelectCoagent.Location = new Point(10, 181);
            this.UBSelectCoagent.Name = "UBSelectCoagent";
            this.UBSelectCoagent.Size = new Size(150, 27);
            this.UBSelectCoagent.TabIndex = 10;
            this.UBSelectCoagent.Text = "从合作伙伴中选择传真号";
            this.UBSelectCoagent.UseVisualStyleBackColor = true;
            this.UBSelectCoagent.Click += new EventHandler(this.UBSelectCoagent_Click);
            // 
            // frmSendFax
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(219)))), ((int)(((byte)(255)))));
            this.ClientSize = new Size(1059, 481);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.labConfig);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmSendFax";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "网络传真";
            this.Load += new EventHandler(this.frmSendFax_Load);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Always holds the newest send's table. Both worker threads rebind the grid to this field,
        /// not to their own table.
        /// </summary>
        private DataTable senddt = new DataTable();
        /// <summary>
        /// One settings object is reused by every send. Each click rewrites its fields before
        /// starting threads, and funSubmitFax passes it to every submission.
        /// </summary>
        private SendFax sendfax = new SendFax();
        /// <summary>
        /// Toggled between "Close" and "Open" by labConfig_Click to track whether the parameter
        /// panel is shown.
        /// </summary>
        private string strConfigFlg = "Close";
        private string strFlg;
        private Button btnSendFax;

        /// <summary>
        /// Returns the shared settings object as last filled by btnSendFax_Click.
        /// </summary>
        public SendFax funsendfax()
        {
            return sendfax;
        }
        public DataTable funsenddt()
        {

            return senddt;
        }

        private GroupBox groupBox2;
        private TextBox txtFaxNumList;
        private Label label1;
        private Label label2;
        private GroupBox groupBox1;
        private Label label22;
        private Button btnCancel;
        private Label labConfig;
        private Label label23;
        private ComboBox comResendDelay;
        private TextBox txtResendTimes;
        private TextBox txtFooter;
        private Label label19;
        private Label label14;
        private Label label17;
        private Label label16;
        private Label label15;
        private Label label13;
        private Label label11;
        private DataSet dsParms = new DataSet();
        private UCDateTimePick ucDateTimePick1;
        private CheckBox checkBox1;
        private Label label20;
        private Label label21;
        private TextBox txtPageHead;
        private Label label12;
        private Label label18;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn faxnum;
        private DataGridViewTextBoxColumn submitcn;
        private DataGridViewTextBoxColumn sendstatus;
        private DataGridViewTextBoxColumn failedReason;
        private GroupBox groupBox3;
        private Button btnConfig;
        private Button UBSelectCoagent;
        /// <summary>
        /// These thread fields hold only the latest send's threads.
        /// </summary>
        private Thread pri_threadSubmit;
        private Thread pri_threadSend;
        /// <summary>
        /// Set from outside the form. It is copied into each NetFax before every submission and
        /// shown in frmConfig.
        /// </summary>
        public string pathFile;
        /// <summary>
        /// 获取传真号码列表
        /// </summary>
        private string[] funGetFaxNumList()
        {
            // Returns null only for empty text. btnSendFax_Click rejects empty text before calling
            // this, so it always receives an array.
            if (this.txtFaxNumList.Text == "")
            {
                return null;
            }
            else
            {
                string strFaxNumList = this.txtFaxNumList.Text;
                string[] strFaxNums = strFaxNumList.Split(';');
                return strFaxNums;
            }

        }

        /// <summary>
        /// 设置传真列表
        /// </summary>
        /// <param name="strFaxNums"></param>
        /// <returns></returns>
        private DataTable funSetFaxList(string[] strFaxNums, DataTable dt)
        {

            DataRow dr;

            // Every row starts with submitflg and sendflg at "0" and empty BatchNo, RefID and
            // failedReason, which the threads fill later. For example, "0101;0202" gives two such
            // rows.
            for (int i = 0; i < strFaxNums.Length; i++)
            {

                dr = dt.NewRow();
                dr["faxnum"] = strFaxNums[i];
                dr["submitflg"] = "0";
                dr["submitcn"] = "正在提交";
                dr["sendflg"] = "0";
                dr["sendcn"] = "未发送";
                dr["failedReason"] = "";
                dr["BatchNo"] = "";
                dr["RefID"] = "";
                dt.Rows.Add(dr);
            }
            return dt;
        }
        private void frmSendFax_Load(object sender, EventArgs e)
        {
            // A width of 514 hides groupBox1, which starts at x=514; labConfig_Click widens the
            // form to reveal it.
            this.Width = 514;
            comResendDelay.SelectedIndex = 0;
        }
        /// <summary>
        /// 检查传真号码列表中是否有重复的列表
        /// </summary>
        /// <param name="strFaxNums"></param>
        /// <returns></returns>
        private bool funCheckSameFaxNum(string[] strFaxNums, ref string strSameFaxNum)
        {
            // Compares every pair as exact strings and reports the first duplicate in outer-loop
            // order. For example, ["1","2","1"] stops at i=0, j=2 and returns "1".
            for (int i = 0; i < strFaxNums.Length; i++)
            {
                for (int j = 0; j < strFaxNums.Length; j++)
                {
                    if (strFaxNums[i] == strFaxNums[j] && i != j)
                    {
                        strSameFaxNum = strFaxNums[i];
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 检查传真号码格式是否正确
        /// </summary>
        /// <param name="strFaxNums"></param>
        /// <returns></returns>
        private bool funCheckFaxNumFormat(string[] strFaxNums, ref string strWrongFaxNum)
        {

            for (int i = 0; i < strFaxNums.Length; i++)
            {
                try
                {
                    Convert.ToDouble(strFaxNums[i]);

                }
                catch
                {
                    // Only the first unparsable entry is reported.
                    strWrongFaxNum = strFaxNums[i];
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 检查重发间隔时间是否为数字
        /// </summary>
        /// <param name="strResendTimes"></param>
        /// <returns></returns>
        private bool funCheckResendTimesFormat(string strResendTimes)
        {

            // Whole minutes only, as the 30-minute check reads them.
            try
            {
                // Accepts a sign and surrounding spaces, but rejects decimals. For example, "2.5"
                // returns false.
                Convert.ToInt32(strResendTimes);

            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 检查发送时间格式是否正确
        /// </summary>
        /// <param name="strSendTime"></param>
        /// <returns></returns>
        private int funCheckSendTimeFormat(string strSendTime)
        {

            // Returns 0 when the time is accepted, -1 when it is unparsable, -2 when it is earlier
            // than now, and -3 when it is more than 30 whole days ahead. The text is parsed with
            // the current culture.
            try
            {
                Convert.ToDateTime(strSendTime);

            }
            catch
            {
                return -1;
            }

            // A time exactly equal to now compares as 0 and is accepted.
            if (DateTime.Compare(DateTime.Now, DateTime.Parse(strSendTime)) > 0)
            {
                return -2;
            }
            else if (int.Parse(DateDiff(DateTime.Now, DateTime.Parse(strSendTime))) > 30)
            {
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// 修改App.config设置
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public static void SetConfiguration(string key, string value)
        {
            // The key must already exist under appSettings, because the indexer is used to set the
            // value. RefreshSection makes later ConfigurationManager.AppSettings reads see the
            // saved value instead of the cached one.
            Configuration Config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            Config.AppSettings.Settings[key].Value = value;
            Config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("appSettings");
        }

        private string DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            // Duration makes the result the same whichever argument is later. For example, 1st
            // 10:00 against 31st 09:00 is 29 days 23 hours, so it returns "29".
            TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
            TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
            TimeSpan ts = ts1.Subtract(ts2).Duration();
            return ts.Days.ToString();
        }

        private void labConfig_Click(object sender, EventArgs e)
        {
            // The collapsed width here is 511, slightly narrower than the 514 set at load.
            if (strConfigFlg == "Close")
            {
                strConfigFlg = "Open";
                labConfig.Text = "传真参数配置<<";
                this.Width = 1060;
            }
            else
            {
                strConfigFlg = "Close";
                labConfig.Text = "传真参数配置>>";
                this.Width = 511;
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The picker is editable only while scheduled sending is checked. It starts disabled
            // with a null value, and unticking sets it back to null: the fax is sent now.
            if (checkBox1.Checked)
            {
                ucDateTimePick1.Enabled = true;
            }
            else
            {
                ucDateTimePick1.Enabled = false;
                ucDateTimePick1.DateTimeValue = null;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Columns added by name alone are string-typed, which is why every flag is compared as
        /// text such as "0", "1" or "-1".
        /// </summary>
        private DataTable initDataTable()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("faxnum");
            dt.Columns.Add("submitflg");
            dt.Columns.Add("submitcn");
            dt.Columns.Add("sendflg");
            dt.Columns.Add("sendcn");
            dt.Columns.Add("failedReason");
            dt.Columns.Add("BatchNo");
            dt.Columns.Add("RefID");

            return dt;
        }

        private void funSubmitFax(DataTable senddt)
        {
            DataRow dr = null;
            // This thread uses its own NetFax instance, so a later send's thread does not share it.
            NetFax netfax = new NetFax();
            string strMessage = "";
            string strInputXML = "";
            int i = 0;
            // i counts rows whose submission is finished. The inner loop keeps passing over the
            // table until i reaches the row count, so a row returned with submitflg still "0" is
            // retried on the next pass.
            while (i < senddt.Rows.Count)
            {
                for (int j = 0; j < senddt.Rows.Count; j++)
                lock (senddt)
                {
                    // Rows already submitted or refused are not sent again on a later pass.
                    if (senddt.Rows[j]["submitflg"].ToString() != "0")
                    {
                        continue;
                    }
                    senddt.Rows[j]["submitcn"] = "正在提交";
                    // The grid is pointed at the newest send's table (the field), not at this
                    // thread's own, so an earlier send still running does not take the grid back.
                    dataGridView1.DataSource = this.senddt;
                    netfax.Pathfile = pathFile;
                    // A return of 0 means dr was filled with the row's new submit state. A
                    // non-empty strInputXML marks the row as refused.
                    if (netfax.funSendFaxSingle(senddt.Rows[j], ref dr, sendfax, ref strMessage, ref strInputXML) == 0)
                    {

                        if (strInputXML == "")
                        {

                            senddt.Rows[j]["submitflg"] = dr["submitflg"];
                            senddt.Rows[j]["submitcn"] = dr["submitcn"];
                            dataGridView1.DataSource = this.senddt;
                            // Only the final states "1" and "-1" count toward i. Any other state
                            // leaves the row for another pass.
                            if (dr["submitflg"].ToString() == "1" || dr["submitflg"].ToString() == "-1")
                            {
                                i++;
                            }

                        }
                        else
                        {
                            // The row is refused and counted once, whatever the answer, and the
                            // loop goes on with the next row.
                            senddt.Rows[j]["submitflg"] = "-1";
                            senddt.Rows[j]["submitcn"] = "提交失败";
                            senddt.Rows[j]["failedReason"] = strMessage;
                            i++;
                            if (MessageBox.Show("传真提交失败，失败原因：" + strMessage + "点击Yes后，查看输入字符串和返回字符串，并于管理员联系", "错误提示", MessageBoxButtons.YesNo, MessageBoxIcon.Error) == DialogResult.Yes)
                            {

                                frmReturnXML frmXML = new frmReturnXML();
                                frmXML.INPUTXML = strInputXML;
                                frmXML.ShowDialog();
                            }
                        }

                    }
                    else
                    {
                        // The message box blocks while this row's lock is held, so the status
                        // thread waits until it is answered.
                        MessageBox.Show("提交失败，失败原因：" + strMessage, "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        // Abort raises ThreadAbortException here, which releases the lock and ends
                        // the thread. The status thread then sees it is no longer alive and closes
                        // the remaining "0" rows as failed.
                        Thread.CurrentThread.Abort();
                        i++;
                        break;
                    }
                }
            }
            // Reached once every row is counted; the thread is ended through ThreadAbortException.
            Thread.CurrentThread.Abort();
        }
        private void funSendFlg(DataTable senddt, Thread pri_threadSubmit)
        {
            DataRow dr = null;
            NetFax netfax = new NetFax();

            int i = 0;
            // i counts rows that reached a final sendflg. The loop polls until every row is
            // counted, and only rows with submitflg "1" are queried.
            while (i < senddt.Rows.Count)
            {
                for (int j = 0; j < senddt.Rows.Count; j++)
                lock (senddt)
                {
                    dr = senddt.Rows[j];
                    if (senddt.Rows[j]["submitflg"].ToString() == "1"
                        && senddt.Rows[j]["sendflg"].ToString() == "0")
                    {
                        senddt.Rows[j]["sendcn"] = "正在发送";
                        dataGridView1.DataSource = this.senddt;
                        // funCheckSendState returns a row carrying the new sendflg and sendcn.
                        // Only "1" or "-1" counts the row as finished, so any other value is
                        // polled again next round.
                        dr = netfax.funCheckSendState(dr);
                        senddt.Rows[j]["sendflg"] = dr["sendflg"];
                        senddt.Rows[j]["sendcn"] = dr["sendcn"];

                        if (dr["sendflg"].ToString() == "1" ||
                            dr["sendflg"].ToString() == "-1")
                        {
                            i++;
                        }
                    }
                    // A refused row, or one left unsubmitted when the submit thread has ended, is
                    // never sent; it counts as finished once.
                    if ((senddt.Rows[j]["submitflg"].ToString() == "-1"
                        || (senddt.Rows[j]["submitflg"].ToString() == "0" && !pri_threadSubmit.IsAlive))
                        && senddt.Rows[j]["sendflg"].ToString() == "0")
                    {
                        senddt.Rows[j]["sendflg"] = "-1";
                        i++;
                    }
                }
                // One second between rounds, so the dialog stays free to answer.
                Thread.Sleep(1000);
            }

            // Final rebind so the grid shows the newest table after the last status change.
            dataGridView1.DataSource = this.senddt;
            Thread.CurrentThread.Abort();
        }

        private void btnConfig_Click(object sender, EventArgs e)
        {
            // Opens modally, prefilled with pathFile.
            frmConfig fm = new frmConfig();
            fm.txtFaxFilePath.Text = pathFile;
            fm.ShowDialog();

        }

        private void UBSelectCoagent_Click(object sender, EventArgs e)
        {
            System.Collections.Hashtable hashtableDisplayColumns = new System.Collections.Hashtable();

            // Adds the partner's CoagentFax field as an extra column in the picker, headed with
            // the fax-number caption.
            hashtableDisplayColumns.Add("CoagentFax", "传真号");
            frmSelect fSelect = new frmSelect();
            fSelect.ds = null;
            fSelect.tableName = "RENRILIACargo..Coagent";
            fSelect.valueKey = "CoagentID";
            fSelect.textKey = "CoagentNameCN";
            fSelect.secuString = "CoagentStatusID='Normal'";
            fSelect.searchText = "";
            fSelect.htOtherDisplayColumns = hashtableDisplayColumns;
            if (DialogResult.OK == fSelect.ShowDialog())
            {
                string sreturnText = fSelect.returnText;
                if (Helper.GetDBString(sreturnText) != "")
                {
                    // Dashes and spaces are removed so the entry passes funCheckFaxNumFormat. For
                    // example, "010-1234 5678" becomes "01012345678".
                    string strFax1 = sreturnText.Replace("-", "");
                    //带空格则替换空格
                    string strFax2 = strFax1.Replace(" ", "");
                    if (Helper.GetDBString(txtFaxNumList.Text.Trim()) == "")
                    {
                        txtFaxNumList.Text = strFax2;
                    }
                    else
                    {
                        // Appending with ';' keeps the list in the form funGetFaxNumList splits.
                        txtFaxNumList.Text += ";" + strFax2;
                    }
                }
            }


        }

    }
}
