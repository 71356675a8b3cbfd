/*
 * Connects the trading client to a host plugin interface. It reads this plugin's XML config for
 * the current environment, picks a server, builds a plain and a secure URL and hands both to a
 * shared TradeLibrary instance. Logon runs Initialize again and then signs in through that
 * library, copying the reply onto the host's logon info. GetForm then checks the user and builds
 * one TMainForm, which is reused until it is disposed. Every Set* method except the empty
 * SetAgencyLogoutEvent acts only once that form exists, and Dispose closes the forms, signs out if
 * a logon or user check succeeded, then releases the library.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using PluginInterface;
using TradeInterface.Zenvovel.DataVO;
using TradeClientApp;
using System.Xml;
using System.Reflection;
using ToolsLibrary.util;
using TradeClientApp.Library;
using System.Diagnostics;
using MELNOTOR.Log;

namespace TradePlugin
{
    public class TradePlugin : IPlugin
    {
        private int myPluginNO = 2;
        /// <summary>
        /// Also the key under which Initialize looks up this plugin's entry in the host's
        /// HtConfigInfo table.
        /// </summary>
        private string myName = "Trade";
        private string myConfigFileName = "TradePlugin.xml";
        /// <summary>
        /// 插件信息
        /// </summary>
        private string myDescription = "远山商品市场";
        private string myAuthor = "";
        /// <summary>
        /// Filled from the Text node of the environment config by Initialize; also used as a prefix
        /// in the logoff warning and the GetForm refusal message.
        /// </summary>
        private string myText = string.Empty;
        /// <summary>
        /// Set by GetForm when a TMainForm is built, and then holds the same object as
        /// myLoginedForm; the Set* methods forward to the form only while this is non-null.
        /// </summary>
        public TMainForm mainForm = null;
        private EventHandler MessageEvent = null;
        /// <summary>
        /// Starts true; Initialize sets it false when no config XML is found, otherwise from the
        /// Enable node.
        /// </summary>
        private bool myIsEnable = true;
        private bool myIsNeedLoad = true;
        /// <summary>
        /// Replaced by the DisplayTypes node when present, which Initialize parses as an integer
        /// and casts.
        /// </summary>
        private DisplayTypes myDisplayType = DisplayTypes.F4Dispaly;
        /// <summary>
        /// Returned by GetForm when isLoad is false; Dispose closes it as a TMainForm if it is
        /// still live.
        /// </summary>
        private Form myPreLoginForm = null;
        private Form myLoginedForm = null;
        private string myIpAddress = string.Empty;
        private int myPort = 0;
        private int mySafePort = 0;
        private string myCommunicationUrl = string.Empty;
        private string mySafeCommunicationUrl = string.Empty;
        private string strHttp = "http://";
        private IPluginHost myHost = null;
        public string Description
        {
            get { return myDescription; }
        }
        public string Author
        {
            get { return myAuthor; }
        }

        /// <summary>
        /// 宿主对象
        /// </summary>
        public IPluginHost Host
        {
            get { return myHost; }
            set { myHost = value; }
        }

        public void SetUnLock(bool _UnLock)
        {
            if (mainForm != null)
            {
                mainForm.SetUnLock(_UnLock);
            }
        }

        /// <summary>
        /// 插件的序号
        /// </summary>
        public int PluginNO
        {
            get { return myPluginNO; }
        }

        /// <summary>
        /// 插件名称
        /// </summary>
        public string Name
        {
            get { return myName; }
        }

        /// <summary>
        /// 插件加载配置文件名
        /// </summary>
        public string ConfigFileName
        {
            get { return myConfigFileName; }
        }

        /// <summary>
        /// 插件版本信息
        /// </summary>
        public string Version
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString() + "[" + InterFace.AssemblyVersion + "]"; }
        }

        /// <summary>
        /// 显示的名称
        /// </summary>
        public string Text
        {
            get { return myText; }
        }

        /// <summary>
        /// 是否加载
        /// </summary>
        public bool IsEnable
        {
            get { return myIsEnable; }
        }


        /// <summary>
        /// 是否必须加载
        /// </summary>
        public bool IsNeedLoad
        {
            get { return myIsNeedLoad; }
        }


        /// <summary>
        /// 窗口显示模式
        /// </summary>
        public DisplayTypes DisplayType
        {
            get { return myDisplayType; }
        }

        /// <summary>
        /// 通讯的IP
        /// </summary>
        public string IpAddress
        {
            get { return myIpAddress; }
        }
        /// <summary>
        /// 通讯的端口
        /// </summary>
        public int Port
        {
            get { return myPort; }
        }

        /// <summary>
        /// Port for the secure URL; it equals Port when the selected server entry has no SafePort
        /// node.
        /// </summary>
        public int SafePort
        {
            get { return mySafePort; }
        }
        /// <summary>
        /// 通讯的页面地址
        /// </summary>
        public string SafeCommunicationUrl
        {
            get { return mySafeCommunicationUrl; }
        }

        /// <summary>
        /// 通讯的页面地址
        /// </summary>
        public string CommunicationUrl
        {
            get { return myCommunicationUrl; }
        }

        /// <summary>
        /// Wraps the host handler in the form's own delegate type. Does nothing before GetForm has
        /// built the form or when the handler is null, and each call adds one more subscription, so
        /// two calls make the handler run twice per event.
        /// </summary>
        public void SetLogoutEvent(EventLogOut _LogoutEvent)
        {
            if (mainForm != null)
            {
                if (_LogoutEvent != null)
                {
                    mainForm.LogOutEvent += new TMainForm.LogOut(_LogoutEvent);
                }
            }
        }

        /// <summary>
        /// Same pattern as SetLogoutEvent: effective only after GetForm, and repeated calls
        /// subscribe repeatedly.
        /// </summary>
        public void SetPlayMessage(EventPlayMessage _PlayMessage)
        {
            if (mainForm != null)
            {
                if (_PlayMessage != null)
                {
                    mainForm.PlayMessageEvent += new TMainForm.EventPlayMessage(_PlayMessage);
                }
            }
        }

        /// <summary>
        /// 关闭界面的时候
        /// </summary>
         public void CloseForm()
        {
            // Closes and disposes the logged-in form but leaves the field pointing at it; clearing
            // f only clears the local. The IsDisposed checks here and in GetForm then treat it as
            // gone, so the next GetForm builds a new form.
            if (myLoginedForm != null && !myLoginedForm.IsDisposed)
            {
                TMainForm f = (TMainForm)myLoginedForm;
                f.CloseMainForm();
                f.Dispose();
                f = null;
            }
        }

        /// <summary>
        /// Accepts the agency logout callback but neither stores nor subscribes it.
        /// </summary>
        public void SetAgencyLogoutEvent(EventAgencyLogOut _AgencyLogoutEvent)
        {
        }

        /// <summary>
        /// Effective only after GetForm has built the form; a null handler is ignored.
        /// </summary>
        public void SetLockTree(EventLockTree _LockTreeEvent)
        {
            if (mainForm != null)
            {
                if (_LockTreeEvent != null)
                {
                    mainForm.LockTreeEvent += new TMainForm.LockTree(_LockTreeEvent);
                }
            }
        }

        /// <summary>
        /// Effective only after GetForm has built the form; a null handler is ignored.
        /// </summary>
        public void SetReLoad(EventReLoad _ReLoad)
        {
            if (mainForm != null)
            {
                if (_ReLoad != null)
                {
                    mainForm.ReLoad += new TMainForm.ReLoadHanlder(_ReLoad);
                }
            }
        }

        /// <summary>
        /// Set true by a successful Logon or CheckUser; Dispose calls Logoff only when it is true.
        /// Nothing in this class sets it back to false.
        /// </summary>
        private bool isLogin = false;
        /// <summary>
        /// Identity from the logon reply, converted to int.
        /// </summary>
        private int iIdentity = 0;
        public delegate void InitDataMainForm(string str,int val);
        /// <summary>
        /// Shared instance from GetInstance, configured by Initialize; it stays null until
        /// Initialize gets past the config check, which is the case the null checks in Logon,
        /// chgPWD, CheckUser and Logoff report.
        /// </summary>
        private HttpTrade.Zenvovel.MEBS.Lib.TradeLibrary tradeLibrary = null;
        /// <summary>
        /// 初始化插件
        /// </summary>
        public void Initialize()
        {
            XmlDocument xml = null;
            // Without a host or its config table, xml stays null and the plugin marks itself
            // disabled.
            if (myHost != null && myHost.HtConfigInfo != null)
            {
                PluginConfigInfo pluginConfigInfo = (PluginConfigInfo)myHost.HtConfigInfo[myName];
                xml = pluginConfigInfo.XmlDoc;
            }
            if (xml == null)
            {
                myIsEnable = false;
                return;
            }

            #region 处理配置文件
            string enableFlag = string.Empty;
            string telecomServer = string.Empty;
            string netcomServer = string.Empty;
            string message = string.Empty;
            string communicationUrl = string.Empty;
            // The "d" format gives the enum's numeric value as a string, so the RunMode setting
            // must hold that number, not the name, for the Debug test below to match.
            string runMode = RunMode.Formal.ToString("d");
            XmlElement root = (XmlElement)xml.SelectSingleNode("Root");

            Hashtable Conf = myHost.ConfigurationInfo.getSection("Systems");
            string defaultEnv = "DefaultEnvironment";
            // CurEnvironmentKey picks the environment node; without it, DefaultEnvironment is
            // used.
            if (Conf["CurEnvironmentKey"] != null)
            {
                defaultEnv = (string)Conf["CurEnvironmentKey"];
            }

            //处理系统的环境应用
            bool good = false;
            // Envrionment holds '|'-separated entries shaped like label:key. The current key is
            // kept only if it equals the second ':'-separated field of some entry; e.g.
            // "Test:TestEnv|Live:LiveEnv" accepts "LiveEnv", while "Other" falls back to
            // DefaultEnvironment.
            string[] strEnvs = Conf["Envrionment"].ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in strEnvs)
            {
                string envKey = str.Split(new char[] { ':' })[1];
                if (defaultEnv.Equals(envKey))
                {
                    good = true;
                    break;
                }
            }
            if(!good)
                defaultEnv = "DefaultEnvironment";

            if (Conf["RunMode"] != null)
            {
                runMode = (string)Conf["RunMode"];
            }
            XmlElement nodeXml;
            // Root/<environment>/ConfigInfo holds every setting read below; an absent node leaves
            // the default set above in place.
            nodeXml = (XmlElement)root.SelectSingleNode(string.Format("{0}/ConfigInfo", defaultEnv));

            if (nodeXml.SelectSingleNode("Enable") != null)
                enableFlag = nodeXml.SelectSingleNode("Enable").InnerText.Trim();

            if (nodeXml.SelectSingleNode("Text") != null)
                message = nodeXml.SelectSingleNode("Text").InnerText.Trim();

            if (nodeXml.SelectSingleNode("Http") != null)
                strHttp = nodeXml.SelectSingleNode("Http").InnerText.Trim();

            if (nodeXml.SelectSingleNode("CommunicationUrl") != null)
                communicationUrl = nodeXml.SelectSingleNode("CommunicationUrl").InnerText.Trim();

            if (nodeXml.SelectSingleNode("CurTelecomServer") != null)
                telecomServer = nodeXml.SelectSingleNode("CurTelecomServer").InnerText.Trim();

            if (nodeXml.SelectSingleNode("CurNetcomServer") != null)
                netcomServer = nodeXml.SelectSingleNode("CurNetcomServer").InnerText.Trim();
            if (nodeXml.SelectSingleNode("DisplayTypes") != null)
            {
                myDisplayType = (DisplayTypes)int.Parse(nodeXml.SelectSingleNode("DisplayTypes").InnerText.Trim());
            }

            // An absent Enable node leaves enableFlag empty before it is converted.
            myIsEnable = Tools.StrToBool(enableFlag);

            myText = message;

            // CurServer 0 selects the telecom server list with TelLine as its index; any other
            // value selects the netcom list with NetLine.
            int type = Tools.StrToInt((string)Conf["CurServer"]);
            int telLine = Tools.StrToInt((string)Conf["TelLine"]);
            int netLine = Tools.StrToInt((string)Conf["NetLine"]);

            XmlNode serverList = null;
            int serverSelected = -1;

            if (type == 0)
            {
                serverSelected = telLine;
                serverList = nodeXml.SelectSingleNode("AllTelecomServer");
            }
            else
            {
                serverSelected = netLine;
                serverList = nodeXml.SelectSingleNode("AllNetcomServer");
            }

            // -1 means no line was chosen, so a random index from 0 up to one less than the child
            // count is taken; with 3 servers that is 0, 1 or 2.
            if (serverSelected == -1)
            {
                Random ra = new Random();
                serverSelected = ra.Next(serverList.ChildNodes.Count);
            }

            // The index counts all child nodes of the list, in document order.
            XmlElement element = (XmlElement)serverList.ChildNodes[serverSelected];
            if (element.SelectSingleNode("IPAddress") != null)
                myIpAddress = element.SelectSingleNode("IPAddress").InnerText.Trim();

            if (element.SelectSingleNode("Port") != null)
                myPort = Tools.StrToInt(element.SelectSingleNode("Port").InnerText.Trim());
            if (element.SelectSingleNode("SafePort") != null)
            {
                mySafePort = Tools.StrToInt(element.SelectSingleNode("SafePort").InnerText.Trim());
            }
            else
            {
                mySafePort = myPort;
            }
            myCommunicationUrl = strHttp + myIpAddress + ":" + myPort + "/" + communicationUrl;
            mySafeCommunicationUrl = strHttp.Replace("http://", "https://") + myIpAddress + ":" + mySafePort + "/" + communicationUrl;
            // In debug run mode both URLs are the plain one.
            if (runMode == RunMode.Debug.ToString("d"))
            {
                mySafeCommunicationUrl = myCommunicationUrl;
            }

            // Read from the host's Trade section and passed on to the library below.
            Global.IsWriteLog = Tools.StrToBool((string)myHost.ConfigurationInfo.getSection("Trade")["IsWriteLog"]);

            // The host receives the same two URLs the library is given.
            myHost.TradeUrl = myCommunicationUrl;

            myHost.TradeSafeUrl = mySafeCommunicationUrl;

            #endregion

            // Both URLs and the logging flag are set on the shared library before its Initialize
            // runs.
            tradeLibrary = HttpTrade.Zenvovel.MEBS.Lib.TradeLibrary.GetInstance();

            tradeLibrary.CommunicationUrl = myCommunicationUrl;
            tradeLibrary.SafeCommunicationUrl = mySafeCommunicationUrl;
            tradeLibrary.IsWriteLog = Global.IsWriteLog;
            tradeLibrary.Initialize();
        }

        /// <summary>
        /// Always succeeds with a fixed message and makes no server call.
        /// </summary>
        public bool AgencyLogon(ref string info)
        {
            info = "登录成功！";
            return true;
        }
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public bool Logon(ref string info)
        {
            // Config is re-read on every logon, so the server choice, including a random pick, can
            // change between logons.
            Initialize();
            bool result = false;
            if (myHost == null)
            {
                info = "没有发现插件拥有者，登录失败！";
                return result;
            }

            if (tradeLibrary == null)
            {
                info = "没有初始化通讯对象，登录失败！";
                return result;
            }
            try
            {
                // Credentials and version info come straight from the host's logon info.
                LogonRequestVO requestVO = new LogonRequestVO();
                requestVO.UserID = myHost.SysLogonInfo.TraderID;
                requestVO.Password = myHost.SysLogonInfo.Password;
                requestVO.RegisterWord = myHost.SysLogonInfo.RegisterWord;
                requestVO.VersionInfo = myHost.SysLogonInfo.VersionInfo;

                LogonResponseVO responseVO = tradeLibrary.Logon(requestVO);

                if ((responseVO != null) && (responseVO.RetCode == 0))
                {
                    myHost.SysLogonInfo.LastTime = responseVO.LastTime;
                    myHost.SysLogonInfo.LastIP = responseVO.LastIP;
                    myHost.SysLogonInfo.ChgPWD = responseVO.ChgPWD;
                    // The identity is kept here as an int and given to the host unchanged.
                    iIdentity = Convert.ToInt32(responseVO.Identity);
                    myHost.IdentityType = responseVO.Identity;
                    result = true;
                    isLogin = true;
                }
                else
                {
                    // This branch is also taken for a null response, which has no message to add.
                    info = "登录失败！" + (responseVO == null ? string.Empty : responseVO.RetMessage);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the logon with result false and its message in info.
                info = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Sends old and new password for the host's trader ID through the library and reports the
        /// outcome in info.
        /// </summary>
        public bool chgPWD(ChgPWD chgpwd, string newPWD, string oldPWD, ref string info)
        {
            bool result = false;
            if (myHost == null)
            {
                info = "没有发现插件拥有者，验证失败！";
                return result;
            }

            if (tradeLibrary == null)
            {
                info = "没有初始化通讯对象，验证失败！";
                return result;

            }
            try
            {
                ChgPwdRequestVO chgPwdRequestVO = new ChgPwdRequestVO();
                chgPwdRequestVO.UserID = myHost.SysLogonInfo.TraderID;
                chgPwdRequestVO.OldPassword = oldPWD;
                chgPwdRequestVO.NewPassword = newPWD;
                // ChgPWD.PWD maps to password type "1"; every other value maps to "0".
                if (chgpwd == ChgPWD.PWD)
                {
                    chgPwdRequestVO.PasswordType = "1";
                }
                else
                {
                    chgPwdRequestVO.PasswordType = "0";
                }
                ResponseVO responseVO = tradeLibrary.ChangePwd(chgPwdRequestVO);

                if (responseVO.RetCode == 0)
                {
                    // Global.Password follows the change only for the non-PWD type.
                    if (chgpwd != ChgPWD.PWD)
                    {
                        Global.Password = newPWD;
                    }

                    result = true;
                    info = "密码修改信息：成功！";
                }
                else
                {
                    info = "密码修改信息：失败！原因：" + responseVO.RetMessage;
                }
            }
            catch (Exception ex)
            {
                info = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// Asks the server to confirm the host's trader ID; success also marks the plugin logged in
        /// so Dispose will sign out. Failures are logged and put in info, with the code in
        /// parentheses, e.g. message "M" and code 5 give "身份验证失败！M(5)".
        /// </summary>
        private bool CheckUser(ref string info)
        {
            bool result = false;
            if (myHost == null)
            {
                info = "没有发现插件拥有者，验证失败！";
                return result;
            }

            if (tradeLibrary == null)
            {
                info = "没有初始化通讯对象，验证失败！";
                return result;

            }
            try
            {
                ResponseVO responseVO = tradeLibrary.CheckUser(myHost.SysLogonInfo.TraderID);

                if (responseVO != null)
                {
                    if (responseVO.RetCode == 0)
                    {
                        result = true;
                        isLogin = true;
                        info = "通过身份验证！";
                    }
                    else
                    {
                        info = string.Format("身份验证失败！{0}({1})", responseVO.RetMessage, responseVO.RetCode);
                        Logger.wirte(MsgType.Error, info);
                    }
                }
                else
                {
                    info = "身份验证无响应，请重试！";
                    Logger.wirte(MsgType.Error, info + "responseVO为null");
                }
            }
            catch (Exception ex)
            {
                info = ex.Message;
                Logger.wirte(MsgType.Error, ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Called only from Dispose. Once the server call returns, the logged-in form is closed and
        /// disposed whatever the reply; if the call throws, the form is left as it is.
        /// </summary>
        private bool Logoff(ref string info)
        {
            bool result = false;
            if (myHost == null)
            {
                info = "没有发现插件拥有者，注销失败！";
                return result;
            }

            if (tradeLibrary == null)
            {
                info = "没有初始化通讯对象，退出失败！";
                return result;

            }
            try
            {
                ResponseVO responseVO = tradeLibrary.Logoff(myHost.SysLogonInfo.TraderID);

                if ((responseVO != null) && (responseVO.RetCode == 0))
                {
                    result = true;
                    info = "注销成功！";
                    Logger.wirte(MsgType.Normal, "TradePlugin 注销成功");
                }
                else
                {
                    // As in Logon, a null response has no message to add.
                    info = "注销失败！" + (responseVO == null ? string.Empty : responseVO.RetMessage);
                }
                if (myLoginedForm != null && !myLoginedForm.IsDisposed)
                {
                    TMainForm f = (TMainForm)myLoginedForm;
                    f.CloseMainForm();
                    f.Dispose();
                    f = null;
                }
            }
            catch (Exception ex)
            {
                info = ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 获取界面的数据
        /// </summary>
        /// <param name="isLoad">true:登录验证;false:插件信息</param>
        /// <param name="info">错误信息</param>
        /// <returns></returns>
        public Form GetForm(bool isLoad, ref string info)
        {
            // The pre-login form is returned without any config or user check.
            if (!isLoad)
                return myPreLoginForm;

            // The Trade section must exist, as it becomes Global.HTConfig below.
            if (myHost.ConfigurationInfo.getSection("Trade") == null)
            {
                info = "交易系统没有发现配置信息！";
                return null;
            }

            // CheckUser runs on every call with isLoad true, even when a live form already exists
            // and is returned.
            if (CheckUser(ref info))
            {
                if (myLoginedForm == null || myLoginedForm.IsDisposed)
                {
                    // The globals are filled before the form is constructed, so they are in place
                    // when the TMainForm constructor runs.
                    Global.HTConfig = myHost.ConfigurationInfo.getSection("Trade");
                    Global.M_ResourceManager = myHost.SysResourceManager;
                    Global.m_PMESResourceManager = myHost.PMESResourceManager;
                    Global.UserID = myHost.SysLogonInfo.TraderID;
                    Global.Password = myHost.SysLogonInfo.Password;
                    Global.RegisterWord = myHost.SysLogonInfo.RegisterWord;
                    Global.SystamIcon = myHost.SystemIcon;
                    Global.SystamText = myHost.SystemText;
                    Global.SystamVersion = myHost.SystamVersion;
                    // Records the working area size in Global and may show a warning box first.
                    setScreenSize();
                    try
                    {
                        // If construction throws, the error is logged and returned in info, with no form.
                        mainForm = new TMainForm(tradeLibrary, myHost.IdentityType);
                        // Lock, K-line and minute-line events from the form are passed to the host
                        // through Feedback.
                        mainForm.LockFormEvent += new EventHandler(mainForm_LockFormEvent);
                        mainForm.KLineEvent += new EventHandler<InterFace.CommodityInfoEventArgs>(mainForm_KLineEvent);
                        mainForm.MinLineEvent += new EventHandler<InterFace.CommodityInfoEventArgs>(mainForm_MinLineEvent);
                        InterFace.TopLevel = false;
                        myLoginedForm = mainForm;
                    }
                    catch (Exception ex)
                    {
                        Logger.wirte(ex);
                        info = ex.Message;
                        return null;
                    }
                }
                return myLoginedForm;
            }
            else
            {
                // The reason from CheckUser is appended after this plugin's text.
                info = "没有权限登录" + myText + "错误原因：" + info;
                return null;
            }
        }
        /// <summary>
        /// Tells the host to lock the trade form, as a SendInfo message named "LockTradeForm" with
        /// content "Lock".
        /// </summary>
        void mainForm_LockFormEvent(object sender, EventArgs e)
        {
            PluginCommunicateInfo infoTemp = new PluginCommunicateInfo();
            infoTemp.InfoName = "LockTradeForm";
            infoTemp.InfoType = PluginInfoType.SendInfo;
            infoTemp.InfoContent = "Lock";
            myHost.Feedback(infoTemp, this);
        }


        /// <summary>
        /// Forwards a K-line request: the event's EventInfo becomes the message name and its
        /// commodity code the content.
        /// </summary>
        void mainForm_KLineEvent(object sender, InterFace.CommodityInfoEventArgs e)
        {
            PluginCommunicateInfo infoTemp = new PluginCommunicateInfo();
            infoTemp.InfoName = e.EventInfo;
            infoTemp.InfoType = PluginInfoType.SendInfo;
            infoTemp.InfoContent = e.CommodityCode;
            myHost.Feedback(infoTemp, this);
        }

        /// <summary>
        /// Same forwarding as the K-line handler, for minute-line requests.
        /// </summary>
        void mainForm_MinLineEvent(object sender, InterFace.CommodityInfoEventArgs e)
        {
            PluginCommunicateInfo infoTemp = new PluginCommunicateInfo();
            infoTemp.InfoName = e.EventInfo;
            infoTemp.InfoType = PluginInfoType.SendInfo;
            infoTemp.InfoContent = e.CommodityCode;
            myHost.Feedback(infoTemp, this);
        }

        private ScreenSize getScreenSize()
        {
            // The working area is measured for a throwaway Form1, that is, the screen that form
            // would sit on; that form is disposed once measured.
            Form1 form = new Form1();
            Rectangle r = Screen.GetWorkingArea(form);
            form.Dispose();
            ScreenSize screen = new ScreenSize();

            screen.width = r.Width;
            screen.hight = r.Height;
            return screen;
        }
        /// <summary>
        /// The warning depends on width alone, so 800 by any height shows it; the size is stored
        /// either way.
        /// </summary>
        private void setSize(ScreenSize screenSize)
        {
            if (screenSize.width == 800)
            {
                MessageBox.Show("不建议使用800*600分辨率", "提示");
            }
            Global.screenWidth = screenSize.width;
            Global.screenHight = screenSize.hight;
        }
        private void setScreenSize()
        {
            ScreenSize screens = getScreenSize();
            setSize(screens);
        }

        /// <summary>
        /// Width and height of the working area, carried from getScreenSize to setSize.
        /// </summary>
        private class ScreenSize
        {
            public int width;
            public int hight;
        }



        /// <summary>
        /// Hands the handler to the form's own SetMessageEvent rather than subscribing it here;
        /// effective only after GetForm.
        /// </summary>
        public void SetMessageEvent(EventHandler _messageEvent)
        {
            if (mainForm != null)
            {
                if (_messageEvent != null)
                {
                    mainForm.SetMessageEvent(_messageEvent);
                }
            }
        }

        /// <summary>
        /// Only "HQSelCommodity" messages with InfoType 0, a price change, are handled; others are
        /// ignored.
        /// </summary>
        public void AcceptInfo(PluginCommunicateInfo pluginCommunicateInfo, IPlugin Plugin)
        {
            if (pluginCommunicateInfo.InfoName.Equals("HQSelCommodity"))
            {
                if (pluginCommunicateInfo.InfoType == 0)
                {//改价事件
                    // Any failure while parsing or applying the prices is caught and discarded.
                    try
                    {
                        string commodityId = string.Empty;
                        string buyPrice = string.Empty;
                        string sellPrice = string.Empty;
                        XmlDocument xd = new XmlDocument();
                        // With no resolver, external resources referenced by the message are not
                        // fetched.
                        xd.XmlResolver = null;
                        xd.LoadXml(pluginCommunicateInfo.InfoContent);
                        // Missing nodes leave the matching value as an empty string.
                        if (xd.SelectSingleNode("/ZENVOVEL/COMMODITYID") != null)
                            commodityId = xd.SelectSingleNode("/ZENVOVEL/COMMODITYID").InnerText;
                        if (xd.SelectSingleNode("/ZENVOVEL/BUYPRICE") != null)
                            buyPrice = xd.SelectSingleNode("/ZENVOVEL/BUYPRICE").InnerText;
                        if (xd.SelectSingleNode("/ZENVOVEL/SELLPRICE") != null)
                            sellPrice = xd.SelectSingleNode("/ZENVOVEL/SELLPRICE").InnerText;
                        // Without a logged-in form the parsed prices are dropped.
                        if (this.myLoginedForm != null)
                        {
                            TMainForm tm = (TMainForm)this.myLoginedForm;
                            tm.SetCommodityPrice(commodityId, buyPrice, sellPrice);
                        }

                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// The handler is subscribed before Initdata starts, so it receives that run's progress;
        /// Initdata runs whenever the form exists, even when the handler is null.
        /// </summary>
        public void SetProgressEvent(EventInitData _initDataMainForm)
        {
            if (mainForm != null)
            {
                if (_initDataMainForm != null)
                {
                    mainForm.InitData += new TMainForm.InitDataMainForm(_initDataMainForm);
                }
                mainForm.Initdata();
            }

        }

        /// <summary>
        /// Signs out while the library is still open, then releases it; a failed sign-out is only
        /// logged as a warning.
        /// </summary>
        public void Dispose()
        {
            // CloseMainForm runs here without Dispose; when isLogin is true, Logoff then calls
            // CloseMainForm on the logged-in form again and disposes it.
            if (myPreLoginForm != null && !myPreLoginForm.IsDisposed)
            {
                TMainForm tmForm = (TMainForm)myPreLoginForm;
                tmForm.CloseMainForm();
            }
            if (myLoginedForm != null && !myLoginedForm.IsDisposed)
            {
                TMainForm tmForm = (TMainForm)myLoginedForm;
                tmForm.CloseMainForm();
            }
            if (isLogin)
            {
                string info = string.Empty;
                bool result = Logoff(ref info);
                if (!result)
                    Logger.wirte(MsgType.Warning, myText + "注销用户时发生错误，错误信息：" + info);

            }
            // The library is disposed last, after Logoff has used it.
            if (tradeLibrary != null)
            {
                tradeLibrary.Dispose();
            }
        }
    }
}
