/*
 * Builds a ShellHost with default Systems and Trade sections, the given trader ID and password,
 * and a shell text, then returns the plugin the host loads. The static constructor starts one
 * TradeServer on its default prefix before the first NewPlugin call. Tests run one at a time, so
 * that server and the Console redirection are never used by two tests at once.
 */
using System;
using System.Collections;
using TradeShell;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TradePlugin.Tests
{
    /// <summary>
    /// 测试用的宿主：示例宿主加上插件配置文件和系统配置；交易服务器替身在默认地址上启动一次
    /// </summary>
    internal static class TestShell
    {
        static TestShell()
        {
            // A static constructor runs once, so every test shares this server and its trader
            // state.
            new TradeServer.Server(TradeServer.Server.DefaultPrefix).Start();
        }

        /// <summary>
        /// systems：覆盖Systems节的键、值
        /// </summary>
        public static TradePlugin NewPlugin(out ShellHost host, string traderId, string password, params string[] systems)
        {
            Hashtable section = new Hashtable();
            section["CurEnvironmentKey"] = "DefaultEnvironment";
            section["Envrionment"] = "默认:DefaultEnvironment|测试:Test";
            section["RunMode"] = "1";
            section["CurServer"] = "0";
            section["TelLine"] = "0";
            section["NetLine"] = "0";
            // Pairs are read two at a time; a trailing key with no value is ignored, so
            // ("RunMode", "0", "CurServer") sets only RunMode.
            for (int i = 0; i + 1 < systems.Length; i += 2)
            {
                section[systems[i]] = systems[i + 1];
            }
            host = new ShellHost();
            host.ConfigurationInfo.setSection("Systems", section);
            Hashtable trade = new Hashtable();
            trade["IsWriteLog"] = "1";
            host.ConfigurationInfo.setSection("Trade", trade);
            host.SysLogonInfo.TraderID = traderId;
            host.SysLogonInfo.Password = password;
            host.SystemText = "测试宿主";
            return host.LoadPlugin();
        }
    }
}
