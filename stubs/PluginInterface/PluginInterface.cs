// Stand-in for the trading shell's plug-in contract (namespace PluginInterface). The shell that
// loads the plug-in can't be had, so only what TradePlugin and the example shell use is here.
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

namespace PluginInterface
{
    public delegate void EventLogOut();
    public delegate void EventPlayMessage(string message);
    public delegate void EventAgencyLogOut();
    public delegate void EventLockTree(bool isLock);
    public delegate void EventReLoad();
    public delegate void EventInitData(string str, int val);

    public enum DisplayTypes
    {
        F4Dispaly
    }

    public enum PluginInfoType
    {
        SendInfo = 0
    }

    public enum RunMode
    {
        Formal,
        Debug
    }

    /// <summary>
    /// PWD：资金密码；TradePWD：登录密码
    /// </summary>
    public enum ChgPWD
    {
        PWD,
        TradePWD
    }

    /// <summary>
    /// 插件的配置文件
    /// </summary>
    public class PluginConfigInfo
    {
        public XmlDocument XmlDoc;
    }

    /// <summary>
    /// 插件与宿主之间传递的信息
    /// </summary>
    public class PluginCommunicateInfo
    {
        public string InfoName = string.Empty;
        public PluginInfoType InfoType = PluginInfoType.SendInfo;
        public string InfoContent = string.Empty;
    }

    /// <summary>
    /// 宿主的登录信息
    /// </summary>
    public class SysLogonInfo
    {
        public string TraderID = string.Empty;
        public string Password = string.Empty;
        public string RegisterWord = string.Empty;
        public string VersionInfo = string.Empty;
        public string LastTime = string.Empty;
        public string LastIP = string.Empty;
        public string ChgPWD = string.Empty;
    }

    /// <summary>
    /// 宿主的配置信息：节名称对应该节的键值表
    /// </summary>
    public class ConfigurationInfo
    {
        private Hashtable mySections = new Hashtable();

        public Hashtable getSection(string name)
        {
            return (Hashtable)mySections[name];
        }

        public void setSection(string name, Hashtable section)
        {
            mySections[name] = section;
        }
    }

    public interface IPluginHost
    {
        Hashtable HtConfigInfo { get; }
        ConfigurationInfo ConfigurationInfo { get; }
        SysLogonInfo SysLogonInfo { get; }
        string IdentityType { get; set; }
        string TradeUrl { get; set; }
        string TradeSafeUrl { get; set; }
        ResourceManager SysResourceManager { get; }
        ResourceManager PMESResourceManager { get; }
        Icon SystemIcon { get; }
        string SystemText { get; }
        string SystamVersion { get; }
        void Feedback(PluginCommunicateInfo info, IPlugin plugin);
    }

    public interface IPlugin
    {
        string Description { get; }
        string Author { get; }
        IPluginHost Host { get; set; }
        int PluginNO { get; }
        string Name { get; }
        string ConfigFileName { get; }
        string Version { get; }
        string Text { get; }
        bool IsEnable { get; }
        bool IsNeedLoad { get; }
        DisplayTypes DisplayType { get; }
        string IpAddress { get; }
        int Port { get; }
        int SafePort { get; }
        string SafeCommunicationUrl { get; }
        string CommunicationUrl { get; }
        void SetUnLock(bool _UnLock);
        void SetLogoutEvent(EventLogOut _LogoutEvent);
        void SetPlayMessage(EventPlayMessage _PlayMessage);
        void CloseForm();
        void SetAgencyLogoutEvent(EventAgencyLogOut _AgencyLogoutEvent);
        void SetLockTree(EventLockTree _LockTreeEvent);
        void SetReLoad(EventReLoad _ReLoad);
        void Initialize();
        bool AgencyLogon(ref string info);
        bool Logon(ref string info);
        bool chgPWD(ChgPWD chgpwd, string newPWD, string oldPWD, ref string info);
        Form GetForm(bool isLoad, ref string info);
        void SetMessageEvent(EventHandler _messageEvent);
        void AcceptInfo(PluginCommunicateInfo pluginCommunicateInfo, IPlugin Plugin);
        void SetProgressEvent(EventInitData _initDataMainForm);
        void Dispose();
    }
}
