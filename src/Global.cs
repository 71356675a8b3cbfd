/*
 * Holds process-wide static settings that the trading window reads, such as its text, icon, screen
 * size and trader ID, plus the version string and commodity event arguments shared with it.
 * Nothing here assigns the settings; TMainForm reads them only in its constructor, so they must be
 * set before it is created.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace TradeClientApp
{
    /// <summary>
    /// 交易界面共用的全局信息，由插件在创建主窗口前设置
    /// </summary>
    public static class Global
    {
        public static bool IsWriteLog = false;
        public static Hashtable HTConfig = null;
        public static ResourceManager M_ResourceManager = null;
        public static ResourceManager m_PMESResourceManager = null;
        public static string UserID = string.Empty;
        public static string Password = string.Empty;
        public static string RegisterWord = string.Empty;
        public static Icon SystamIcon = null;
        public static string SystamText = string.Empty;
        public static string SystamVersion = string.Empty;
        /// <summary>
        /// TMainForm copies these straight into its Size, and nothing checks them for 0.
        /// </summary>
        public static int screenWidth = 0;
        public static int screenHight = 0;
    }

    /// <summary>
    /// 用于测量屏幕工作区的空窗口
    /// </summary>
    public class Form1 : Form
    {
    }
}

namespace TradeClientApp.Library
{
    public class InterFace
    {
        /// <summary>
        /// 交易界面程序集的版本
        /// </summary>
        public static string AssemblyVersion = typeof(InterFace).Assembly.GetName().Version.ToString();

        public static bool TopLevel = true;

        /// <summary>
        /// 商品事件参数：EventInfo为KLine或MinLine
        /// </summary>
        public class CommodityInfoEventArgs : EventArgs
        {
            public string EventInfo = string.Empty;
            /// <summary>
            /// Holds the text of the selected list row, which is the commodity ID.
            /// </summary>
            public string CommodityCode = string.Empty;
        }
    }
}
