/*
 * Talks to the trade server through one shared instance: each public call lists its request
 * fields, posts them with Send, and copies RetCode, RetMessage and any call-specific elements or
 * attributes from the reply into a response object. Logon and ChangePwd go to SafeCommunicationUrl
 * and the other calls to CommunicationUrl; neither URL is set here. Send refuses every call,
 * before any network access, until Initialize has run and again after Dispose.
 */
using System;
using System.Net;
using System.Text;
using System.Xml;
using MELNOTOR.Log;
using TradeInterface.Zenvovel.DataVO;

namespace HttpTrade.Zenvovel.MEBS.Lib
{
    /// <summary>
    /// 交易通讯库：每个调用把一个UTF-8的XML请求POST到服务器，再把服务器的XML应答读入VO
    /// </summary>
    public class TradeLibrary
    {
        /// <summary>
        /// Created when the class is first used; the private constructor leaves GetInstance as the
        /// only way to reach it, so all callers share the URLs, the log flag and the initialized
        /// state.
        /// </summary>
        private static readonly TradeLibrary myInstance = new TradeLibrary();
        private bool myIsInitialized = false;
        public string CommunicationUrl = string.Empty;
        public string SafeCommunicationUrl = string.Empty;
        /// <summary>
        /// When true, Send logs each request and reply in full through Logger.
        /// </summary>
        public bool IsWriteLog = false;

        private TradeLibrary()
        {
        }

        public static TradeLibrary GetInstance()
        {
            return myInstance;
        }

        public void Initialize()
        {
            myIsInitialized = true;
        }

        /// <summary>
        /// 释放后所有调用都失败，直到再次Initialize
        /// </summary>
        public void Dispose()
        {
            myIsInitialized = false;
        }

        public LogonResponseVO Logon(LogonRequestVO requestVO)
        {
            XmlElement answer = Send(SafeCommunicationUrl, "Logon", "UserID", requestVO.UserID, "Password", requestVO.Password,
                "RegisterWord", requestVO.RegisterWord, "VersionInfo", requestVO.VersionInfo);
            LogonResponseVO responseVO = Read(answer, new LogonResponseVO());
            responseVO.LastTime = Field(answer, "LastTime");
            responseVO.LastIP = Field(answer, "LastIP");
            responseVO.ChgPWD = Field(answer, "ChgPWD");
            responseVO.Identity = Field(answer, "Identity");
            return responseVO;
        }

        public ResponseVO ChangePwd(ChgPwdRequestVO requestVO)
        {
            return Read(Send(SafeCommunicationUrl, "ChangePwd", "UserID", requestVO.UserID, "OldPassword", requestVO.OldPassword,
                "NewPassword", requestVO.NewPassword, "PasswordType", requestVO.PasswordType), new ResponseVO());
        }

        public ResponseVO CheckUser(string traderId)
        {
            return Read(Send(CommunicationUrl, "CheckUser", "UserID", traderId), new ResponseVO());
        }

        public ResponseVO Logoff(string traderId)
        {
            return Read(Send(CommunicationUrl, "Logoff", "UserID", traderId), new ResponseVO());
        }

        /// <summary>
        /// 商品列表：每个商品的代码和名称
        /// </summary>
        public CommodityResponseVO GetCommodityList()
        {
            XmlElement answer = Send(CommunicationUrl, "Commodity");
            CommodityResponseVO responseVO = Read(answer, new CommodityResponseVO());
            // Commodity rows are read even when RetCode is nonzero; a missing attribute becomes an
            // empty string.
            foreach (XmlElement node in answer.SelectNodes("Commodity"))
            {
                CommodityVO commodity = new CommodityVO();
                commodity.CommodityID = node.GetAttribute("CommodityID");
                commodity.CommodityName = node.GetAttribute("CommodityName");
                responseVO.CommodityList.Add(commodity);
            }
            return responseVO;
        }

        /// <summary>
        /// 发送请求（fields为字段名、值交替），返回应答的根元素；通讯失败时抛出异常
        /// </summary>
        private XmlElement Send(string url, string name, params string[] fields)
        {
            if (!myIsInitialized)
            {
                throw new InvalidOperationException("通讯对象没有初始化或已释放！");
            }
            XmlDocument request = new XmlDocument();
            XmlElement root = (XmlElement)request.AppendChild(request.CreateElement("Request"));
            root.SetAttribute("name", name);
            // Fields are read as name/value pairs; with an odd count the last name is dropped, and
            // a null value gives an empty element. For example, CheckUser with ("UserID", "T1")
            // sends <Request name="CheckUser"><UserID>T1</UserID></Request>.
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                root.AppendChild(request.CreateElement(fields[i])).InnerText = fields[i + 1] ?? string.Empty;
            }
            if (IsWriteLog)
            {
                Logger.wirte(MsgType.Normal, "请求：" + url + " " + request.OuterXml);
            }
            string answer;
            using (WebClient client = new WebClient())
            {
                client.Encoding = Encoding.UTF8;
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                // UploadString throws WebException when the server cannot be reached or answers
                // with an HTTP error status, so such failures reach the caller as exceptions.
                answer = client.UploadString(url, "POST", request.OuterXml);
            }
            if (IsWriteLog)
            {
                Logger.wirte(MsgType.Normal, "应答：" + answer);
            }
            XmlDocument response = new XmlDocument();
            // With no resolver, LoadXml does not fetch external DTDs or entities named in the
            // reply.
            response.XmlResolver = null;
            response.LoadXml(answer);
            return response.DocumentElement;
        }

        private static T Read<T>(XmlElement answer, T responseVO) where T : ResponseVO
        {
            // Without a RetCode element Field gives an empty string and int.Parse throws
            // FormatException, as it does for a non-numeric code.
            responseVO.RetCode = int.Parse(Field(answer, "RetCode"));
            responseVO.RetMessage = Field(answer, "RetMessage");
            return responseVO;
        }

        private static string Field(XmlElement answer, string name)
        {
            // SelectSingleNode with a bare name looks only at direct child elements of the reply's
            // root; the first match wins, and no match gives an empty string.
            XmlNode node = answer.SelectSingleNode(name);
            return node == null ? string.Empty : node.InnerText;
        }
    }
}
