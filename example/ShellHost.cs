/*
 * Gives the plug-in what it reads from its host: configuration sections, logon data, display
 * settings and, per plug-in name, the plug-in's own XML configuration. LoadPlugin builds that XML
 * configuration before handing the host to the plug-in, and Feedback prints whatever the plug-in
 * reports back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Xml;
using PluginInterface;

namespace TradeShell
{
    /// <summary>
    /// 示例宿主：保存插件配置、系统配置和登录信息，并打印插件的反馈
    /// </summary>
    public class ShellHost : IPluginHost
    {
        /// <summary>
        /// Keyed by plug-in name; each value is the PluginConfigInfo that LoadPlugin stores.
        /// </summary>
        private Hashtable myHtConfigInfo = new Hashtable();
        private ConfigurationInfo myConfigurationInfo = new ConfigurationInfo();
        private SysLogonInfo mySysLogonInfo = new SysLogonInfo();

        public Hashtable HtConfigInfo
        {
            get { return myHtConfigInfo; }
        }

        public ConfigurationInfo ConfigurationInfo
        {
            get { return myConfigurationInfo; }
        }

        public SysLogonInfo SysLogonInfo
        {
            get { return mySysLogonInfo; }
        }

        /// <summary>
        /// These stay null unless a caller sets them; Program sets only the icon, text and version.
        /// </summary>
        public string IdentityType { get; set; }
        public string TradeUrl { get; set; }
        public string TradeSafeUrl { get; set; }
        public ResourceManager SysResourceManager { get; set; }
        public ResourceManager PMESResourceManager { get; set; }
        public Icon SystemIcon { get; set; }
        public string SystemText { get; set; }
        public string SystamVersion { get; set; }

        /// <summary>
        /// 创建插件，读入程序目录中的插件配置文件，并把本宿主交给插件
        /// </summary>
        public TradePlugin.TradePlugin LoadPlugin()
        {
            TradePlugin.TradePlugin plugin = new TradePlugin.TradePlugin();
            PluginConfigInfo configInfo = new PluginConfigInfo();
            configInfo.XmlDoc = new XmlDocument();
            // The file name comes from the plug-in and is resolved against the program's base
            // directory; XmlDocument.Load throws if the file is missing or not well-formed XML,
            // and then no plug-in is returned.
            configInfo.XmlDoc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, plugin.ConfigFileName));
            // Loading a second plug-in with the same Name replaces the earlier entry.
            myHtConfigInfo[plugin.Name] = configInfo;
            plugin.Host = this;
            return plugin;
        }

        public void Feedback(PluginCommunicateInfo info, IPlugin plugin)
        {
            Console.WriteLine("插件反馈：{0} {1}", info.InfoName, info.InfoContent);
        }
    }
}
