/*
 * Path helpers for the add-in: the directory of its own assembly, the folder of the active
 * presentation, the last folder name in a path, and a project folder under the system temp
 * directory. The two directory lookups return null on any exception rather than throwing.
 */
using Microsoft.Office.Interop.PowerPoint;
using System;
using System.IO;
namespace vstoStudy
{
    public class getDir
    {
        /// <summary>
        /// 获取当前 dll 文件的目录
        /// </summary>
        /// <returns>dll 文件所在目录的路径</returns>
        public static string GetDllDirectory()
        {
            try
            {
                // 获取当前执行代码的程序集（dll）的完整路径
                string assemblyPath = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
                // 处理 URL 格式的路径
                Uri uri = new Uri(assemblyPath);
                string localPath = uri.LocalPath;
                // 获取该路径的目录部分
                return Path.GetDirectoryName(localPath);
            }
            catch (Exception)
            {
                // Callers must handle null, because any failure in the lookup ends here.
                return null;
            }
        }
        public static string GetPptDirectory()
        {
            try
            {
                // 获取当前打开的 PowerPoint 应用程序
                Application pptApp = Globals.ThisAddIn.Application;
                // 获取当前活动的演示文稿
                Presentation activePresentation = pptApp.ActivePresentation;

                if (activePresentation != null)
                {
                    // 获取演示文稿的完整路径
                    string pptFullPath = activePresentation.FullName;
                    // 提取目录部分
                    return Path.GetDirectoryName(pptFullPath);
                }
                else
                {
                    Console.WriteLine("当前没有打开的演示文稿。");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // PowerPoint failures are written to the console and yield null, the same result
                // as having no presentation.
                Console.WriteLine($"获取 PPT 目录失败: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// 提取路径的最后一层文件夹名
        /// </summary>
        /// <returns>路径的最后一层文件夹名</returns>
        public static string GetLastFolderName(string path)
        {
            // Null or empty input gives an empty string; trailing separators are trimmed next so
            // that C:\a\b\ yields b rather than an empty name.
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            // 去除路径末尾的分隔符（如果存在）
            path = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // 获取路径的最后一部分
            string folderName = Path.GetFileName(path);

            // 处理特殊情况：如果最后一部分为空或像文件名，则取父目录的名称
            if (string.IsNullOrEmpty(folderName) || folderName.Contains(".")) // 可能是文件名
            {
                // Any last segment containing a dot counts as a file, so C:\a\file.txt gives a,
                // but a folder path C:\a\v1.2 also gives a.
                string parentDir = Path.GetDirectoryName(path);
                folderName = string.IsNullOrEmpty(parentDir) ? string.Empty : Path.GetFileName(parentDir);
            }

            return folderName ?? string.Empty; // 避免返回 null
        }

        public static string GetTempDirectory()
        {
            // 获取系统临时路径
            string systemTempPath = Path.GetTempPath();
            string projectTempFolder = Path.Combine(systemTempPath, "zenlaNex");

            // 确保文件夹存在（若不存在则创建）
            if (!Directory.Exists(projectTempFolder))
            {
                // Unlike the lookups above, exceptions from creating the folder are not caught and
                // reach the caller.
                Directory.CreateDirectory(projectTempFolder);
            }

            return projectTempFolder;
        }

    }
}
