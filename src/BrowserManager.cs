/*
 * Shares one WebView2 environment, kept in a per-user local app data folder, among all WebView2
 * controls, and serves local folders to them under virtual host names. InitWebView gets the
 * environment through GetEnvAsync, attaches the control and keeps new-window requests inside that
 * control. GetHost reads the control's CoreWebView2, so InitWebView must have finished for that
 * control first.
 */
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace vstoStudy
{
    public static class BrowserManager
    {
        /// <summary>
        /// Cached environment; it stays null until a creation succeeds.
        /// </summary>
        private static CoreWebView2Environment _env;
        private static bool _initing = false;

        // 获取共享环境
        public static async Task<CoreWebView2Environment> GetEnvAsync()
        {
            if (_env != null) return _env;
            // Later callers poll every 50 ms until the first creation finishes; if creation
            // throws, they try again themselves.
            if (_initing) { while (_initing) await Task.Delay(50); return _env ?? await GetEnvAsync(); }

            // Set before the first await so that callers arriving while CreateAsync is pending
            // wait instead of creating a second environment.
            _initing = true;
            string userDataFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vstoStudy_WebView2");

            try { _env = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null); }
            finally { _initing = false; }
            return _env;
        }

        // 初始化 WebView (统一入口)
        public static async Task InitWebView(WebView2 webView)
        {
            // Skipping controls that are already initialized also keeps the popup handler from
            // being attached twice.
            if (webView.CoreWebView2 != null) return;

            var env = await GetEnvAsync();
            await webView.EnsureCoreWebView2Async(env);

            // 统一处理弹窗：禁止新窗口
            var core = webView.CoreWebView2;
            core.NewWindowRequested += (s, e) =>
            {
                e.Handled = true;
                core.Navigate(e.Uri); // 在当前窗口打开
            };
        }

        // 文件夹映射 (静态资源调用)
        // 根据文件夹路径获取或创建唯一的映射域名
        private static Dictionary<string, string> hostMap = new Dictionary<string, string>();
        private static object _lock = new object();

        public static string GetHost(WebView2 webView, string dir)
        {
            lock (_lock)
            {
                // Normalizing means "C:\docs\" and "C:\docs" share one dictionary key and one host
                // name.
                dir = Path.GetFullPath(dir).TrimEnd('\\', '/');

                // 如果没映射过，就生成一个唯一的，比如 "h_123456"
                if (!hostMap.ContainsKey(dir))
                {
                    string hostName = "h_" + Math.Abs(dir.GetHashCode()).ToString();
                    hostMap[dir] = hostName;
                }

                // 执行 WebView2 的映射 (虚拟域名 -> 本地文件夹)，每个窗格各自映射
                webView.CoreWebView2.SetVirtualHostNameToFolderMapping(hostMap[dir], dir, CoreWebView2HostResourceAccessKind.Allow);
                return hostMap[dir];
            }
        }
    }
}
