/*
 * Provides a collapsible date-and-time picker: a text box with an OK button, plus a hidden panel
 * holding a month calendar and a time-only spinner. Clicking the text box expands the control to
 * show the panel. Choosing a date or a time rebuilds a pending text of the form yyyy-MM-dd
 * HH:mm:ss from both controls. OK copies the pending text into the text box and DateTimeValue and
 * collapses the control to the text box height. The calendar and spinner reset to the current time
 * whenever the control becomes visible.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RENRILIA.Cargo.NetFax
{
    public class UCDateTimePick : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// 日期表
        /// </summary>
        public System.Windows.Forms.MonthCalendar monthCalendar1;
        /// <summary>
        /// 时间控件
        /// </summary>
        public System.Windows.Forms.DateTimePicker dateTimePicker1;
        private Panel panel1;
        private Button btnOK;
        /// <summary>
        /// 选择时间文本框
        /// </summary>
        private TextBox txtDateTimeValue;

        /// <summary>
        /// 选择日期和时间
        /// </summary>
        private string strPickedDateTimeValue;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.monthCalendar1 = new System.Windows.Forms.MonthCalendar();
            this.label1 = new System.Windows.Forms.Label();
            this.dateTimePicker1 = new System.Windows.Forms.DateTimePicker();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnOK = new System.Windows.Forms.Button();
            this.txtDateTimeValue = new System.Windows.Forms.TextBox();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // monthCalendar1
            // 
            this.monthCalendar1.Location = new System.Drawing.Point(0, 0);
            this.monthCalendar1.Name = "monthCalendar1";
            this.monthCalendar1.TabIndex = 0;
            this.monthCalendar1.DateSelected += new System.Windows.Forms.DateRangeEventHandler(this.monthCalendar1_DateSelected);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 153);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 12);
            this.label1.TabIndex = 1;
            this.label1.Text = "时间：";
            // 
            // dateTimePicker1
            // 
            this.dateTimePicker1.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.dateTimePicker1.Location = new System.Drawing.Point(48, 148);
            this.dateTimePicker1.Name = "dateTimePicker1";
            this.dateTimePicker1.ShowUpDown = true;
            this.dateTimePicker1.Size = new System.Drawing.Size(138, 21);
            this.dateTimePicker1.TabIndex = 2;
            this.dateTimePicker1.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.monthCalendar1);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.dateTimePicker1);
            this.panel1.Location = new System.Drawing.Point(1, 23);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(269, 180);
            this.panel1.TabIndex = 5;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(145, -1);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(46, 22);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "确定";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // txtDateTimeValue
            // 
            this.txtDateTimeValue.Location = new System.Drawing.Point(0, 0);
            this.txtDateTimeValue.Name = "txtDateTimeValue";
            this.txtDateTimeValue.Size = new System.Drawing.Size(144, 21);
            this.txtDateTimeValue.TabIndex = 6;
            this.txtDateTimeValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.txtDateTimeValue_MouseDown);
            // 
            // UCDateTimePick
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.txtDateTimeValue);
            this.Controls.Add(this.panel1);
            this.Name = "UCDateTimePick";
            this.Size = new System.Drawing.Size(272, 205);
            this.Load += new System.EventHandler(this.UCDateTimePick_Load);
            this.VisibleChanged += new System.EventHandler(this.UCDateTimePick_VisibleChanged);
            this.Resize += new System.EventHandler(this.UCDateTimePick_Resize);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public UCDateTimePick()
        {
            // 该调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();
        }

        /// <summary>
        /// 选择的日期和时间
        /// </summary>
        public string DateTimeValue
        {
            get { return _strDateTimeValue ; }
            set { _strDateTimeValue = value; }
        }
        /// <summary>
        /// Stays null until OK is first clicked.
        /// </summary>
        private string _strDateTimeValue;

        /// <summary>
        /// If OK is clicked before any date or time is picked, the text is DateTime.Now in the
        /// current culture's default format, not yyyy-MM-dd HH:mm:ss.
        /// </summary>
        private void UCDateTimePick_Load(object sender, EventArgs e)
        {
            //日期和时间都初始化为当前时间
            strPickedDateTimeValue = DateTime.Now.ToString();
            //隐藏日期和时间选择
            panel1.Visible = false;
            btnOK.Enabled = false;
            txtDateTimeValue.Top = 0;
            txtDateTimeValue.Left = 0;
            btnOK.Top = 0;
            this.Height = txtDateTimeValue.Height;
        }

        /// <summary>
        /// e.End is the last day of the selected range, so a multi-day selection keeps only its end
        /// date.
        /// </summary>
        private void monthCalendar1_DateSelected(object sender, DateRangeEventArgs e)
        {
            strPickedDateTimeValue = e.End.ToString("yyyy-MM-dd") + " " + this.dateTimePicker1.Value.ToString("HH:mm:ss");
        }

        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
            strPickedDateTimeValue = this.monthCalendar1.SelectionEnd.ToString("yyyy-MM-dd") + " " + this.dateTimePicker1.Value.ToString("HH:mm:ss");
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.txtDateTimeValue.Text = strPickedDateTimeValue;
            DateTimeValue = txtDateTimeValue.Text;
            //隐藏日期和时间选择
            panel1.Visible = false;
            btnOK.Enabled = false;
            txtDateTimeValue.Top = 0;
            txtDateTimeValue.Left = 0;
            btnOK.Top = 0;
            this.Height = txtDateTimeValue.Height;
        }

        private void txtDateTimeValue_MouseDown(object sender, MouseEventArgs e)
        {
            panel1.Visible = true;
            txtDateTimeValue.Top = 0;
            btnOK.Top = 0;
            btnOK.Enabled = true;
            panel1.Top = txtDateTimeValue.Height;
            this.Height = 202;
        }

        private void UCDateTimePick_Resize(object sender, EventArgs e)
        {
            // While the panel is hidden, any resize snaps the height back to the text box, so the
            // control stays collapsed.
            if (!panel1.Visible)
            {
                this.Height = txtDateTimeValue.Height;
            }
        }

        private void UCDateTimePick_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                monthCalendar1.SetDate(DateTime.Now);
                // Setting the spinner raises ValueChanged when the time differs, which rebuilds
                // the pending text from the calendar date.
                dateTimePicker1.Value = DateTime.Now;
            }
        }
    }
}
