/*
 * Submits a single fax, and later polls its delivery state, through the YtFaxWebService proxy,
 * exchanging hand-built XML strings whose root is DataInfo. Both public methods follow the same
 * order: read FaxConfigHost.xml from Helper.startupPath into dsParms, and log in with
 * funOpenSession to get a session ID and key. They then send at most one action through
 * funYtDoAction (Fax01 to submit, Fax06 to query), parse the reply, and send LogOut through
 * funCloseSession once the exchange completes. Outcomes are written into columns of the DataRow
 * the caller passes in, and error text comes back through ref strErr or the failedReason column.
 * The fields dsParms, parmsPath and strCallerNum are reloaded on each call, so calls on one
 * instance share and overwrite them, and Pathfile must name the fax file before a send.
 */
using RENRILIA.Base.Base;
using RENRILIA.Cargo.NetFax.cn.tel99.service;
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Xml;

namespace RENRILIA.Cargo.NetFax
{
    public class NetFax
    {
        /// <summary>
        /// Sender line number from the first Hosts row whose HostType is CallerNum; it fills
        /// CallerNum in Fax01 and LineNum in Fax06. It is only assigned when such a row exists, so
        /// a config without it keeps the value from an earlier call on this instance, or the empty
        /// string.
        /// </summary>
        private string strCallerNum = "";

        /// <summary>
        /// 参数配置文件路径
        /// </summary>
        private string parmsPath = "";

        /// <summary>
        /// 存储读取的基础配置
        /// </summary>
        private DataSet dsParms = new DataSet();
        
        /// <summary>
        /// 传真文件存储路径
        /// </summary>
        public string Pathfile = "";

        /// <summary>
        /// Set Pathfile before funSendFaxSingle. An empty or malformed path, or a file that cannot
        /// be read, makes that call return -3.
        /// </summary>
        public NetFax()
        {
        }

        /// <summary>
        /// 发送传真
        /// </summary>
        /// <param name="inputrow"></param>
        /// <param name="outputrow"></param>
        /// <param name="sendfax"></param>
        /// <param name="strErr"></param>
        /// <param name="strInputXML"></param>
        /// <returns></returns>
        public int funSendFaxSingle(DataRow inputrow, ref DataRow outputrow, SendFax sendfax, ref string strErr, ref string strInputXML)
        {
            // Returns -1 when login fails, -2 when the config file or login settings are missing,
            // and -3 when the fax file cannot be read. 0 covers an accepted reply, a rejected reply
            // and a send call that returned nothing, so check strErr and inputrow. inputrow needs
            // the columns faxnum, submitflg, submitcn, failedReason, BatchNo and RefID.
            int ret = 0;
            // Login outcome from funOpenSession: 0 lets the send go on, -1 means a rejected or
            // failed login, -2 means the login settings could not be read.
            int intResult = 0;
            int intFileResult = 0;
            string strOutPutXML = "";
            string strErrCode = "";
            string FaxNum = "";
            // Starts true so that reply fields arriving before any ErrCode are treated as an
            // accepted submit; an ErrCode then switches it for the fields that follow.
            bool boolSendFlg = true;
            StringBuilder strInputData = new StringBuilder();
            // Filled by funOpenSession with SessionID and SessionKey from the login reply and
            // AppKey from the config, then reused for the Fax01 request and for LogOut.
            MasterKey masterkey = new MasterKey();
            FaxLogin faxlogin = new FaxLogin();
            FaxFile faxfile = new FaxFile();
            // Both out values are reset so nothing from a previous call comes back; on this
            // method's paths strInputXML ends up non-empty only when the Fax01 request got no
            // reply.
            strInputXML = "";
            strErr = "";

            // The config is read from the startup directory on every call, so edits to
            // FaxConfigHost.xml take effect on the next send without creating a new NetFax.
            parmsPath = Path.Combine(Helper.startupPath,"FaxConfigHost.xml");
            if (!File.Exists(parmsPath))
            {
                strErr = "参数配置文件不存在";
                return -2;
            }
            else
            {
                //加载基础配置
                dsParms.Clear();
                // ReadXml adds rows to tables already in the DataSet, so without the Clear above a
                // second call would keep the old Hosts rows as well and drHosts[0] would return
                // the value loaded first.
                dsParms.ReadXml(parmsPath);
                // Without a Hosts table nothing is loaded here and the send goes on. ReadXml and
                // Select run outside any try, so a file that is not valid XML, or Hosts rows
                // without a HostType column, throw out of this method instead of returning a code.
                if (dsParms != null && dsParms.Tables.Contains("Hosts"))
                {
                    //加载发送方传真号
                    DataRow[] drHosts = dsParms.Tables["Hosts"].Select("HostType='CallerNum'");
                    // Only the first row of each HostType is used; later duplicates are ignored.
                    if (drHosts.Length > 0)
                    {
                        // A HostName that is DBNull becomes the empty string.
                        strCallerNum = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                    //加载登录验证码
                    drHosts = dsParms.Tables["Hosts"].Select("HostType='LoginCode'");
                    if (drHosts.Length > 0)
                    {
                        faxlogin.LoginCode = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                }


                //建立会话
                intResult = funOpenSession(ref strErr, ref masterkey, ref strInputXML);
                // funOpenSession returns 0 when the login reply has ErrCode 100 or has no ErrCode
                // element at all; in the second case masterkey's session fields are not set from
                // the reply.
                if (intResult == 0)
                {
                    //提取传真文件
                    intFileResult = funGetFaxFileInfo(ref faxfile, ref strErr);
                    // The file is read only after the login, so an unreadable Pathfile is found
                    // only after a login round trip.
                    if (intFileResult == 0)
                    {
                        // ToString turns a DBNull faxnum into the empty string, which is then sent
                        // as an empty FaxNum.
                        FaxNum = inputrow["faxnum"].ToString();

                        strInputData.Remove(0, strInputData.Length);
                        // Every value below is joined in as raw text, so it must already be valid
                        // XML content: a PageHead containing < or & would change the markup of the
                        // request.
                        strInputData.Append("    <DataInfo> ");
                        strInputData.Append("       <ActionUserInfo> ");
                        strInputData.Append("          <ActionCode>Fax01</ActionCode> ");
                        strInputData.Append("          <AppKey>" + masterkey.AppKey + "</AppKey> ");
                        strInputData.Append("          <SessionID>" + masterkey.SessionID + "</SessionID> ");
                        strInputData.Append("          <SessionKey>" + masterkey.SessionKey + "</SessionKey>  ");
                        strInputData.Append("       </ActionUserInfo> ");
                        strInputData.Append("       <FaxInfo> ");
                        // RefID is sent as the fixed text refclient; the RefID returned in the
                        // reply is what gets stored in the row.
                        strInputData.Append("\t         <RefID>refclient</RefID>");
                        strInputData.Append("\t         <PageHead>" + sendfax.PageHead + "</PageHead>");
                        strInputData.Append("          <Footer>" + sendfax.Footer + "</Footer> ");
                        strInputData.Append("          <ReciveCom></ReciveCom>");
                        strInputData.Append("\t         <ReciveCompany></ReciveCompany >");
                        strInputData.Append("\t         <FaxNum>" + FaxNum + "</FaxNum>");
                        strInputData.Append("\t         <UserType>3</UserType>");
                        // Caller number loaded above from the CallerNum host row.
                        strInputData.Append("\t         <CallerNum>" + strCallerNum + "</CallerNum> ");
                        strInputData.Append("\t         <SendTime>" + sendfax.SendTime + "</SendTime> ");
                        strInputData.Append("\t         <ResendTimes>" + sendfax.ResendTimes + "</ResendTimes>");
                        strInputData.Append("\t         <ResendDelay>" + sendfax.ResendDelay + "</ResendDelay>");
                        strInputData.Append("\t         <Subject></Subject> ");
                        strInputData.Append("\t         <CoverPage></CoverPage> ");
                        strInputData.Append("\t         <Mobile></Mobile> ");
                        strInputData.Append("\t         <Balance>0</Balance> ");
                        strInputData.Append("\t         <FaxPages>0</FaxPages> ");
                        strInputData.Append("       </FaxInfo> ");
                        strInputData.Append("       <FileInfo> ");
                        // SrcName is the bare file name from Pathfile without its directory, for
                        // example a.tif for out/a.tif.
                        strInputData.Append("\t         <SrcName>" + faxfile.SrcName + "</SrcName> ");
                        // The whole file as Base64 is about 4/3 of its size: a 3000-byte file
                        // gives 4000 characters.
                        strInputData.Append("\t         <FileContent>" + faxfile.FileContent + "</FileContent> ");
                        // FileSize is the byte count as decimal text, such as 3000 for a 3000-byte
                        // file.
                        strInputData.Append("\t         <FileSize>" + faxfile.FileSize + "</FileSize> ");
                        strInputData.Append("       </FileInfo> ");
                        strInputData.Append("    </DataInfo> ");

                        //发送传真
                        strOutPutXML = funYtDoAction(strInputData.ToString(), ref strErr);
                        // Both null and the empty string count as no reply; the empty string is
                        // what funYtDoAction returns when the call throws.
                        if (strOutPutXML != "" && strOutPutXML != null)
                        {
                            XmlDocument doc = new XmlDocument();
                            // LoadXml is outside any try here, so a reply that is not well-formed
                            // XML throws out of funSendFaxSingle.
                            doc.LoadXml(strOutPutXML);
                            // The reply root must be named DataInfo; fields are looked up among
                            // the children of each of its child elements, whichever section they
                            // sit in.
                            XmlNode root = doc.SelectSingleNode("DataInfo");//查找<DataInfo> 
                            XmlNodeList nodelist = root.ChildNodes;

                            foreach (XmlNode node in nodelist)
                            {
                                // The cast expects every child of DataInfo to be an element;
                                // whitespace between elements is dropped by the default
                                // XmlDocument load, so indented replies pass.
                                XmlElement xe = (XmlElement)node;
                                XmlNodeList childs = xe.ChildNodes;
                                foreach (XmlNode child in childs)
                                {
                                    // Fields are handled in reply order, so ErrCode has to come
                                    // before Message, BatchNo and RefID for them to follow its
                                    // verdict. Example: ErrCode 100 then BatchNo B7 gives
                                    // submitflg 1, submitcn 提交成功 and BatchNo B7; ErrCode 12 then
                                    // Message busy gives submitflg -1, submitcn 提交失败, and a
                                    // failedReason that quotes both 12 and busy.
                                    if (child.Name=="ErrCode")
                                    {
                                        if (child.InnerText == "100")
                                        {
                                            inputrow["submitflg"] = "1";
                                            inputrow["submitcn"] = "提交成功";
                                            boolSendFlg = true;
                                        }
                                        else
                                        {
                                            inputrow["submitflg"] = "-1";
                                            inputrow["submitcn"] = "提交失败";
                                            boolSendFlg = false;
                                        }
                                        // Kept so the Message branch can quote the code next to
                                        // the message text.
                                        strErrCode = child.InnerText;
                                    }
                                    if (child.Name == "Message")
                                    {
                                        // On an accepted submit Message is ignored and
                                        // failedReason keeps its earlier value.
                                        if (!boolSendFlg)
                                        {
                                            strErr = "错误代码：" + strErrCode + "      错误信息："+ child.InnerText;
                                            inputrow["failedReason"] = strErr;
                                        }
                                        
                                    }
                                    if (child.Name=="BatchNo")
                                    {
                                        // BatchNo and RefID are stored only for an accepted
                                        // submit; funCheckSendState later sends them back as
                                        // Batchno and DRefID.
                                        if (boolSendFlg)
                                        {
                                            inputrow["BatchNo"] = child.InnerText;
                                        }
                                    }
                                    if (child.Name == "RefID")
                                    {
                                        if (boolSendFlg)
                                        {
                                            inputrow["RefID"] = child.InnerText;
                                        }
                                    }
                                }
                            }
                            // Ends any edit the caller began with BeginEdit; the fields above were
                            // written straight into inputrow.
                            inputrow.EndEdit();
                            // outputrow refers to the same DataRow object as inputrow, not a copy;
                            // on every other path outputrow keeps the value the caller passed in.
                            outputrow = inputrow;
                            // Within this method LogOut is sent only here, on the path where the
                            // send got a reply, using the same masterkey as the login.
                            funCloseSession(masterkey, ref strErr);
                        }
                        else
                        {
                            // The whole request, including the Base64 file and the session key, is
                            // handed back in strInputXML; ret stays 0 on this path.
                            strInputXML = strInputData.ToString();
                            // The reason is the exception message from funYtDoAction, or empty
                            // when the service returned null or an empty string without throwing.
                            strErr = "传真发送失败，失败原因：" + strErr;
                        }
                    }
                    else
                    {
                        strInputXML = "";
                        // strErr carries the message from FileInfo or from reading the file, for
                        // example when Pathfile is empty.
                        strErr = "传真文件提取失败，失败原因："+ strErr;
                        ret = -3;
                    }
                }
                // These are separate ifs after the success branch, so they only match when the
                // login did not return 0; they set strInputXML to the empty string even when
                // funOpenSession had filled it.
                if (intResult == -1)
                {
                    strInputXML = "";
                    strErr = "会话建立失败，失败原因：" + strErr;
                    ret = -1;
                }
                if (intResult == -2)
                {
                    strInputXML = "";
                    strErr = "提取会话参数失败，失败原因：" + strErr;
                    ret = -2;
                }
                return ret;
            }
        }

        /// <summary>
        /// 查询传真发送状态
        /// </summary>
        /// <param name="drFaxNum">传真信息</param>
        /// <returns></returns>
        public DataRow funCheckSendState(DataRow drFaxNum)
        {
            // Only rows with submitflg "1" and sendflg "0" are queried; other rows are returned
            // without a query. Returns null only when FaxConfigHost.xml is missing. The row needs
            // the BatchNo, RefID, sendflg, sendcn and failedReason columns.
            int ret = 0;
            string strOutPutXML = "";
            // strErr is local, so errors reach the caller only through the failedReason column of
            // the returned row.
            string strErr = "";
            string strInputXML = "";
            StringBuilder strInputData = new StringBuilder();
            MasterKey masterkey = new MasterKey();
            FaxLogin faxlogin = new FaxLogin();

            parmsPath = Path.Combine(Helper.startupPath,"FaxConfigHost.xml");
            if (!File.Exists(parmsPath))
            {
                strErr = "参数配置文件不存在";
                return null;
            }
            else
            {
                //加载基础配置
                dsParms.Clear();
                dsParms.ReadXml(parmsPath);
                if (dsParms != null && dsParms.Tables.Contains("Hosts"))
                {
                    //加载发送方传真号
                    DataRow[] drHosts = dsParms.Tables["Hosts"].Select("HostType='CallerNum'");
                    if (drHosts.Length > 0)
                    {
                        // Refreshes strCallerNum, which is sent as LineNum in the query below.
                        strCallerNum = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                    //加载登录验证码
                    drHosts = dsParms.Tables["Hosts"].Select("HostType='LoginCode'");
                    if (drHosts.Length > 0)
                    {
                        faxlogin.LoginCode = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                }
                

                //建立会话
                ret = funOpenSession(ref strErr, ref masterkey, ref strInputXML);
                // The login runs before the row is checked, so a row that is not pending still
                // costs a Login and LogOut round trip.
                if (ret == 0)
                {
                    // sendflg 0 marks a submit still waiting for a final state; once a final
                    // FailedReason is seen it becomes 1 or -1, and this check skips the row from
                    // then on. Example: submitflg 1 with sendflg 0 is queried, while submitflg -1
                    // is returned unchanged; DBNull in either column reads as the empty string and
                    // is skipped.
                    if (drFaxNum["submitflg"].ToString() == "1" && drFaxNum["sendflg"].ToString()=="0")
                    {
                        strInputData.Remove(0, strInputData.Length);
                        strInputData.Append("    <DataInfo> ");
                        strInputData.Append("       <ActionUserInfo> ");
                        strInputData.Append("          <ActionCode>Fax06</ActionCode> ");
                        strInputData.Append("          <AppKey>" + masterkey.AppKey + "</AppKey> ");
                        strInputData.Append("          <SessionID>" + masterkey.SessionID + "</SessionID> ");
                        strInputData.Append("          <SessionKey>" + masterkey.SessionKey + "</SessionKey>  ");
                        strInputData.Append("       </ActionUserInfo> ");
                        strInputData.Append("       <FaxInfo> ");
                        strInputData.Append("\t         <SyncFlag>1</SyncFlag>");
                        // BatchNo and RefID come from an accepted funSendFaxSingle; a DBNull value
                        // is sent as an empty element.
                        strInputData.Append("\t         <Batchno>" + drFaxNum["BatchNo"].ToString() + "</Batchno>");
                        strInputData.Append("          <DRefID>" + drFaxNum["RefID"].ToString() + "</DRefID> ");
                        strInputData.Append("          <LineNum>" + strCallerNum + "</LineNum>");
                        strInputData.Append("       </FaxInfo> ");
                        strInputData.Append("    </DataInfo> ");

                        //查询发送状态
                        strOutPutXML = funYtDoAction(strInputData.ToString(), ref strErr);
                        XmlDocument doc = new XmlDocument();
                        // funYtDoAction returns an empty string when the call throws; that reads as
                        // a reply with no fields, so the row stays unfinished for the next query.
                        doc.LoadXml(strOutPutXML != "" ? strOutPutXML : "<DataInfo />");
                        // Same DataInfo layout as the send reply: fields are taken from the
                        // children of each section.
                        XmlNode root = doc.SelectSingleNode("DataInfo");//查找<DataInfo> 
                        XmlNodeList nodelist = root.ChildNodes;

                        foreach (XmlNode node in nodelist)
                        {
                            XmlElement xeResult = (XmlElement)node;
                            XmlNodeList childsResult = xeResult.ChildNodes;
                            foreach (XmlNode childResult in childsResult)
                            {
                                // Only FailedReason is read, and it carries the delivery state
                                // code. Codes in the list below leave sendflg at 0 so a later call
                                // asks again, 100 marks the fax sent, and any other code marks it
                                // failed with text from funChooseErrMessage. Example: FailedReason
                                // 31 gives sendflg -1, sendcn 发送失败 and failedReason 失败原因：无人接听. A
                                // reply without FailedReason leaves the row as it was.
                                if (childResult.Name == "FailedReason")
                                {
                                    //如果状态不为“2：未呼叫；5：接收中；20：已发送；21：发送中继失败；30：线路忙；41线路无声”，则发送结果更新
                                    if (childResult.InnerText != "2" && childResult.InnerText != "5" && childResult.InnerText != "20" && childResult.InnerText != "21" && childResult.InnerText != "30" && childResult.InnerText != "41")
                                    {
                                        if (childResult.InnerText == "100")
                                        {
                                            drFaxNum["sendflg"] = "1";
                                            drFaxNum["sendcn"] = "发送成功";
                                        }
                                        else
                                        {
                                            drFaxNum["sendflg"] = "-1";
                                            drFaxNum["sendcn"] = "发送失败";
                                            drFaxNum["failedReason"] = "失败原因：" + funChooseErrMessage(childResult.InnerText);
                                        }
                                    }
                                }
                            }
                        }
                       
                    }
                    // LogOut follows every successful login here, whether or not the row was
                    // queried.
                    funCloseSession(masterkey, ref strErr);
                }
                else
                {
                    // On a failed login the row's flags are left alone and only failedReason is
                    // overwritten, even for a row that already has a final state.
                    if (ret == -1)
                    {
                        // Session errors go to failedReason, which the grid shows as 错误原因.
                        drFaxNum["failedReason"] = "会话建立失败，失败原因：" + strErr;
                    }
                    if (ret == -2)
                    {
                        drFaxNum["failedReason"] = "提取会话参数失败，失败原因：" + strErr;
                    }
                }
                // Ends any edit the caller began; the returned row is the same object that was
                // passed in.
                drFaxNum.EndEdit();
                return drFaxNum;
            }
        }

        /// <summary>
        /// 会话建立 成功返回sessionid和sessionkey  失败则提示
        /// </summary>
        /// <param name="strErr">错误原因</param>
        /// <param name="masterkey">主键</param>
        /// <returns></returns>
        private int funOpenSession(ref string strErr, ref MasterKey masterkey, ref string strInputXML)
        {
            // ret starts at 0, so a reply without an ErrCode element counts as a successful login;
            // once an ErrCode is seen, only the value 100 keeps ret at 0.
            int ret = 0;
            string strOutPutXML = "";
            // A fresh FaxLogin filled from the config by funGetFaxLoginInfo: AppKey, LoginCode,
            // SessionID and Param1 to Param3.
            FaxLogin faxlogin = new FaxLogin();
            StringBuilder strInputData = new StringBuilder();

            // Reset so a successful login hands back empty strings.
            strInputXML = "";
            strErr = "";
            if (funGetFaxLoginInfo(ref faxlogin, ref strErr) == 0)
            {
                // The try covers reading the reply, so malformed XML or an unexpected reply shape
                // ends as -1 with the exception message.
                try
                {
                    strInputData.Append("     <DataInfo>  ");
                    strInputData.Append("        <ActionUserInfo> ");
                    strInputData.Append("            <ActionCode>Login</ActionCode> ");
                    strInputData.Append("            <SessionID>" + faxlogin.SessionID + "</SessionID> ");
                    strInputData.Append("            <AppKey>" + faxlogin.AppKey + "</AppKey> ");
                    strInputData.Append("            <LoginCode>" + faxlogin.LoginCode + "</LoginCode> ");
                    strInputData.Append("            <Param1>" + faxlogin.Param1 + "</Param1> ");
                    strInputData.Append("            <Param2>" + faxlogin.Param2 + "</Param2> ");
                    strInputData.Append("            <Param3>" + faxlogin.Param3 + "</Param3> ");
                    strInputData.Append("        </ActionUserInfo> ");
                    strInputData.Append("    </DataInfo> ");
                    strOutPutXML = funYtDoAction(strInputData.ToString(), ref strErr);
                    if (strOutPutXML != "" && strOutPutXML != null)
                    {
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(strOutPutXML);
                        XmlNode root = doc.SelectSingleNode("DataInfo");//查找<DataInfo> 
                        XmlNodeList nodelist = root.ChildNodes;

                        foreach (XmlNode node in nodelist)
                        {
                            XmlElement xe = (XmlElement)node;
                            XmlNodeList childs = xe.ChildNodes;
                            foreach (XmlNode child in childs)
                            {
                                // As in the send reply, order matters: Message, SessionID and
                                // SessionKey follow the verdict of an ErrCode that came before
                                // them. Example: ErrCode 100, SessionID S1, SessionKey K1 gives
                                // ret 0 with masterkey holding S1 and K1; ErrCode 9 then Message
                                // denied gives ret -1 and strErr denied.
                                if (child.Name == "ErrCode")
                                {
                                    if (child.InnerText == "100")
                                        ret = 0;
                                    else
                                        ret = -1;
                                }
                                if (child.Name == "Message")
                                {
                                    if (ret == -1)
                                        strErr = child.InnerText;
                                }
                                if (child.Name == "SessionID")
                                {
                                    if (ret == 0)
                                        masterkey.SessionID = child.InnerText;
                                }
                                if (child.Name == "SessionKey")
                                {
                                    if (ret == 0)
                                        masterkey.SessionKey = child.InnerText;
                                }
                            }
                        }
                        // AppKey comes from the config, not the reply, and is copied even when the
                        // login was rejected.
                        masterkey.AppKey = faxlogin.AppKey;
                    }
                    else
                    {
                        // No reply: strErr keeps the exception message from funYtDoAction, or
                        // stays empty when the service returned nothing, and the request is handed
                        // back.
                        strInputXML = strInputData.ToString();
                        ret = -1;
                    }
                }
                catch (Exception e)
                {
                    // Exceptions that reach here come from reading the reply, since funYtDoAction
                    // catches those of the call itself; the request XML is handed back with the
                    // message.
                    if (strInputData.ToString() != "" && strInputData.ToString() != null)
                    {
                        strInputXML = strInputData.ToString();
                    }
                    strErr = e.Message;
                    ret = -1;
                }
            }
            else
            {
                strInputXML = "";
                // funGetFaxLoginInfo returns -1 without a message when the config file is missing,
                // so in that case the reason after the prefix is empty.
                strErr = "没有获得用户基本信息，请检查配置文件，错误原因：" + strErr;
                ret = -2;
            }
            return ret;
        }

        /// <summary>
        /// 会话关闭
        /// </summary>
        /// <param name="masterkey">会话主键</param>
        /// <param name="strErr">返回错误原因</param>
        private void funCloseSession(MasterKey masterkey, ref string strErr)
        {

            // Sends LogOut with the session ID and key from the login and an empty AppKey; the
            // reply is not read, so a failed logout shows only as an exception message in strErr.
            StringBuilder strInputData = new StringBuilder();
            strInputData.Append("     <DataInfo>  ");
            strInputData.Append("        <ActionUserInfo> ");
            strInputData.Append("            <ActionCode>LogOut</ActionCode> ");
            strInputData.Append("            <AppKey></AppKey> ");
            strInputData.Append("            <SessionID>" + masterkey.SessionID + "</SessionID> ");
            strInputData.Append("            <SessionKey>" + masterkey.SessionKey + "</SessionKey>  ");
            strInputData.Append("        </ActionUserInfo> ");
            strInputData.Append("    </DataInfo> ");
            funYtDoAction(strInputData.ToString(), ref strErr);
        }

        /// <summary>
        /// webservice接口调用
        /// </summary>
        /// <param name="InPutXML">输入参数的xml格式</param>
        /// <param name="strErr">错误原因</param>
        /// <returns></returns>
        private string funYtDoAction(string InPutXML, ref string strErr)
        {
            // Cleared first so strErr describes only this call.
            strErr = "";
            // Any exception, whether from creating the proxy or from the call, becomes an empty
            // return with its message in strErr; callers treat the empty string as no reply.
            try
            {
                YtFaxWebService service = new YtFaxWebService();
                return service.YtDoAction(InPutXML);
            }
            catch (Exception e)
            {
                strErr = e.Message;
                return "";
            }
        }

        /// <summary>
        /// 加码 路径 文件大小
        /// </summary>
        /// <param name="filename"></param>
        /// <param name="filesize"></param>
        /// <returns></returns>
        private string funEncodeBase64(string filename, ref int filesize)
        {
            // Reads the whole file into memory; the int casts limit it to files below 2 GB. Any
            // error sets filesize 0 and is thrown on to the caller.
            string encode = "";
            try
            {
                FileStream fs = System.IO.File.OpenRead(filename);
                // filesize goes back to the caller, which sends it as FileSize.
                filesize = (int)fs.Length;
                BinaryReader r = new BinaryReader(fs);
                // Base64 turns each 3 bytes into 4 characters and pads the last group, so a 5-byte
                // file gives 8 characters.
                encode = Convert.ToBase64String(r.ReadBytes((int)fs.Length), 0, filesize);
                r.Close();
                fs.Close();
                return encode;
            }
            catch
            {
                filesize = 0;
                throw;
            }
        }

        /// <summary>
        /// 基础配置
        /// </summary>
        /// <param name="faxlogin">传真登录</param>
        /// <param name="strErr">返回错误原因</param>
        /// <returns></returns>
        private int funGetFaxLoginInfo(ref FaxLogin faxlogin, ref string strErr)
        {
            // Returns 0 whenever the file exists and reads without an exception, even when the
            // Hosts table or some of its rows are absent; the missing settings then stay as the
            // new FaxLogin left them. A missing file returns -1 and leaves strErr untouched.
            try
            {
                parmsPath = Path.Combine(Helper.startupPath,"FaxConfigHost.xml");
                if (!File.Exists(parmsPath))
                {
                    return -1;
                }

                //加载基础配置
                dsParms.Clear();
                // This reload replaces what the calling public method had just loaded into
                // dsParms, since both use the same field.
                dsParms.ReadXml(parmsPath);
                if (dsParms != null && dsParms.Tables.Contains("Hosts"))
                {
                    //加载公司代码
                    DataRow[] drHosts = dsParms.Tables["Hosts"].Select("HostType='AppKey'");
                    // Each setting uses the first row of its HostType and maps a DBNull HostName
                    // to the empty string.
                    if (drHosts.Length > 0)
                    {
                        faxlogin.AppKey = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                    //加载登录验证码
                    drHosts = dsParms.Tables["Hosts"].Select("HostType='LoginCode'");
                    if (drHosts.Length > 0)
                    {
                        faxlogin.LoginCode = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                    //加载会话SessionID
                    drHosts = dsParms.Tables["Hosts"].Select("HostType='SessionID'");
                    if (drHosts.Length > 0)
                    {
                        faxlogin.SessionID = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                    //加载会话Param1
                    drHosts = dsParms.Tables["Hosts"].Select("HostType='Param1'");
                    if (drHosts.Length > 0)
                    {
                        faxlogin.Param1 = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                    //加载会话Param2
                    drHosts = dsParms.Tables["Hosts"].Select("HostType='Param2'");
                    if (drHosts.Length > 0)
                    {
                        faxlogin.Param2 = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                    //加载会话Param3
                    drHosts = dsParms.Tables["Hosts"].Select("HostType='Param3'");
                    if (drHosts.Length > 0)
                    {
                        faxlogin.Param3 = drHosts[0]["HostName"] == DBNull.Value ? "" : drHosts[0]["HostName"].ToString();
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                strErr = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// 基础配置 文件信息
        /// </summary>
        /// <param name="faxfile">文件</param>
        /// <param name="strErr">返回错误原因</param>
        /// <returns></returns>
        private int funGetFaxFileInfo(ref FaxFile faxfile, ref string strErr)
        {
            // Returns -1, with the error in strErr, when Pathfile is not a usable path or the file
            // cannot be read.
            try
            {
                int filelength = 0;
                // FileInfo throws for an empty or malformed Pathfile, and funEncodeBase64 throws
                // for a file that cannot be opened; both land in the catch as -1.
                FileInfo finfo = new FileInfo(Pathfile);
                // Only the file name goes to SrcName; the content comes from a full read of
                // Pathfile.
                faxfile.SrcName = finfo.Name;
                faxfile.FileContent = funEncodeBase64(Pathfile, ref filelength);
                faxfile.FileSize = filelength.ToString();
                return 0;
            }
            catch (Exception e)
            {
                strErr = e.Message;
                return -1;
            }
        }

        /// <summary>
        /// 错误代码类型
        /// </summary>
        /// <param name="strErrCode">错误代码</param>
        /// <returns></returns>
        private string funChooseErrMessage(string strErrCode)
        {
            string strRet;
            // Maps a final FailedReason code to display text. A code without a case, for example
            // 99, gets 发送失败, the same text as 22. funCheckSendState never passes 100 or the codes
            // it treats as still in progress.
            switch (strErrCode)
            {
                case "1":
                    strRet = "无法转换";
                    break;
                case "3":
                    strRet = "同步失败";
                    break;
                case "4":
                    strRet = "已发送，等待接收";
                    break;
                case "6":
                    strRet = "文件不存在";
                    break;
                case "10":
                    strRet = "余额不足";
                    break;
                case "22":
                    strRet = "发送失败";
                    break;
                case "23":
                    strRet = "未能发送";
                    break;
                case "31":
                    strRet = "无人接听";
                    break;
                case "32":
                    strRet = "对方挂断";
                    break;
                case "33":
                    strRet = "信号中断";
                    break;
                case "34":
                    strRet = "号码未接通";
                    break;
                case "35":
                    strRet = "号码不存在";
                    break;
                case "36":
                    strRet = "数据不完整";
                    break;
                case "37":
                    strRet = "程序异常";
                    break;
                case "40":
                    strRet = "失败已重发";
                    break;
                default:
                    strRet = "发送失败";
                    break;
            }
            return strRet;
        }
    }
}
