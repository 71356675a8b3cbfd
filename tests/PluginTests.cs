/*
 * Drives the plugin through the sample shell host from TestShell: each test builds a fresh host
 * and plugin, then calls Initialize, Logon, chgPWD, Dispose or the trade window and checks the
 * plugin's and host's properties. Settings in the Systems section are overridden by the key/value
 * pairs passed to NewPlugin. One TradeServer serves every test, so sign-ins, password changes and
 * sign-outs for a trader carry over between tests, which is why each test uses its own trader ID.
 * The window tests send Console output to a StringWriter to capture what the toolbar asks the
 * shell to do.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using PluginInterface;
using TradeClientApp;
using TradeShell;
using Xunit;

namespace TradePlugin.Tests
{
    public class InitializeTests
    {
        /// <summary>
        /// Each row pairs an environment and server line with the expected text, ports and URLs:
        /// "Other" has no XML node and gets the default text with ports 16888/16889, CurServer "1"
        /// gives port 16891, and RunMode "1" makes the safe URL the same plain http URL.
        /// </summary>
        [Theory]
        [InlineData("Test", "0", "1", "测试环境", 16888, 16889, "http://127.0.0.1:16888/TradeWeb/Communication", "http://127.0.0.1:16888/TradeWeb/Communication")]
        [InlineData("Other", "0", "0", "交易系统", 16888, 16889, "http://127.0.0.1:16888/TradeWeb/Communication", "https://127.0.0.1:16889/TradeWeb/Communication")]
        [InlineData("DefaultEnvironment", "1", "0", "交易系统", 16891, 16891, "http://127.0.0.1:16891/TradeWeb/Communication", "https://127.0.0.1:16891/TradeWeb/Communication")]
        public void ReadsTheChosenEnvironmentAndServerLine(string environment, string curServer, string runMode, string text, int port, int safePort, string url, string safeUrl)
        {
            ShellHost host;
            // The trailing arguments are key/value pairs that replace the default Systems entries.
            TradePlugin plugin = TestShell.NewPlugin(out host, "1001", "111111", "CurEnvironmentKey", environment, "CurServer", curServer, "RunMode", runMode);
            XmlDocument xml = ((PluginConfigInfo)host.HtConfigInfo[plugin.Name]).XmlDoc;
            // Adds a Test environment copied from DefaultEnvironment with only the display text
            // changed, so the Test row differs from the default only in Text and RunMode.
            XmlNode test = xml.DocumentElement.AppendChild(xml.CreateElement("Test"));
            test.InnerXml = xml.SelectSingleNode("Root/DefaultEnvironment").InnerXml.Replace("交易系统", "测试环境");

            plugin.Initialize();

            Assert.True(plugin.IsEnable);
            Assert.Equal(DisplayTypes.F4Dispaly, plugin.DisplayType);
            Assert.Equal(text, plugin.Text);
            Assert.Equal(port, plugin.Port);
            Assert.Equal(safePort, plugin.SafePort);
            Assert.Equal(url, plugin.CommunicationUrl);
            Assert.Equal(safeUrl, plugin.SafeCommunicationUrl);
            Assert.Equal(url, host.TradeUrl);
            Assert.Equal(safeUrl, host.TradeSafeUrl);
        }

        [Fact]
        public void WithoutPluginSettingsIsNotEnabled()
        {
            ShellHost host;
            // With no plugin configuration document, Initialize must leave the plugin disabled
            // rather than fail.
            TradePlugin plugin = TestShell.NewPlugin(out host, "1001", "111111");
            ((PluginConfigInfo)host.HtConfigInfo[plugin.Name]).XmlDoc = null;

            plugin.Initialize();

            Assert.False(plugin.IsEnable);
        }
    }

    public class LogonTests
    {
        [Fact]
        public void LogonFillsTheShellsLogonInfo()
        {
            ShellHost host;
            TradePlugin plugin = TestShell.NewPlugin(out host, "1001", "111111");
            string info = string.Empty;

            // A second Logon with the same trader must also succeed.
            Assert.True(plugin.Logon(ref info));
            Assert.True(plugin.Logon(ref info));

            Assert.Equal("127.0.0.1", host.SysLogonInfo.LastIP);
            Assert.NotEmpty(host.SysLogonInfo.LastTime);
            Assert.Equal("1", host.SysLogonInfo.ChgPWD);
            Assert.Equal("1", host.IdentityType);
        }

        [Fact]
        public void LogonFails()
        {
            ShellHost host;
            string info = string.Empty;
            // A wrong password gives false, and info starts with the failure prefix.
            Assert.False(TestShell.NewPlugin(out host, "1001", "wrong").Logon(ref info));
            Assert.StartsWith("登录失败！", info);

            info = string.Empty;
            // TelLine "1" picks another line; logon still fails, but info carries a different
            // message without the failure prefix.
            Assert.False(TestShell.NewPlugin(out host, "1001", "111111", "TelLine", "1").Logon(ref info));
            Assert.NotEmpty(info);
            Assert.DoesNotContain("登录失败", info);
        }

        [Fact]
        public void ChangesTheSignInPassword()
        {
            ShellHost host;
            // Trader 1002 is used only here because the new password stays on the shared server.
            TradePlugin plugin = TestShell.NewPlugin(out host, "1002", "111111");
            string info = string.Empty;
            Assert.True(plugin.Logon(ref info));

            // The new password comes before the old one, so "wrong" is the old password that gets
            // rejected.
            Assert.False(plugin.chgPWD(ChgPWD.TradePWD, "333333", "wrong", ref info));
            Assert.StartsWith("密码修改信息：失败！", info);
            Assert.True(plugin.chgPWD(ChgPWD.TradePWD, "333333", "111111", ref info));

            // After the change the old password is refused until the host holds the new one.
            Assert.False(plugin.Logon(ref info));
            host.SysLogonInfo.Password = "333333";
            Assert.True(plugin.Logon(ref info));
        }

        [Fact]
        public void DisposeSignsTheTraderOut()
        {
            ShellHost host;
            TradePlugin plugin = TestShell.NewPlugin(out host, "1003", "111111");
            string info = string.Empty;
            Assert.True(plugin.Logon(ref info));

            // Dispose ends the session for 1003 on the server, so a new plugin that only
            // initializes gets no form and the no-permission message.
            plugin.Dispose();
            TradePlugin next = TestShell.NewPlugin(out host, "1003", "111111");
            next.Initialize();

            Assert.Null(next.GetForm(true, ref info));
            Assert.StartsWith("没有权限登录", info);
        }
    }

    public class TradeWindowTests
    {
        private ShellHost myHost;
        private TradePlugin myPlugin;
        /// <summary>
        /// Console output is written here so the toolbar tests can look for the commands the shell
        /// received.
        /// </summary>
        private StringWriter myOutput = new StringWriter();

        /// <summary>
        /// Signs on as 1001 and opens the window before moving Console output, so the captured text
        /// shows only later actions.
        /// </summary>
        private TMainForm OpenWindow()
        {
            myPlugin = TestShell.NewPlugin(out myHost, "1001", "111111");
            string info = string.Empty;
            Assert.True(myPlugin.Logon(ref info));
            TMainForm form = Assert.IsType<TMainForm>(myPlugin.GetForm(true, ref info));
            Console.SetOut(myOutput);
            return form;
        }

        private static ListView List(Form form)
        {
            return form.Controls.OfType<ListView>().Single();
        }

        private static void Click(Form form, string text)
        {
            // Finds a toolbar button by its text across every ToolStrip; Single throws if the text
            // is missing or appears twice.
            form.Controls.OfType<ToolStrip>().SelectMany(bar => bar.Items.Cast<ToolStripItem>()).Single(item => item.Text == text).PerformClick();
        }

        [Fact]
        public void GetFormNeedsASignIn()
        {
            ShellHost host;
            TradePlugin plugin = TestShell.NewPlugin(out host, "9999", "111111");
            plugin.Initialize();
            string info = string.Empty;

            // Without a sign-in, GetForm returns null whether its flag is false or true.
            Assert.Null(plugin.GetForm(false, ref info));
            Assert.Null(plugin.GetForm(true, ref info));
            Assert.StartsWith("没有权限登录", info);
        }

        [Fact]
        public void LoadsTheCommoditiesAndShowsPrices()
        {
            TMainForm form = OpenWindow();
            string progress = string.Empty;

            // The handler records each progress value, so "0;100;" means exactly a start and an
            // end report.
            myPlugin.SetProgressEvent(delegate (string str, int val) { progress += val + ";"; });
            // A quote message for AL01 should fill that row's buy and sell columns, sub-items 2
            // and 3.
            myPlugin.AcceptInfo(new PluginCommunicateInfo { InfoName = "HQSelCommodity", InfoContent = "<ZENVOVEL><COMMODITYID>AL01</COMMODITYID><BUYPRICE>18800</BUYPRICE><SELLPRICE>18810</SELLPRICE></ZENVOVEL>" }, null);

            Assert.Equal("0;100;", progress);
            // The rows are keyed by commodity ID, which is why Items["AL01"] finds the quoted row.
            Assert.Equal(new[] { "CU01", "AL01", "AU01" }, List(form).Items.Cast<ListViewItem>().Select(item => item.Text));
            Assert.Equal("18800", List(form).Items["AL01"].SubItems[2].Text);
            Assert.Equal("18810", List(form).Items["AL01"].SubItems[3].Text);
        }

        [Fact]
        public void ToolbarReachesTheShell()
        {
            TMainForm form = OpenWindow();
            bool loggedOut = false;
            myPlugin.SetLogoutEvent(delegate { loggedOut = true; });
            myPlugin.SetProgressEvent(null);
            form.Show();

            // With no row selected, the K-line button writes nothing; after row 1, AL01, is
            // selected it writes "KLine AL01".
            Click(form, "K线");
            Assert.DoesNotContain("KLine", myOutput.ToString());
            List(form).Items[1].Selected = true;
            Click(form, "K线");
            Assert.Contains("KLine AL01", myOutput.ToString());

            // Locking disables the list until SetUnLock(true) enables it again.
            Click(form, "锁定");
            Assert.Contains("LockTradeForm Lock", myOutput.ToString());
            Assert.False(List(form).Enabled);
            myPlugin.SetUnLock(true);
            Assert.True(List(form).Enabled);

            // The exit button raises the logout event, and CloseForm disposes the window.
            Click(form, "退出");
            Assert.True(loggedOut);
            myPlugin.CloseForm();
            Assert.True(form.IsDisposed);
        }
    }
}
