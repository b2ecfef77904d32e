using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace vstoStudy
{
    public static class WebView2Manager
    {
        private static CoreWebView2Environment _env;
        private static bool _creating;

        public static async Task<CoreWebView2Environment> GetEnvAsync()
        {
            if (_env != null) return _env;

            // Later callers poll every 50 ms until the first creation ends, so all share one
            // environment; if it throws, they try again themselves.
            if (_creating)
            {
                while (_creating) await Task.Delay(50);
                return _env ?? await GetEnvAsync();
            }

            _creating = true;

            string userDataFolder =
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                             "vstoStudy_WebView2");

            // A null browser folder selects the installed WebView2 runtime; the user data folder
            // is fixed under local app data.
            try { _env = await CoreWebView2Environment.CreateAsync(null, userDataFolder); }
            finally { _creating = false; }
            return _env;
        }
    }
}
