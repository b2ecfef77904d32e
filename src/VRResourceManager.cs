/*
 * Copies the "player" and "swfplay" folders found beside the executing assembly into subfolders of
 * the user's temp directory, and returns the copy's path. The static constructor fixes both temp
 * roots. Each Ensure method copies its folder recursively through CopyDirectory only when the
 * target is missing, and deletes it again if any file could not be copied.
 */
using System;
using System.IO;
using System.Reflection;

namespace vstoStudy
{
    public static class VRResourceManager
    {
        // 常量：临时资源目录
        public static readonly string PlayerTempRoot;
        public static readonly string SwfTempRoot;

        /// <summary>
        /// Creation errors are swallowed here; CopyDirectory creates the destination, including any
        /// missing parents, when it is needed.
        /// </summary>
        static VRResourceManager()
        {
            PlayerTempRoot = Path.Combine(Path.GetTempPath(), "VSTO_VR_Resources");
            SwfTempRoot = Path.Combine(Path.GetTempPath(), "VSTO_SWF_Resources");
            try
            {
                Directory.CreateDirectory(PlayerTempRoot);
                Directory.CreateDirectory(SwfTempRoot);
            }
            catch { }
        }

        // 确保 VR 播放器资源已被复制并返回目录路径
        public static string EnsurePlayerFolder()
        {
            string target = Path.Combine(PlayerTempRoot, "player");
            // Only the folder's existence is checked, so once it exists its contents are returned
            // as they are and never refreshed; a copy that fails partway removes it again.
            if (!Directory.Exists(target))
            {
                // 源位置：与应用同目录 VSTO 下的 player
                string source = Path.Combine(FindVSTODirectory(), "player");
                bool complete = false;
                // If CopyDirectory throws, for example because the source folder does not exist,
                // complete stays false, the finally block removes the partial copy, and the
                // exception still reaches the caller.
                try { complete = CopyDirectory(source, target, true); }
                finally { if (!complete && Directory.Exists(target)) Directory.Delete(target, true); }
            }
            return target;
        }

        // 确保 SWF 播放器资源已被复制并返回目录路径
        public static string EnsureSwfPlayerFolder()
        {
            string target = Path.Combine(SwfTempRoot, "swfplay");
            if (!Directory.Exists(target))
            {
                string source = Path.Combine(FindVSTODirectory(), "swfplay");
                bool complete = false;
                try { complete = CopyDirectory(source, target, true); }
                finally { if (!complete && Directory.Exists(target)) Directory.Delete(target, true); }
            }
            return target;
        }

        private static string FindVSTODirectory()
        {
            // CodeBase is a file URI; LocalPath turns it into an ordinary file system path.
            string codeBase = Assembly.GetExecutingAssembly().CodeBase;
            string assemblyFile = new Uri(codeBase).LocalPath;
            return Path.GetDirectoryName(assemblyFile);
        }

        // Returns false when a file was skipped.
        private static bool CopyDirectory(string sourceDir, string destinationDir, bool overwrite)
        {
            bool complete = true;
            if (!Directory.Exists(destinationDir)) Directory.CreateDirectory(destinationDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                string dest = Path.Combine(destinationDir, Path.GetFileName(file));
                // A failed copy only marks the result incomplete; the remaining files are still
                // tried.
                try { File.Copy(file, dest, overwrite); } catch { complete = false; }
            }
            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                string dest = Path.Combine(destinationDir, Path.GetFileName(dir));
                // &= always evaluates the recursive call, so every subfolder is copied even after
                // an earlier failure, and one failure anywhere makes the whole result false.
                complete &= CopyDirectory(dir, dest, overwrite);
            }
            return complete;
        }
    }
}
