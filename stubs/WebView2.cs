// Stand-in for the Edge WebView2 runtime and its WinForms control, which exist only on Windows.
// It keeps what the add-in sets on a pane (environment, address, virtual hosts) and renders nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
    }

    public class CoreWebView2Environment
    {
        public string UserDataFolder { get; private set; }

        // A new environment on every call; its user data folder is created as the runtime does.
        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null,
            string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
        {
            return Task.Run(() =>
            {
                Directory.CreateDirectory(userDataFolder);
                return new CoreWebView2Environment { UserDataFolder = userDataFolder };
            });
        }
    }

    public enum CoreWebView2HostResourceAccessKind
    {
        Deny,
        Allow,
        DenyCors
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        public string Uri { get; internal set; }
        public bool Handled { get; set; }
    }

    public class CoreWebView2
    {
        internal CoreWebView2(CoreWebView2Environment environment)
        {
            Environment = environment;
        }

        public CoreWebView2Environment Environment { get; private set; }

        public string Source { get; private set; }

        // Stand-in only: host name -> folder, as SetVirtualHostNameToFolderMapping left it.
        public Dictionary<string, string> VirtualHostFolders { get; } = new Dictionary<string, string>();

        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;

        public void Navigate(string uri)
        {
            Source = uri;
        }

        public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath,
            CoreWebView2HostResourceAccessKind accessKind)
        {
            VirtualHostFolders[hostName] = folderPath;
        }

        // Stand-in only, the renderer's part: a page's link asks for a new window.
        public CoreWebView2NewWindowRequestedEventArgs RequestNewWindow(string uri)
        {
            var args = new CoreWebView2NewWindowRequestedEventArgs { Uri = uri, Handled = false };
            NewWindowRequested?.Invoke(this, args);
            return args;
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : System.Windows.Forms.Control
    {
        // null until EnsureCoreWebView2Async gives the pane one
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 == null) CoreWebView2 = new CoreWebView2(environment);
            return Task.CompletedTask;
        }
    }
}
