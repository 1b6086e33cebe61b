// Stand-in for frmSelect of the maker's base library RENRILIA.Base, which can't be had here, and
// for the freight system's database behind it: when ds is null, the table comes from a DataSet
// XML file beside this assembly, named after the database part of tableName ("db..table").
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using RENRILIA.Base.Base;

namespace RENRILIA.Base.Common
{
    /// <summary>
    /// Lists the rows of tableName that secuString selects, and those whose textKey column holds
    /// searchText when it is not empty, with the textKey column and the htOtherDisplayColumns
    /// columns (name, caption). The picked cell becomes returnText with DialogResult.OK.
    /// </summary>
    public class frmSelect : Form
    {
        public DataSet ds;
        public string tableName;
        public string valueKey;
        public string textKey;
        public string secuString;
        public string searchText;
        public Hashtable htOtherDisplayColumns;
        public string returnText;

        private DataGridView grid = new DataGridView();
        private Button btnOK = new Button();
        private Button btnCancel = new Button();

        public frmSelect()
        {
            grid.Name = "grid";
            grid.Dock = DockStyle.Top;
            grid.Height = 240;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
            grid.CellDoubleClick += delegate(object sender, DataGridViewCellEventArgs e)
            {
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                {
                    funReturn(grid.Rows[e.RowIndex].Cells[e.ColumnIndex]);
                }
            };
            btnOK.Name = "btnOK";
            btnOK.Text = "确定";
            btnOK.SetBounds(300, 250, 75, 27);
            btnOK.Click += delegate { funReturn(grid.CurrentCell); };
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "取消";
            btnCancel.SetBounds(385, 250, 75, 27);
            btnCancel.DialogResult = DialogResult.Cancel;
            Controls.Add(grid);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(470, 285);
            StartPosition = FormStartPosition.CenterParent;
            Text = "选择";
            Load += frmSelect_Load;
        }

        private void frmSelect_Load(object sender, EventArgs e)
        {
            string[] names = tableName.Split(new string[] { ".." }, StringSplitOptions.None);
            DataSet data = ds;
            if (data == null)
            {
                data = new DataSet();
                string folder = Path.GetDirectoryName(new Uri(typeof(frmSelect).Assembly.CodeBase).LocalPath);
                data.ReadXml(Path.Combine(folder, names[0] + ".xml"));
            }
            DataTable table = data.Tables[names[names.Length - 1]];
            grid.Columns.Add(textKey, table.Columns[textKey].Caption);
            if (htOtherDisplayColumns != null)
            {
                foreach (DictionaryEntry column in htOtherDisplayColumns)
                {
                    grid.Columns.Add((string)column.Key, (string)column.Value);
                }
            }
            foreach (DataRow row in table.Select(secuString))
            {
                if (Helper.GetDBString(searchText) == "" || row[textKey].ToString().Contains(searchText))
                {
                    object[] values = new object[grid.Columns.Count];
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = row[grid.Columns[i].Name];
                    }
                    grid.Rows.Add(values);
                }
            }
        }

        private void funReturn(DataGridViewCell cell)
        {
            if (cell != null)
            {
                returnText = Helper.GetDBString(cell.Value);
                DialogResult = DialogResult.OK;
            }
        }
    }
}
