// Stand-in for the exchange's trade server, which can't be had here. It answers the trade
// library's XML requests over HTTP (HttpListener) with traders and commodities read from
// traders.txt and commodities.txt beside it; password changes last for the server's run only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace TradeServer
{
    public class Server
    {
        /// <summary>
        /// src/TradePlugin.xml 中服务器的地址和端口
        /// </summary>
        public const string DefaultPrefix = "http://127.0.0.1:16888/";

        private class Trader
        {
            public string FilePassword;
            public string Password;
            public string FundPassword;
            public string Identity;
            public string LastTime = string.Empty;
            public string LastIP = string.Empty;
            public bool IsLogon;
        }

        private HttpListener myListener = new HttpListener();
        private Dictionary<string, Trader> myTraders = new Dictionary<string, Trader>();
        private List<string[]> myCommodities = new List<string[]>();

        public Server(string prefix)
        {
            foreach (string[] fields in ReadData("traders.txt"))
            {
                Trader trader = new Trader();
                trader.FilePassword = trader.Password = fields[1];
                trader.FundPassword = fields[2];
                trader.Identity = fields[3];
                myTraders[fields[0]] = trader;
            }
            myCommodities = ReadData("commodities.txt");
            myListener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : DefaultPrefix;
            new Server(prefix).Start();
            Console.WriteLine("交易服务器已启动：" + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            myListener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = myListener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                XmlDocument request = new XmlDocument();
                request.XmlResolver = null;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    request.LoadXml(reader.ReadToEnd());
                }
                string name = request.DocumentElement.GetAttribute("name");
                string userId = Field(request, "UserID");
                Console.WriteLine("{0:HH:mm:ss} 请求 {1} 交易员 {2}", DateTime.Now, name, userId);
                XmlDocument answer = Handle(name, userId, request, context.Request.RemoteEndPoint.Address.ToString());
                byte[] body = Encoding.UTF8.GetBytes(answer.OuterXml);
                context.Response.ContentType = "text/xml; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        private XmlDocument Handle(string name, string userId, XmlDocument request, string address)
        {
            Trader trader;
            myTraders.TryGetValue(userId, out trader);
            if (name == "Commodity")
            {
                XmlDocument answer = Answer(0, string.Empty);
                foreach (string[] commodity in myCommodities)
                {
                    XmlElement node = (XmlElement)answer.DocumentElement.AppendChild(answer.CreateElement("Commodity"));
                    node.SetAttribute("CommodityID", commodity[0]);
                    node.SetAttribute("CommodityName", commodity[1]);
                }
                return answer;
            }
            if (trader == null)
            {
                return Answer(-1, "交易员不存在！");
            }
            if (name == "Logon")
            {
                if (trader.Password != Field(request, "Password"))
                {
                    return Answer(-2, "密码错误！");
                }
                XmlDocument answer = Answer(0, string.Empty, "Identity", trader.Identity, "LastTime", trader.LastTime,
                    "LastIP", trader.LastIP, "ChgPWD", trader.Password == trader.FilePassword ? "1" : "0");
                trader.LastTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                trader.LastIP = address;
                trader.IsLogon = true;
                return answer;
            }
            if (name == "ChangePwd")
            {
                bool isFund = Field(request, "PasswordType") == "1";
                if ((isFund ? trader.FundPassword : trader.Password) != Field(request, "OldPassword"))
                {
                    return Answer(-3, "原密码错误！");
                }
                if (isFund)
                {
                    trader.FundPassword = Field(request, "NewPassword");
                }
                else
                {
                    trader.Password = Field(request, "NewPassword");
                }
                return Answer(0, string.Empty);
            }
            if (name == "CheckUser")
            {
                return trader.IsLogon ? Answer(0, string.Empty) : Answer(-4, "交易员没有登录！");
            }
            if (name == "Logoff")
            {
                trader.IsLogon = false;
                return Answer(0, string.Empty);
            }
            return Answer(-9, "未知请求：" + name);
        }

        private static XmlDocument Answer(int retCode, string retMessage, params string[] fields)
        {
            XmlDocument answer = new XmlDocument();
            XmlElement root = (XmlElement)answer.AppendChild(answer.CreateElement("Response"));
            root.AppendChild(answer.CreateElement("RetCode")).InnerText = retCode.ToString();
            root.AppendChild(answer.CreateElement("RetMessage")).InnerText = retMessage;
            for (int i = 0; i + 1 < fields.Length; i += 2)
            {
                root.AppendChild(answer.CreateElement(fields[i])).InnerText = fields[i + 1];
            }
            return answer;
        }

        private static string Field(XmlDocument request, string name)
        {
            XmlNode node = request.DocumentElement.SelectSingleNode(name);
            return node == null ? string.Empty : node.InnerText;
        }

        /// <summary>
        /// 读取程序旁的数据文件：每行逗号分隔，#开头为注释
        /// </summary>
        private static List<string[]> ReadData(string fileName)
        {
            List<string[]> rows = new List<string[]>();
            foreach (string line in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, fileName)))
            {
                if (line.Trim().Length > 0 && !line.StartsWith("#"))
                {
                    rows.Add(line.Trim().Split(','));
                }
            }
            return rows;
        }
    }
}
