/*
 * Builds a 600 by 400 centred window filled by one multiline, read-only text box with scroll bars
 * both ways, so long XML can be read but not edited.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RENRILIA.Cargo.NetFax
{
    /// <summary>
    /// Shows the request XML of a failed submission, read-only.
    /// </summary>
    public class frmReturnXML : Form
    {
        public frmReturnXML()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 输入字符串
        /// </summary>
        public string INPUTXML
        {
            // Reads and writes the text box that InitializeComponent creates in the constructor,
            // so setting the text before ShowDialog is enough to display it.
            get { return txtInputXML.Text; }
            set { txtInputXML.Text = value; }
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
            this.txtInputXML = new TextBox();
            this.SuspendLayout();
            // 
            // txtInputXML
            // 
            this.txtInputXML.Dock = DockStyle.Fill;
            this.txtInputXML.Multiline = true;
            this.txtInputXML.Name = "txtInputXML";
            this.txtInputXML.ReadOnly = true;
            this.txtInputXML.ScrollBars = ScrollBars.Both;
            this.txtInputXML.TabIndex = 0;
            // 
            // frmReturnXML
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.txtInputXML);
            this.Name = "frmReturnXML";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "输入字符串";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private TextBox txtInputXML;
    }
}
