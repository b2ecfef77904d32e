/*
 * Tests for the two WebView2 helper classes. Concurrent GetEnvAsync calls must share one
 * environment, and one failure when creation fails, and a failure must not stick. InitWebView must
 * keep popups in the same pane and attach its handler only once. GetHost must give each folder a
 * stable virtual host name that is mapped on every control it is asked for.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.WinForms;
using vstoStudy;
using Xunit;

// 注册表、Globals 和窗格都是静态共享的：测试依次运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    public class WebPaneTests
    {
        static WebPaneTests()
        {
            // Stops the first WinForms control made on a test thread from installing its own
            // synchronization context, whose continuations would wait for a message loop the tests
            // never run.
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
        }

        [Fact]
        public async Task EveryCallerGetsOneEnvironmentPerClass()
        {
            // Both classes are expected to use this same folder under LocalApplicationData, as the
            // last assertions check.
            string userData = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vstoStudy_WebView2");

            // a file where the user data folder goes: every caller gets the error, and a later call
            // creates the environment once the file is gone
            if (Directory.Exists(userData)) Directory.Delete(userData, true);
            // A file at the folder's path keeps the folder from being created, so environment
            // creation must fail.
            File.WriteAllText(userData, "");
            try
            {
                foreach (var type in new[] { typeof(BrowserManager), typeof(WebView2Manager) })
                {
                    // Reflection clears each class's private cached environment, so both start
                    // uncached.
                    type.GetField("_env", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                    var method = type.GetMethod("GetEnvAsync");
                    // Two concurrent calls: WhenAll faults if either one fails.
                    var failed = Task.WhenAll((Task)method.Invoke(null, null), (Task)method.Invoke(null, null));
                    // The five-second race turns a call that never completes into a test failure
                    // instead of a hang.
                    Assert.Same(failed, await Task.WhenAny(failed, Task.Delay(5000)));
                    Assert.True(failed.IsFaulted);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the retry below and later runs can create
                // the folder.
                File.Delete(userData);
            }

            // After the failure, the next calls must retry rather than return the cached fault,
            // and both must get the same instance.
            var browser = await Task.WhenAll(BrowserManager.GetEnvAsync(), BrowserManager.GetEnvAsync());
            var manager = await Task.WhenAll(WebView2Manager.GetEnvAsync(), WebView2Manager.GetEnvAsync());

            Assert.Same(browser[0], browser[1]);
            Assert.Same(manager[0], manager[1]);
            Assert.Equal(userData, browser[0].UserDataFolder);
            Assert.Equal(userData, manager[0].UserDataFolder);
            Assert.True(Directory.Exists(userData));
        }

        [Fact]
        public async Task InitWebViewLoadsNewWindowsInThePaneOnce()
        {
            var webView = new WebView2();
            await BrowserManager.InitWebView(webView);
            var core = webView.CoreWebView2;
            Assert.Same(await BrowserManager.GetEnvAsync(), core.Environment);

            // The installed handler marks the popup handled and navigates this pane to its
            // address.
            var args = core.RequestNewWindow("https://example.com/popup");
            Assert.True(args.Handled);
            Assert.Equal("https://example.com/popup", core.Source);

            // A handler attached between two calls sees whether the second call adds another.
            core.NewWindowRequested += (s, e) => e.Handled = false;
            // A second call keeps the same core. If it added another handler, that handler would
            // run after the one above and set Handled back to true.
            await BrowserManager.InitWebView(webView);
            Assert.Same(core, webView.CoreWebView2);
            Assert.False(core.RequestNewWindow("https://example.com/again").Handled);
        }

        [Fact]
        public async Task GetHostMapsAFolderOnceWithOrWithoutTrailingSeparator()
        {
            var webView = new WebView2();
            await BrowserManager.InitWebView(webView);
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vstoStudy_host")).FullName;

            // With or without a trailing separator, the folder must give the same "h_" host and
            // exactly one mapping.
            string host = BrowserManager.GetHost(webView, dir + Path.DirectorySeparatorChar);
            Assert.Equal(host, BrowserManager.GetHost(webView, dir));
            Assert.StartsWith("h_", host);
            Assert.Single(webView.CoreWebView2.VirtualHostFolders);
            Assert.Equal(dir, webView.CoreWebView2.VirtualHostFolders[host]);

            // a second pane gets the same host, mapped on its own control
            var other = new WebView2();
            await BrowserManager.InitWebView(other);
            // The host name depends only on the folder, yet each control needs its own mapping.
            Assert.Equal(host, BrowserManager.GetHost(other, dir));
            Assert.Equal(dir, other.CoreWebView2.VirtualHostFolders[host]);
        }
    }
}
