/*
 * Tracks temporary files and folders the add-in creates and deletes them on demand. The register
 * methods add paths to two shared sets under one lock, and keep only paths that exist at that
 * moment. CleanupAll takes a snapshot of both sets and empties them. It then deletes files before
 * folders, with retries, and may start a delayed background pass for matching files that falls
 * back to scheduling deletion at reboot.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace vstoStudy
{
    public static class GlobalTempFileRegistry
    {
        private static readonly object _lock = new object();

        /// <summary>
        /// The default string comparison is case-sensitive, so the same path written with different
        /// casing is stored twice.
        /// </summary>
        private static readonly HashSet<string> _allGeneratedFiles = new HashSet<string>();
        private static readonly HashSet<string> _allGeneratedFolders = new HashSet<string>();

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, uint dwFlags);
        /// <summary>
        /// Flag for MoveFileEx that, with a null target name, asks Windows to delete the file at
        /// the next restart.
        /// </summary>
        private const uint MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004;
        public static void RegisterFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath)) return;
            lock (_lock)
            {
                // Paths that do not exist yet are dropped silently, so register a file only after
                // it has been written.
                if (File.Exists(filePath))
                {
                    _allGeneratedFiles.Add(filePath);
                    Debug.WriteLine($"注册文件: {filePath}");
                }
            }
        }

        public static void RegisterFolder(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath)) return;
            lock (_lock)
            {
                if (Directory.Exists(folderPath))
                {
                    _allGeneratedFolders.Add(folderPath);
                    Debug.WriteLine($"注册文件夹: {folderPath}");
                }
            }
        }

        /// <summary>
        /// Null entries fail File.Exists and are skipped rather than rejected up front.
        /// </summary>
        public static void RegisterFiles(IEnumerable<string> filePaths)
        {
            lock (_lock)
            {
                foreach (string file in filePaths.Where(File.Exists))
                    _allGeneratedFiles.Add(file);
            }
        }

        /// <summary>
        /// 主动清理：先删文件，再删文件夹（深层优先），带重试
        /// </summary>
        public static void CleanupAll(bool force = false)
        {
            List<string> files, folders;
            lock (_lock)
            {
                // Snapshot and clear happen in one locked step, so paths registered while deletion
                // runs go into fresh sets and wait for the next call.
                files = _allGeneratedFiles.ToList();
                // Longer paths sort first, so a nested folder like C:\t\a\b (8 chars) is removed
                // before its parent C:\t\a (6 chars).
                folders = _allGeneratedFolders.OrderByDescending(f => f.Length).ToList(); // 深层文件夹优先

                _allGeneratedFiles.Clear();
                _allGeneratedFolders.Clear();
            }

            // force raises the attempts from 3 to 5 for files and from 2 to 4 for folders.
            CleanupFilesWithRetry(files, force ? 5 : 3);
            CleanupFoldersWithRetry(folders, force ? 4 : 2);

            // 兜底：无论成功失败，后台再试一次关键文件
            if (files.Any(f => f.Contains("UtoVRPlayer") || f.Contains("player")))
            {
                // The task is not awaited, so CleanupAll returns before this pass ends and its
                // outcome is never observed.
                Task.Run(() => BackgroundForceCleanup(files));
            }
        }

        private static void CleanupFilesWithRetry(List<string> files, int maxRetries)
        {
            foreach (string file in files)
            {
                if (!File.Exists(file)) continue;

                int attempt = 0;
                while (attempt < maxRetries)
                {
                    try
                    {
                        // Clearing attributes removes read-only, which would otherwise make
                        // File.Delete fail.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                        Debug.WriteLine($"✓ 删除文件: {file}");
                        break;
                    }
                    catch (Exception ex)
                    {
                        // There is no sleep after the last attempt, so with 3 attempts a locked
                        // file costs at most 240 ms of waiting.
                        if (attempt == maxRetries - 1)
                            Debug.WriteLine($"✗ 删除失败(最终): {file} - {ex.Message}");
                        else
                            Thread.Sleep(120); // 短等待
                    }
                    attempt++;
                }
            }
        }

        private static void CleanupFoldersWithRetry(List<string> folders, int maxRetries)
        {
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder)) continue;

                int attempt = 0;
                while (attempt < maxRetries)
                {
                    try
                    {
                        Directory.Delete(folder, true);
                        Debug.WriteLine($"✓ 删除文件夹: {folder}");
                        break;
                    }
                    catch
                    {
                        // Sleeps after every failure, including the last, so 2 attempts can wait
                        // 300 ms per folder; failures are not logged.
                        Thread.Sleep(150);
                    }
                    attempt++;
                }
            }
        }

        /// <summary>
        /// 退出时已经打开的文件夹等导致文件被占用
        /// 延迟后再次尝试删除，失败则标记重启删除
        /// </summary>
        private static async Task BackgroundForceCleanup(List<string> files)
        {
            // Gives processes that still hold the files time to release them before the single
            // retry.
            await Task.Delay(800);
            foreach (string file in files.Where(f => File.Exists(f) &&
                      (f.Contains("UtoVRPlayer") || f.Contains("player"))))
            {
                try
                {
                    File.SetAttributes(file, FileAttributes.Normal);
                    File.Delete(file);
                }
                catch
                {
                    // The return value is not checked, so the log line below appears whether or
                    // not the reboot deletion was registered.
                    MoveFileEx(file, null, MOVEFILE_DELAY_UNTIL_REBOOT);
                    Debug.WriteLine($"标记重启删除: {file}");
                }
            }
        }
    }
}
