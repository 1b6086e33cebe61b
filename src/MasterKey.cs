namespace RENRILIA.Cargo.NetFax
{
    /// <summary>
    /// Session fields from a login, kept as strings and pasted as-is into the ActionUserInfo element
    /// of the requests that follow it.
    /// </summary>
    public class MasterKey
    {
        private string _strAppKey;

        public string AppKey
        {
            get { return _strAppKey; }
            set { _strAppKey = value; }
        }
        private string _strSessionID;

        public string SessionID
        {
            get { return _strSessionID; }
            set { _strSessionID = value; }
        }
        private string _strSessionKey;

        public string SessionKey
        {
            get { return _strSessionKey; }
            set { _strSessionKey = value; }
        }
        public MasterKey()
        { }
    }
}
