/*
 * Converts configuration-style strings to bool and int, giving false or 0 instead of throwing.
 */
using System;

namespace ToolsLibrary.util
{
    /// <summary>
    /// 字符串转换工具
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// "true"（不区分大小写）或"1"为true，其余（含null）为false
        /// </summary>
        public static bool StrToBool(string value)
        {
            // Surrounding spaces are ignored, so " TRUE " gives true, while "yes" or "2" gives
            // false.
            return value != null && (value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) || value.Trim() == "1");
        }

        /// <summary>
        /// 转换为整数，无法转换时为0
        /// </summary>
        public static int StrToInt(string value)
        {
            int result;
            // TryParse uses the current culture; "12.5", an out-of-range "3000000000" and null all
            // give 0, the same as "0".
            return int.TryParse(value, out result) ? result : 0;
        }
    }
}
