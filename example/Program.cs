using System;
using System.Windows.Forms;
using RENRILIA.Cargo.NetFax;

namespace RENRILIA.Cargo.NetFax.Example
{
    /// <summary>
    /// The calling program's part: opens the fax dialog on the document named by the first
    /// argument.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            frmSendFax frm = new frmSendFax();
            frm.pathFile = args.Length > 0 ? args[0] : "";
            Application.Run(frm);
        }
    }
}
