/*
 * Sorts an input string into a network URL, a local HTML page or invalid. GetUrlType runs the
 * regex network check first and falls back to the local check, so a string that passes both counts
 * as Network. The local check accepts a rooted path to an existing file or an absolute file URI,
 * each ending in .html or .htm.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace vstoStudy
{
    // URL验证类
    public class UrlValidator
    {
        // 验证网络URL
        public static bool IsNetworkUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return false;

            string regex = @"^(https?|ftp):\/\/(?:www\.)?[-a-zA-Z0-9@:%._\+~#=]{1,256}\.[a-zA-Z0-9()]{1,6}\b(?:[-a-zA-Z0-9()@:%_\+.~#?&\/=]*)$";
            return Regex.IsMatch(url, regex, RegexOptions.IgnoreCase);
        }

        // 验证本地网页路径
        public static bool IsLocalWebPage(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;

            try
            {
                // 检查是否为有效的文件路径
                if (Path.IsPathRooted(path))
                {
                    // 绝对路径
                    string fullPath = Path.GetFullPath(path);
                    // Rooted paths must exist on disk, but file URIs below are not checked for
                    // existence.
                    if (!File.Exists(fullPath))
                        return false;

                    // 检查是否为网页文件（扩展名）
                    string extension = Path.GetExtension(fullPath).ToLower();
                    return extension == ".html" || extension == ".htm";
                }
                else
                {
                    // 相对路径或URI
                    Uri uri;
                    if (Uri.TryCreate(path, UriKind.Absolute, out uri))
                    {
                        // 如果是URI格式，检查是否为file://且有.html扩展名
                        return uri.IsFile && (uri.LocalPath.EndsWith(".html", StringComparison.OrdinalIgnoreCase) ||
                                              uri.LocalPath.EndsWith(".htm", StringComparison.OrdinalIgnoreCase));
                    }
                }
            }
            catch (ArgumentException)
            {
                return false; // 路径格式无效
            }
            catch (NotSupportedException)
            {
                return false; // 不支持的URI格式
            }

            // Reached for relative paths that are not absolute URIs.
            return false;
        }

        // 获取URL类型
        public static UrlType GetUrlType(string input)
        {
            if (IsNetworkUrl(input))
                return UrlType.Network;
            if (IsLocalWebPage(input))
                return UrlType.Local;
            return UrlType.Invalid;
        }
    }
}
