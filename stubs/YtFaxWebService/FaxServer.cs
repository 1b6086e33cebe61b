// Stand-in for the online fax web service YtFaxWebService, which can't be had here. It answers
// the SOAP 1.1 call YtDoAction(string) at /YtFaxWebService.asmx on localhost: the request and
// the reply are DataInfo documents; in a reply one group element holds ErrCode (100 is success),
// Message and the fields of the action. It sends no fax: it keeps what it was given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;

namespace YtFaxWebService
{
    public class FaxServer
    {
        private const string ServiceNamespace = "http://tempuri.org/";

        private class Fax
        {
            public string FaxNum;
            public DateTime SendTime;
            public int FileSize;
        }

        private HttpListener listener = new HttpListener();
        // SessionID to SessionKey of each session that a Login opened and no LogOut ended.
        private Dictionary<string, string> sessions = new Dictionary<string, string>();
        // The faxes that Fax01 accepted, by BatchNo.
        private Dictionary<string, Fax> faxes = new Dictionary<string, Fax>();
        private int lastNumber = 0;

        public void Start(int port)
        {
            listener.Prefixes.Add("http://localhost:" + port + "/YtFaxWebService.asmx/");
            listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string reply;
                try
                {
                    XmlDocument envelope = new XmlDocument();
                    envelope.LoadXml(body);
                    string inputXML = envelope.GetElementsByTagName("YtDoAction", ServiceNamespace)[0].InnerText;
                    reply = "<YtDoActionResponse xmlns=\"" + ServiceNamespace + "\"><YtDoActionResult>"
                        + SecurityElement.Escape(YtDoAction(inputXML)) + "</YtDoActionResult></YtDoActionResponse>";
                    context.Response.StatusCode = 200;
                }
                catch (Exception e)
                {
                    // A request it cannot read gets a SOAP fault, as from a web service that throws.
                    reply = "<soap:Fault><faultcode>soap:Server</faultcode><faultstring>"
                        + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>";
                    context.Response.StatusCode = 500;
                }
                byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>"
                    + "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                    + reply + "</soap:Body></soap:Envelope>");
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string YtDoAction(string inputXML)
        {
            XmlDocument request = new XmlDocument();
            request.LoadXml(inputXML);
            string action = Field(request, "ActionCode");
            if (action == "Login")
            {
                if (Field(request, "AppKey") == "" || Field(request, "LoginCode") == "")
                {
                    return Reply("101", "AppKey或LoginCode为空");
                }
                string sessionID = Guid.NewGuid().ToString("N");
                string sessionKey = Guid.NewGuid().ToString("N");
                sessions[sessionID] = sessionKey;
                return Reply("100", "登录成功", "SessionID", sessionID, "SessionKey", sessionKey);
            }
            if (action == "LogOut")
            {
                sessions.Remove(Field(request, "SessionID"));
                return Reply("100", "已退出");
            }
            if (action != "Fax01" && action != "Fax06")
            {
                return Reply("199", "未知的ActionCode：" + action);
            }
            string key;
            if (!sessions.TryGetValue(Field(request, "SessionID"), out key) || key != Field(request, "SessionKey"))
            {
                return Reply("102", "会话无效");
            }
            if (action == "Fax01")
            {
                Fax fax = new Fax();
                fax.FaxNum = Field(request, "FaxNum");
                if (!Regex.IsMatch(fax.FaxNum, @"^[0-9]+(,[0-9]+)?$"))
                {
                    Console.WriteLine("Fax01 " + fax.FaxNum + ": refused");
                    return Reply("103", "传真号码格式错误：" + fax.FaxNum);
                }
                if (!DateTime.TryParse(Field(request, "SendTime"), out fax.SendTime))
                {
                    fax.SendTime = DateTime.Now;
                }
                fax.FileSize = Convert.FromBase64String(Field(request, "FileContent")).Length;
                lastNumber++;
                string batchNo = "B" + lastNumber.ToString("D6");
                faxes[batchNo] = fax;
                Console.WriteLine("Fax01 " + fax.FaxNum + " SendTime " + fax.SendTime.ToString("yyyy-MM-dd HH:mm:ss")
                    + ", " + fax.FileSize + " bytes: BatchNo " + batchNo);
                return Reply("100", "提交成功", "BatchNo", batchNo, "RefID", "R" + lastNumber.ToString("D6"));
            }
            Fax sent;
            if (!faxes.TryGetValue(Field(request, "Batchno"), out sent))
            {
                return Reply("104", "批次号不存在");
            }
            // 2: not yet called, 6: file missing, 100: sent.
            string failedReason = sent.SendTime > DateTime.Now ? "2" : sent.FileSize == 0 ? "6" : "100";
            return Reply("100", "查询成功", "FailedReason", failedReason);
        }

        private static string Field(XmlDocument request, string name)
        {
            XmlNodeList nodes = request.GetElementsByTagName(name);
            return nodes.Count > 0 ? nodes[0].InnerText : "";
        }

        private static string Reply(string errCode, string message, params string[] fields)
        {
            StringBuilder reply = new StringBuilder("<DataInfo><Result><ErrCode>" + errCode + "</ErrCode><Message>"
                + SecurityElement.Escape(message) + "</Message>");
            for (int i = 0; i < fields.Length; i += 2)
            {
                reply.Append("<" + fields[i] + ">" + SecurityElement.Escape(fields[i + 1]) + "</" + fields[i] + ">");
            }
            return reply.Append("</Result></DataInfo>").ToString();
        }
    }
}
