namespace RENRILIA.Cargo.NetFax
{
    /// <summary>
    /// Fax settings from the dialog, kept as strings and pasted as-is into the FaxInfo element of the
    /// send request.
    /// </summary>
    public class SendFax
    {
        private string _strPageHead;

        public string PageHead
        {
            get { return _strPageHead; }
            set { _strPageHead = value; }
        }
        private string _strFooter;

        public string Footer
        {
            get { return _strFooter; }
            set { _strFooter = value; }
        }
        private string _strSendTime;

        public string SendTime
        {
            get { return _strSendTime; }
            set { _strSendTime = value; }
        }
        private string _strResendTimes;

        public string ResendTimes
        {
            get { return _strResendTimes; }
            set { _strResendTimes = value; }
        }
        private string _strResendDelay;

        public string ResendDelay
        {
            get { return _strResendDelay; }
            set { _strResendDelay = value; }
        }
        public SendFax()
        { }
    }
}
