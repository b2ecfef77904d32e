/*
 * Unit tests for the static helpers: address classification, the global temp-file registry and its
 * cleanup, copying the bundled players into the system temp path, getDir's folder lookups, and the
 * add-in's shutdown. Each test writes its files into a fresh folder. The registry, the fixed temp
 * targets and the add-in's application are shared by the whole process, so these tests rely on the
 * assembly-wide setting in WebPaneTests that runs tests one at a time.
 */
using System;
using System.IO;
using Microsoft.Office.Interop.PowerPoint;
using vstoStudy;
using Xunit;

namespace tests
{
    public class HelperTests
    {
        /// <summary>
        /// A Guid in the name gives every call its own folder, so tests never see each other's
        /// files.
        /// </summary>
        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vstoStudy_" + Guid.NewGuid())).FullName;
        }

        [Fact]
        public void GetUrlTypeTellsNetworkLocalAndInvalid()
        {
            string dir = NewFolder();
            string page = Path.Combine(dir, "page.html");
            string text = Path.Combine(dir, "page.txt");
            File.WriteAllText(page, "");
            File.WriteAllText(text, "");

            Assert.Equal(UrlType.Network, UrlValidator.GetUrlType("https://example.com/a?b=1"));
            Assert.Equal(UrlType.Local, UrlValidator.GetUrlType(page));
            // A file URI of an existing page counts as Local, the same as its plain path.
            Assert.Equal(UrlType.Local, UrlValidator.GetUrlType(new Uri(page).AbsoluteUri));
            // The file exists but is not .html, so existence alone does not make an address Local.
            Assert.Equal(UrlType.Invalid, UrlValidator.GetUrlType(text));
            Assert.Equal(UrlType.Invalid, UrlValidator.GetUrlType(Path.Combine(dir, "missing.html")));
            Assert.Equal(UrlType.Invalid, UrlValidator.GetUrlType(""));
            // With the colon missing, the address is rejected rather than read as a relative local
            // path.
            Assert.Equal(UrlType.Invalid, UrlValidator.GetUrlType("http//example.com"));
        }

        [Fact]
        public void CleanupAllDeletesRegisteredFilesAndFolders()
        {
            string dir = NewFolder();
            string readOnly = Path.Combine(dir, "a.tmp");
            string other = Path.Combine(dir, "b.tmp");
            string late = Path.Combine(dir, "late.tmp");
            string inner = Directory.CreateDirectory(Path.Combine(dir, "x", "y")).FullName;
            File.WriteAllText(readOnly, "");
            File.WriteAllText(other, "");
            // The read-only attribute checks that cleanup still removes files that an ordinary
            // delete would refuse.
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);

            GlobalTempFileRegistry.RegisterFile(readOnly);
            // The null entry in a batch is expected to be skipped without throwing.
            GlobalTempFileRegistry.RegisterFiles(new[] { other, null });
            GlobalTempFileRegistry.RegisterFile(late);          // not there yet: not kept
            // The nested folder and its parent are both registered. Whichever is removed first,
            // cleanup must not stop on the other, and the parent must end up gone.
            GlobalTempFileRegistry.RegisterFolder(inner);
            GlobalTempFileRegistry.RegisterFolder(Path.GetDirectoryName(inner));
            File.WriteAllText(late, "");
            GlobalTempFileRegistry.CleanupAll();

            Assert.False(File.Exists(readOnly));
            Assert.False(File.Exists(other));
            Assert.False(Directory.Exists(Path.GetDirectoryName(inner)));
            Assert.True(File.Exists(late));
        }

        [Fact]
        public void EnsurePlayerFoldersCopyTheBundledPlayers()
        {
            // a subfolder beside the built dll, to see that the copy recurses
            string sub = Directory.CreateDirectory(Path.Combine(getDir.GetDllDirectory(), "player", "js")).FullName;
            File.WriteAllText(Path.Combine(sub, "app.js"), "");
            // Fixed targets under the temp path. They are deleted first so that the calls below
            // must copy again.
            string player = Path.Combine(Path.GetTempPath(), "VSTO_VR_Resources", "player");
            string swf = Path.Combine(Path.GetTempPath(), "VSTO_SWF_Resources", "swfplay");
            foreach (string target in new[] { player, swf })
                if (Directory.Exists(target)) Directory.Delete(target, true);

            Assert.Equal(player, VRResourceManager.EnsurePlayerFolder());
            Assert.Equal(swf, VRResourceManager.EnsureSwfPlayerFolder());
            Assert.True(File.Exists(Path.Combine(player, "index.html")));
            Assert.True(File.Exists(Path.Combine(player, "js", "app.js")));
            Assert.True(File.Exists(Path.Combine(swf, "index.html")));

            // a file that can't be read is skipped; the next call copies again
            Directory.Delete(player, true);
            // FileShare.None locks app.js for the using block, so the copy inside cannot read it.
            // Leaving the block releases the lock before the retry.
            using (File.Open(Path.Combine(sub, "app.js"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                VRResourceManager.EnsurePlayerFolder();
            VRResourceManager.EnsurePlayerFolder();
            Assert.True(File.Exists(Path.Combine(player, "js", "app.js")));
        }

        [Fact]
        public void GetDirFindsTheDllTempAndLastFolder()
        {
            Assert.True(File.Exists(Path.Combine(getDir.GetDllDirectory(), "vstoStudy.dll")));
            string temp = getDir.GetTempDirectory();
            // The temp directory is a fixed subfolder of the system temp path, and the next line
            // checks that it is created.
            Assert.Equal(Path.Combine(Path.GetTempPath(), "zenlaNex"), temp);
            Assert.True(Directory.Exists(temp));

            string sep = Path.DirectorySeparatorChar.ToString();
            // A trailing separator is ignored: for "/a/b/" the last folder is "b".
            Assert.Equal("b", getDir.GetLastFolderName(sep + "a" + sep + "b" + sep));
            // A trailing file name is dropped as well, so "/a/b/deck.pptx" also gives "b".
            Assert.Equal("b", getDir.GetLastFolderName(sep + "a" + sep + "b" + sep + "deck.pptx"));
            Assert.Equal(string.Empty, getDir.GetLastFolderName(""));
        }

        [Fact]
        public void AddInFindsThePresentationFolderAndCleansAtShutdown()
        {
            var app = new Application();
            var addIn = new ThisAddIn(app);
            // With no active presentation, the lookup returns null instead of throwing.
            Assert.Null(getDir.GetPptDirectory());

            string dir = NewFolder();
            // The presentation is set after the add-in was built, and the next line still sees it,
            // so the folder is read from the application on each call.
            app.ActivePresentation = new Presentation { FullName = Path.Combine(dir, "deck.pptx") };
            Assert.Equal(dir, getDir.GetPptDirectory());

            string file = Path.Combine(getDir.GetTempDirectory(), "shutdown.tmp");
            File.WriteAllText(file, "");
            GlobalTempFileRegistry.RegisterFile(file);
            // The shutdown handler runs the registry cleanup, which removes the file registered
            // above.
            addIn.ThisAddIn_Shutdown(app, EventArgs.Empty);
            Assert.False(File.Exists(file));
        }
    }
}
