/*
 * Drives the add-in end to end from the command line. It makes args[0] the active presentation of
 * a new Application and starts the add-in on it. It prints the presentation folder and the UrlType
 * of each further argument, then opens the bundled player in a WebView2 pane. Last, it registers a
 * temp file and runs the shutdown handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Web.WebView2.WinForms;

namespace vstoStudy
{
    internal static class Program
    {
        // 用法: example <演示文稿路径> <地址>...
        private static async Task Main(string[] args)
        {
            // PowerPoint 打开演示文稿并加载插件
            var app = new Application { ActivePresentation = new Presentation { FullName = Path.GetFullPath(args[0]) } };
            var addIn = new ThisAddIn(app);
            Console.WriteLine(getDir.GetPptDirectory());

            foreach (string address in args.Skip(1))
                Console.WriteLine(UrlValidator.GetUrlType(address));

            // 窗格：打开播放器页面。没有消息循环，await 之后在线程池上继续
            System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
            var webView = new WebView2();
            await BrowserManager.InitWebView(webView);
            // GetHost maps the player folder to a virtual host on this control, so the https
            // address below is served from that folder on disk.
            string host = BrowserManager.GetHost(webView, VRResourceManager.EnsurePlayerFolder());
            webView.CoreWebView2.Navigate("https://" + host + "/index.html");
            Console.WriteLine(webView.CoreWebView2.Source);

            string tempFile = Path.Combine(getDir.GetTempDirectory(), "example.tmp");
            File.WriteAllText(tempFile, "example");
            GlobalTempFileRegistry.RegisterFile(tempFile);

            // PowerPoint 退出
            addIn.ThisAddIn_Shutdown(app, EventArgs.Empty);
            // Shutdown is expected to delete registered files, so this should print False.
            Console.WriteLine(File.Exists(tempFile));
        }
    }
}
