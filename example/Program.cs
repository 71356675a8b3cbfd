/*
 * Runs one trading plug-in from the command line. The trader ID, password, display settings and
 * the Systems and Trade configuration sections are placed on a ShellHost, which then creates the
 * plug-in and hands itself to it in LoadPlugin. The plug-in is then initialized, checked for
 * IsEnable and logged on before its form is requested, and each failure prints a message and ends
 * the program. Once the form exists, the plug-in's callbacks are wired to console output, the form
 * runs as the main window, and the plug-in is disposed after that window closes.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace TradeShell
{
    public static class Program
    {
        /// <summary>
        /// 用法：TradeShell.exe 交易员代码 密码
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            // Both the trader ID and the password are required; any further arguments are ignored.
            if (args.Length < 2)
            {
                Console.WriteLine("用法：TradeShell.exe 交易员代码 密码");
                return;
            }
            ShellHost host = new ShellHost();
            host.SysLogonInfo.TraderID = args[0];
            host.SysLogonInfo.Password = args[1];
            // GetSection gives null for a section missing from the application's configuration
            // file, and that null is stored as is; a section whose handler yields anything other
            // than a Hashtable makes the cast throw InvalidCastException.
            host.ConfigurationInfo.setSection("Systems", (Hashtable)ConfigurationManager.GetSection("Systems"));
            host.ConfigurationInfo.setSection("Trade", (Hashtable)ConfigurationManager.GetSection("Trade"));
            host.SystemIcon = SystemIcons.Application;
            host.SystemText = "交易终端示例";
            host.SystamVersion = Application.ProductVersion;

            TradePlugin.TradePlugin plugin = host.LoadPlugin();

            plugin.Initialize();
            if (!plugin.IsEnable)
            {
                Console.WriteLine("插件没有启用！");
                return;
            }
            string info = string.Empty;
            bool logon = plugin.Logon(ref info);
            // The logon result and the plug-in's info text are printed whether logon succeeded or
            // not.
            Console.WriteLine("登录：{0} {1}", logon, info);
            if (!logon)
            {
                return;
            }
            Form form = plugin.GetForm(true, ref info);
            if (form == null)
            {
                Console.WriteLine(info);
                return;
            }
            // Closing the form from the logout callback makes Application.Run return, so Dispose
            // and the closing message follow.
            plugin.SetLogoutEvent(delegate { Console.WriteLine("退出"); form.Close(); });
            plugin.SetPlayMessage(delegate (string message) { Console.WriteLine("消息：" + message); });
            plugin.SetLockTree(delegate (bool isLock) { Console.WriteLine("锁定功能树：" + isLock); });
            plugin.SetReLoad(delegate { Console.WriteLine("刷新"); });
            plugin.SetMessageEvent(delegate (object sender, EventArgs e) { Console.WriteLine("提示：" + sender); });
            plugin.SetProgressEvent(delegate (string str, int val) { Console.WriteLine("进度：{0} {1}%", str, val); });
            Application.Run(form);
            plugin.Dispose();
            Console.WriteLine("已关闭");
        }
    }
}
