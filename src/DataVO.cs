/*
 * Plain data objects exchanged with TradeLibrary: request objects carry the fields it sends, and
 * response objects receive the reply's RetCode and RetMessage plus any call-specific values.
 */
using System.Collections.Generic;

namespace TradeInterface.Zenvovel.DataVO
{
    /// <summary>
    /// 服务器应答：RetCode为0表示成功
    /// </summary>
    public class ResponseVO
    {
        /// <summary>
        /// A new response object reads as success until TradeLibrary fills it in from the reply.
        /// </summary>
        public int RetCode = 0;
        public string RetMessage = string.Empty;
    }

    public class LogonRequestVO
    {
        public string UserID = string.Empty;
        public string Password = string.Empty;
        public string RegisterWord = string.Empty;
        public string VersionInfo = string.Empty;
    }

    public class LogonResponseVO : ResponseVO
    {
        public string LastTime = string.Empty;
        public string LastIP = string.Empty;
        /// <summary>
        /// Holds the reply's ChgPWD text unchanged; nothing here turns it into a flag.
        /// </summary>
        public string ChgPWD = string.Empty;
        public string Identity = string.Empty;
    }

    /// <summary>
    /// 修改密码：PasswordType为"0"登录密码，"1"资金密码
    /// </summary>
    public class ChgPwdRequestVO
    {
        public string UserID = string.Empty;
        public string OldPassword = string.Empty;
        public string NewPassword = string.Empty;
        public string PasswordType = string.Empty;
    }

    public class CommodityVO
    {
        public string CommodityID = string.Empty;
        public string CommodityName = string.Empty;
    }

    public class CommodityResponseVO : ResponseVO
    {
        /// <summary>
        /// Starts empty rather than null, so callers can loop over it even when the reply lists no
        /// commodities.
        /// </summary>
        public List<CommodityVO> CommodityList = new List<CommodityVO>();
    }
}
