using System;
using Microsoft.Office.Interop.PowerPoint;

namespace vstoStudy
{
    /// <summary>
    /// The class PowerPoint loads; other code finds it as Globals.ThisAddIn.
    /// </summary>
    public class ThisAddIn
    {
        public Application Application { get; private set; }

        public ThisAddIn(Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        // PowerPoint 退出时调用：清理注册的临时文件
        public void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            GlobalTempFileRegistry.CleanupAll(true);
        }
    }

    internal static class Globals
    {
        public static ThisAddIn ThisAddIn { get; set; }
    }
}
