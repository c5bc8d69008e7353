/*
 * Browses the device file system for the app. Roots for app data, public downloads and public
 * storage are read once, when the class is first used. GetFilesList lists a folder's entries and
 * drops hidden ones through IsVisible, falling back to PublicDirectoryRoot when no folder is
 * given. The other helpers test storage state, whether a folder can be listed, and whether an
 * entry is a file or a directory; a null entry yields false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.Utils.Android;
using Environment = Android.OS.Environment;

namespace Daldevel.RemoteDesktopManager.Business
{
    public static class FileExplorer
    {
        public static readonly string ApplicationDataRoot = Application.Context.FilesDir.AbsolutePath;
        public static readonly string PublicDirectoryDownload = Environment.GetExternalStoragePublicDirectory(Environment.DirectoryDownloads).AbsolutePath;
        public static readonly string PublicDirectoryRoot = Environment.GetExternalStoragePublicDirectory("").AbsolutePath;

        public static FileSystemInfo[] GetFilesList(string directory)
        {
            if (string.IsNullOrEmpty(directory))
            {
                directory = PublicDirectoryRoot;
            }

            IList<FileSystemInfo> result = new List<FileSystemInfo>();

            try
            {
                foreach (FileSystemInfo fileSystemInfo in new DirectoryInfo(directory).GetFileSystemInfos().Where(IsVisible))
                {
                    result.Add(fileSystemInfo);
                }
            }
            catch (Exception e)
            {
                LogService.LogSilentError("Can't get folder content for " + directory);
                LogService.LogSilentError(e);
                Utils.UIUtils.ShowToast(ApplicationUtils.CurrentActivity, e.Message, Android.Widget.ToastLength.Long);
                // Any failure is logged and shown as a long toast on the current activity.
                // Returning null then tells the caller the listing failed, unlike the empty array
                // returned for an empty folder.
                return null;
            }

            return result.ToArray();
        }

        public static bool IsExternalStorageWritable()
        {
            string state = Environment.ExternalStorageState;

            // Only the fully mounted state counts, so read-only or removed media give false.
            if (Android.OS.Environment.MediaMounted.Equals(state))
            {
                return true;
            }

            return false;
        }

        public static bool IsAccessible(string directory)
        {
            try
            {
                // Access is probed by listing the folder and discarding the result. Any exception,
                // including one for a null path, means false.
                new DirectoryInfo(directory).GetFileSystemInfos();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static bool IsDirectory(FileSystemInfo fileSystemInfo)
        {
            if (fileSystemInfo == null)
            {
                return false;
            }

            // Attributes form a bit set, so the Directory flag is masked out rather than compared.
            // A directory that also carries flags such as Hidden still matches.
            return ((int)fileSystemInfo.Attributes & (int)FileAttributes.Directory) == (int)FileAttributes.Directory;
        }

        public static bool IsFile(FileSystemInfo fileSystemInfo)
        {
            // Unlike IsDirectory, this also checks existence, so an entry that no longer exists is
            // never a file.
            if (fileSystemInfo == null || !fileSystemInfo.Exists)
            {
                return false;
            }

            return !IsDirectory(fileSystemInfo);
        }

        public static bool IsVisible(FileSystemInfo fileSystemInfo)
        {
            if (fileSystemInfo == null)
            {
                return false;
            }

            return !(((int) fileSystemInfo.Attributes & (int) FileAttributes.Hidden) == (int) FileAttributes.Hidden);
        }
    }
}
