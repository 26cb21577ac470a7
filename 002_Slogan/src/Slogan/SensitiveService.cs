/*
 * String extension methods that mask text with '*'. ReplaceHalfStar stars out the middle half of a
 * string. The FilterSensitive overloads apply it either to the whole input or to each occurrence
 * of the given words, matched as plain substrings or as whole words through a regex. A null source
 * yields null.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Slogan
{
    /// <summary>
    /// 敏感信息过滤接口
    /// </summary>
    public static class SensitiveService
    {
        /// <summary>
        /// 将字符串source中间一半的字符转为*
        /// </summary>
        /// <param name="source">需要检测的字符串</param>
        /// <returns></returns>
        private static string ReplaceHalfStar(string source)
        {
            // d is the number of stars, half the length rounded up, and i is where they start, a
            // quarter of the length rounded down. Example: "abcdefgh" gives d 4, i 2 and
            // "ab****gh"; "abcde" gives d 3, i 1 and "a***e".
            int d = source.Length % 2 == 0 ? source.Length / 2 : (source.Length / 2 + 1);
            int i = source.Length / 4;
            StringBuilder sb = new StringBuilder();
            string sss = null;
            // The capacity is set to d and the loop appends stars until it is reached. d is 0 only
            // for an empty source, which returns an empty string.
            sb.Capacity = (d == 0) ? source.Length : d;
            for (int ib = 0; ib < sb.Capacity; ib++)
                sb.Append('*');
            if (d == 0)
                sss = sb.ToString();
            else
                sss = source.Remove(i, d).Insert(i, sb.ToString());
            return sss;
        }

        /// <summary>
        /// 检测信息中是否包含敏感词，如果包含，敏感词前一半以*代替
        /// </summary>
        /// <param name="source">待检测的字符串</param>
        /// <returns>过滤以后的字符串</returns>
        public static string FilterSensitive(this string source)
        {
            return (source == null) ? null : ReplaceHalfStar(source);
        }

        /// <summary>
        /// 检测信息中是否包含敏感词，如果包含，敏感词前一半以*代替
        /// </summary>
        /// <param name="source">待检测的字符串</param>
        /// <param name="sensitive">敏感词</param>
        /// <returns>过滤以后的字符串</returns>
        public static string FilterSensitive(this string source, params string[] sensitive)
        {
            return FilterSensitive(source, false, sensitive);
        }

        /// <summary>
        /// 检测信息中是否包含敏感词，如果包含，敏感词前一半以*代替
        /// </summary>
        /// <param name="source">待检测的字符串</param>
        /// <param name="wholeWordMatch">是否全词匹配</param>
        /// <param name="sensitive">敏感词</param>
        /// <returns>过滤以后的字符串</returns>
        public static string FilterSensitive(this string source, bool wholeWordMatch, params string[] sensitive)
        {
            if (source == null)
                return null;

            // Words are applied in array order, each to the result of the one before, so a later
            // word is matched against text that earlier words have already starred. Null or empty
            // words are skipped.
            foreach (string item in sensitive)
            {
                if (string.IsNullOrEmpty(item))
                    continue;

                if (wholeWordMatch)
                {
                    // The \b anchors restrict matches to word boundaries, and Regex.Escape makes
                    // the word's own characters match literally.
                    string pattern = @"\b" + Regex.Escape(item) + @"\b";
                    Regex r = new Regex(pattern);
                    source = r.Replace(source, ReplaceHalfStar(item));
                }
                else
                {
                    // Plain mode replaces every occurrence, including ones inside longer words;
                    // matching is case-sensitive in both modes.
                    source = source.Replace(item, ReplaceHalfStar(item));
                }
            }

            return source;
        }
    }
}
