// Stand-in for Helper of the maker's base library RENRILIA.Base, which can't be had here:
// only the members that the fax dialog calls.
using System;

namespace RENRILIA.Base.Base
{
    public class Helper
    {
        /// <summary>
        /// The folder of the running program; settable, so that a caller can point it elsewhere.
        /// </summary>
        public static string startupPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// "" for null or DBNull, else the value's text.
        /// </summary>
        public static string GetDBString(object value)
        {
            if (value == null || value == DBNull.Value)
            {
                return "";
            }
            return value.ToString();
        }
    }
}
