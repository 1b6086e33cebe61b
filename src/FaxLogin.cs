/*
 * Holds six login strings in plain get/set properties over private backing fields. No property
 * checks, trims or converts what it is given, so whatever text is assigned is exactly what a
 * caller reads back, and every property stays null until it is set.
 */
namespace RENRILIA.Cargo.NetFax
{
    /// <summary>
    /// Login fields read from FaxConfigHost.xml, kept as strings and pasted as-is into the
    /// ActionUserInfo element of the login request.
    /// </summary>
    public class FaxLogin
    {
        private string _strAppKey;

        public string AppKey
        {
            get { return _strAppKey; }
            set { _strAppKey = value; }
        }
        private string _strLoginCode;

        public string LoginCode
        {
            get { return _strLoginCode; }
            set { _strLoginCode = value; }
        }
        private string _strSessionID;

        public string SessionID
        {
            get { return _strSessionID; }
            set { _strSessionID = value; }
        }
        private string _strParam1;

        public string Param1
        {
            get { return _strParam1; }
            set { _strParam1 = value; }
        }
        private string _strParam2;

        public string Param2
        {
            get { return _strParam2; }
            set { _strParam2 = value; }
        }
        private string _strParam3;

        public string Param3
        {
            get { return _strParam3; }
            set { _strParam3 = value; }
        }
        /// <summary>
        /// Takes no arguments and sets nothing, so a new FaxLogin has every property null.
        /// </summary>
        public FaxLogin()
        { }
    }
}
