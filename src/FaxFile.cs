/*
 * Holds one fax attachment for a send request: the bare file name, the whole content as Base64
 * text, and the size in bytes as decimal text.
 */
namespace RENRILIA.Cargo.NetFax
{
    public class FaxFile
    {
        private string _strSrcName;

        public string SrcName
        {
            get { return _strSrcName; }
            set { _strSrcName = value; }
        }
        private string _FileContent;

        public string FileContent
        {
            get { return _FileContent; }
            set { _FileContent = value; }
        }
        private string _strFileSize;

        public string FileSize
        {
            get { return _strFileSize; }
            set { _strFileSize = value; }
        }
        public FaxFile()
        { }
    }
}
