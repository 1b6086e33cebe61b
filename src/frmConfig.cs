/*
 * Builds a fixed 480 by 52 window, centred on the screen, holding one caption and one text box for
 * the path. The form itself never sets, reads or checks that path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RENRILIA.Cargo.NetFax
{
    /// <summary>
    /// More fax settings; shows the path of the fax document.
    /// </summary>
    public class frmConfig : Form
    {
        public frmConfig()
        {
            InitializeComponent();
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

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.txtFaxFilePath = new TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 18);
            this.label1.Name = "label1";
            this.label1.Size = new Size(89, 12);
            this.label1.TabIndex = 0;
            this.label1.Text = "传真文件路径：";
            // 
            // txtFaxFilePath
            // 
            this.txtFaxFilePath.Location = new Point(107, 15);
            this.txtFaxFilePath.Name = "txtFaxFilePath";
            this.txtFaxFilePath.Size = new Size(360, 21);
            this.txtFaxFilePath.TabIndex = 1;
            // 
            // frmConfig
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(480, 52);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtFaxFilePath);
            this.Name = "frmConfig";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "更多参数配置";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private Label label1;
        /// <summary>
        /// Public, so the opening code writes or reads the path directly on the control rather than
        /// through a property.
        /// </summary>
        public TextBox txtFaxFilePath;
    }
}
