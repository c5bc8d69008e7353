/*
 * Static helpers for files and paths: joining and trimming paths, recursive copy and delete, size
 * and encoding probes, version lookups, and reading and writing text or bytes. Many methods handle
 * null or empty input with an early return instead of throwing. Several build on each other:
 * CopyFiles recurses through itself and calls CreateDirectory and SetFileReadOnly,
 * SaveStringToFile checks each write with FileIsValid, and the one-argument GetRelativePath
 * delegates to the two-argument form with the current directory. Three members throw
 * PlatformNotSupportedException on every call, and IsFileLocked works through Java file channels
 * rather than .NET file APIs.
 */
using System;
using System.Reflection;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;


namespace Daldevel.Utils
{
    public static class FileUtils
    {
        #region Properties

        public static string ApplicationDirectory
        {
            // Resolved again on every get, from the assembly that contains this code rather than
            // the entry assembly.
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        } 

        #endregion


        #region Methods

        public static string Combine(string path1, string path2)
        {
            // Passing null makes the three-argument form fall back to the platform directory
            // separator.
            return Combine(path1, path2, null);
        }


        /// <summary>
        /// Joins two segments with one separator at the seam: a leading separator on path2 is
        /// dropped, and none is added when path1 already ends with one. For example, with "/" both
        /// Combine("a/", "/b") and Combine("a", "b") give "a/b".
        /// </summary>
        public static string Combine(string path1, string path2, string pathSeparator)
        {
            if (String.IsNullOrEmpty(pathSeparator))
            {
                pathSeparator = Path.DirectorySeparatorChar.ToString();
            }

            // An empty side returns the other side unchanged, with no separator added; when both
            // are empty, path2 is returned.
            if (String.IsNullOrEmpty(path1))
            {
                return path2;
            }

            if (String.IsNullOrEmpty(path2))
            {
                return path1;
            }

            string path2Local = path2;
            if (path2Local.StartsWith(pathSeparator))
            {
                path2Local = path2Local.Remove(0, 1);
            }

            if (path1.EndsWith(pathSeparator))
            {
                return path1 + path2Local;
            }

            return path1 + pathSeparator + path2Local;
        }


        /// <summary>
        /// Copies a single file, or a directory tree by recursing into each entry. The first entry
        /// that fails stops the walk and returns false, and entries already copied stay in place.
        /// Exceptions from copying a single file become false, but exceptions from listing a
        /// directory are not caught. Child destinations are built with a forward slash.
        /// </summary>
        public static bool CopyFiles(string sourceFileOrDirectoryPath, string destinationFileOrDirectoryPath)
        {
            // A null or empty argument returns false before the disk is touched.
            if (String.IsNullOrEmpty(sourceFileOrDirectoryPath) || String.IsNullOrEmpty(destinationFileOrDirectoryPath))
            {
                return false;
            }


            string sourceFilePath = sourceFileOrDirectoryPath;
            bool directoryCopy = false;

            // The directoryCopy flag keeps the single-file branch below from running when the
            // source is a directory.
            if (Directory.Exists(sourceFileOrDirectoryPath))
            {
                directoryCopy = true;

                // The destination directory is created before its entries are listed, so an empty
                // source directory still yields an empty destination directory.
                CreateDirectory(destinationFileOrDirectoryPath);

                string[] entries = Directory.GetFileSystemEntries(sourceFileOrDirectoryPath);

                foreach (string entry in entries)
                {
                    if (!CopyFiles(entry, destinationFileOrDirectoryPath + "/" + Path.GetFileName(entry)))
                    {
                        return false;
                    }
                }
            }

            if (!directoryCopy)
            {
                try
                {
                    // Clearing read-only on an existing destination lets File.Copy overwrite it.
                    // Creating the parent directory lets a copy into a new folder succeed.
                    SetFileReadOnly(destinationFileOrDirectoryPath, false);
                    CreateDirectory(Path.GetDirectoryName(destinationFileOrDirectoryPath));
                    File.Copy(sourceFilePath, destinationFileOrDirectoryPath, true);
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        /// Expands %VAR% references before checking the path. Null or empty input does nothing, and
        /// Directory.CreateDirectory also creates any missing parents.
        /// </summary>
        public static void CreateDirectory(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            path = Environment.ExpandEnvironmentVariables(path);

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }


        /// <summary>
        /// Returns true when the folder was missing and creation was attempted, and false when it
        /// already existed. For null or empty input Directory.Exists is false and CreateDirectory
        /// does nothing, so the result is true even though nothing is created.
        /// </summary>
        public static bool EnsureDirectoryExists(string folder)
        {
            if (!Directory.Exists(folder))
            {
                FileUtils.CreateDirectory(folder);
                return true;
            }
            return false;
        }


        /// <summary>
        /// This function will delete files in a directory and, optionally, will delete them recursively.
        /// </summary>
        public static bool DeleteDirectory(string path, bool deleteStartingDirectory, bool recursive, bool deleteSubDirectories, bool throwError, string[] excludingFiles, string[] includingFiles)
        {
            // Null or empty input is reported as failure, not as nothing to delete.
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            path = Environment.ExpandEnvironmentVariables(path);

            // A path that does not exist counts as already deleted and returns true.
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return true;
            }


            // Only files directly inside path are handled here; subdirectories are handled further
            // down.
            string[] files = Directory.GetFiles(path);

            foreach (string file in files)
            {
                try
                {
                    // A file is deleted when there is no exclusion list, when its bare name is not
                    // in that list, or when it is also in includingFiles. So includingFiles only
                    // overrides exclusions and never limits deletion on its own. Names must match
                    // exactly and are compared case-sensitively; excluding and including "a.txt"
                    // together still deletes a.txt.
                    if (excludingFiles == null || excludingFiles.Length == 0 || Array.IndexOf(excludingFiles, Path.GetFileName(file)) < 0 || (includingFiles != null && Array.IndexOf(includingFiles, Path.GetFileName(file)) > -1))
                    {
                        // Resetting the attributes to Normal clears read-only so that File.Delete
                        // can remove the file.
                        File.SetAttributes(file, FileAttributes.Normal);
                        File.Delete(file);
                    }
                }
                catch (Exception)
                {
                    // The first file that fails stops the whole call: it rethrows when throwError
                    // is set, and otherwise returns false with the remaining files and
                    // subdirectories untouched.
                    if (throwError)
                    {
                        throw;
                    }
                    return false;
                }
            }

            string[] dirs = Directory.GetDirectories(path);
            if (recursive)
            {
                foreach (string dir in dirs)
                {
                    if (Directory.Exists(dir))
                    {
                        // Recursion continues all the way down, but a subdirectory itself is
                        // removed only when deleteSubDirectories is set. The child's bool result
                        // is ignored, so a false from inside a subdirectory does not change this
                        // call's result.
                        DeleteDirectory(dir, deleteSubDirectories, true, deleteSubDirectories, throwError, excludingFiles, includingFiles);
                    }
                }
            }

            // Directory.Delete without recursion throws when anything is left inside, such as
            // excluded files or kept subdirectories. This exception is not caught even when
            // throwError is false.
            if (deleteStartingDirectory)
            {
                Directory.Delete(path);
            }


            return true;
        }


        /// <summary>
        /// Removes every trailing forward slash, not just one: "a//" becomes "a" and "/" becomes an
        /// empty string. Backslashes are kept.
        /// </summary>
        public static string ExcludeTraillingSlash(string directory)
        {
            if (String.IsNullOrEmpty(directory))
            {
                return directory;
            }
            
            return directory.TrimEnd('/');
        }


        public static bool FileIsHidden(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            return (fileInfo.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
        }

        public static bool FileIsReadOnly(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            return fileInfo.IsReadOnly;
        }


        /// <summary>
        /// A file counts as valid only when it exists and is non-empty, so a zero-byte file returns
        /// false. SaveStringToFile relies on this to confirm a write.
        /// </summary>
        public static bool FileIsValid(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }

            return new FileInfo(fileName).Length > 0;
        }


        /// <summary>
        /// Reads the file version resource of the assembly's file rather than AssemblyName.Version.
        /// FileVersion is null when the file carries no version resource.
        /// </summary>
        public static string GetAssemblyVersion(Assembly assembly)
        {
            if (assembly == null)
            {
                return null;
            }

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
            return versionInfo.FileVersion;
        }


        /// <summary>
        /// Null or empty input gives String.Empty rather than null.
        /// </summary>
        public static string GetDirectoryName(string fileName)
        {
            if (String.IsNullOrEmpty(fileName))
            {
                return String.Empty;
            }

            string dirName = Path.GetDirectoryName(fileName);
            return dirName;
        }


        /// <summary>
        /// Sums file lengths in bytes, recursing through subdirectories when asked. A missing
        /// directory counts as 0, and access errors while listing are not caught.
        /// </summary>
        public static long GetDirectorySize(string directory, bool includeSubDirectories)
        {
            if (!Directory.Exists(directory))
            {
                return 0;
            }

            long length = 0;
            DirectoryInfo directoryInfo = new DirectoryInfo(directory);

            foreach (FileInfo fileInfo in directoryInfo.GetFiles())
            {
                length += fileInfo.Length;
            }

            if (includeSubDirectories)
            {
                foreach (DirectoryInfo subDirectoryInfo in directoryInfo.GetDirectories())
                {
                    length += GetDirectorySize(subDirectoryInfo.FullName, true);
                }
            }

            return length;
        }


        /// <summary>
        /// Picks the largest unit, in powers of 1024, that the size strictly exceeds, with at most
        /// one decimal in the current culture's format. For example, 1536 shows "1.5 KB", while
        /// exactly 1024 is not above 1024 and shows "1024 B".
        /// </summary>
        public static string GetDisplayFileSize(long bytes)
        {
            if (bytes == 0)
            {
                return "0 " + "B";
            }

            if (bytes > (long)Math.Pow(1024, 3))
            {
                float sizeInGB = bytes / (float)Math.Pow(1024, 3);
                return sizeInGB.ToString("##0.# GB");
            }
            if (bytes > (long)Math.Pow(1024, 2))
            {
                float sizeInMB = bytes / (float)Math.Pow(1024, 2);
                return sizeInMB.ToString("##0.# MB");
            }
            if (bytes > (long)Math.Pow(1024, 1))
            {
                float sizeInKB = bytes / (float)Math.Pow(1024, 1);
                return sizeInKB.ToString("##0.# KB");
            }

            return bytes.ToString("0 B");
        }


        public static string GetDisplayName(string path)
        {
            throw new PlatformNotSupportedException();
        }

        
        /// <summary>
        /// Detects the encoding only from a byte-order mark, trying UTF-16 big-endian, UTF-16
        /// little-endian, then UTF-8. A file with no recognised mark, or one that fails to read,
        /// gets Encoding.Default. A missing file or a null or empty name returns null instead.
        /// </summary>
        public static Encoding GetFileEncoding(string fileName)
        {
            if (String.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }

            FileInfo fileInfo = new FileInfo(fileName);
            try
            {
                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    Encoding[] encodingsToTest = new[]
                    {
                        Encoding.BigEndianUnicode,
                        Encoding.Unicode,
                        Encoding.UTF8
                    };

                    foreach (Encoding encoding in encodingsToTest)
                    {
                        // Rewinding before each candidate makes every preamble compare against the
                        // first bytes of the file.
                        fileStream.Position = 0;
                        byte[] preamble = encoding.GetPreamble();
                        bool matches = true;

                        for (int j = 0; j < preamble.Length; j++)
                        {
                            // ReadByte returns -1 at end of file, which never equals a byte value,
                            // so a file shorter than the preamble does not match.
                            matches = preamble[j] == fileStream.ReadByte();

                            if (!matches)
                            {
                                break;
                            }
                        }

                        if (matches)
                        {
                            return encoding;
                        }
                    }
                }
            }
            catch (Exception)
            {
                //ignore any invalid encoding.
            }

            return Encoding.Default;
        }
        

        /// <summary>
        /// Only null maps to empty here; other input goes to Path.GetFileName unchanged.
        /// </summary>
        public static string GetFileName(string fileName)
        {
            if (fileName == null)
            {
                return string.Empty;
            }

            string name = Path.GetFileName(fileName);
            return name;

        }

        
        /// <summary>
        /// Returns -1 for a missing file, which tells it apart from an existing zero-byte file.
        /// </summary>
        public static long GetFileSize(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return -1;
            }

            return new FileInfo(fileName).Length;
        }


        public static string GetFileTypeName(string path)
        {
            throw new PlatformNotSupportedException();
        }


        public static string GetFileVersion(string fileName)
        {
            if (fileName == null)
            {
                return null;
            }

            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(fileName);
            return fileVersionInfo.FileVersion;
        }


        /// <summary>
        /// Expands environment variables, passes the path through StringUtils.RemoveQuotes, trims
        /// whitespace, and resolves the result against the current directory.
        /// </summary>
        public static string GetFullPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }

            path = Environment.ExpandEnvironmentVariables(path);
            path = StringUtils.RemoveQuotes(path);

            return Path.GetFullPath(path.Trim());
        }


        /// <summary>
        /// Uses the process's current working directory as the root.
        /// </summary>
        public static string GetRelativePath(string filePath)
        {
            return GetRelativePath(Directory.GetCurrentDirectory(), filePath);
        }


        /// <summary>
        /// Splits both full paths on the directory separator and counts the leading segments that
        /// match case-insensitively. It then adds ".." for each remaining root segment and appends
        /// the remaining file segments. For example, with "/" as separator, root "/a/b" and file
        /// "/a/c/d.txt" share one segment and give "../c/d.txt", while root "/a" and file "/a/x"
        /// give "./x".
        /// </summary>
        public static string GetRelativePath(string rootPath, string filePath)
        {
            if (rootPath == null)
            {
                rootPath = string.Empty;
            }

            if (string.IsNullOrEmpty(filePath))
            {
                return filePath;
            }

            string[] rootParts = Path.GetFullPath(rootPath).Trim(new []{Path.DirectorySeparatorChar}).Split(new []{Path.DirectorySeparatorChar});
            string[] fileParts = Path.GetFullPath(filePath).Trim(new[]{Path.DirectorySeparatorChar}).Split(new[] { Path.DirectorySeparatorChar });

            int commonCount = 0;

            for (int i = 0; i < Math.Min(rootParts.Length, fileParts.Length); i++)
            {
                if (!rootParts[i].Equals(fileParts[i], StringComparison.InvariantCultureIgnoreCase))
                {
                    break;
                }

                commonCount++;
            }

            // With no shared leading segment, filePath is returned exactly as passed, not in its
            // full form.
            if (commonCount == 0)
            {
                return filePath;
            }

            var stringBuilder = new StringBuilder();

            for (int j = commonCount; j < rootParts.Length; j++)
            {
                if (j > commonCount)
                {
                    stringBuilder.Append(Path.DirectorySeparatorChar);
                }
                stringBuilder.Append("..");
            }

            // A root that is wholly a prefix of the file produces no "..", so "." starts the
            // result instead.
            if (stringBuilder.Length == 0)
            {
                stringBuilder.Append(".");
            }

            for (int k = commonCount; k < fileParts.Length; k++)
            {
                stringBuilder.Append(Path.DirectorySeparatorChar);
                stringBuilder.Append(fileParts[k]);
            }

            return stringBuilder.ToString();
        }

        
        public static string GetShortPath(string path)
        {
            throw new PlatformNotSupportedException();
        }


        /// <summary>
        /// Null or empty input becomes "/"; only a forward slash is checked.
        /// </summary>
        public static string IncludeStartingSlash(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return "/";
            }

            if (path.StartsWith("/"))
            {
                return path;
            }

            path = "/" + path;

            return path;
        }


        /// <summary>
        /// Null or empty input becomes "/"; only a forward slash is checked.
        /// </summary>
        public static string IncludeTraillingSlash(string path)
        {
            if (String.IsNullOrEmpty(path))
            {
                return "/";
            }

            if (path.EndsWith("/"))
            {
                return path;
            }

            path = path + "/";

            return path;
        }


        /// <summary>
        /// Any failure to read attributes, including a path that does not exist, gives false
        /// instead of an exception.
        /// </summary>
        public static bool IsDirectory(string path)
        {
            try
            {
                return (File.GetAttributes(path) & FileAttributes.Directory) == FileAttributes.Directory;
            }
            catch
            {
                // ignored
            }

            return false;
        }


        public static bool IsDirectoryExists(string folder)
        {
            try
            {
                return Directory.Exists(folder);
            }
            catch (Exception)
            {

            }

            return false;
        }


        /// <summary>
        /// Opens the file with Java's RandomAccessFile in read-write mode and tries a non-blocking
        /// channel lock. A null lock means another process holds it, and
        /// OverlappingFileLockException means this process holds it; both count as locked. A lock
        /// obtained here is released and the file closed in finally, so the check leaves no lock
        /// behind.
        /// </summary>
        public static bool IsFileLocked(string filename)
        {
            Java.IO.RandomAccessFile file = new Java.IO.RandomAccessFile(new Java.IO.File(filename), "rw");
            Java.Nio.Channels.FileLock loc = null;
            try
            {
                loc = file.Channel.TryLock();
                return (loc == null);
            }
            catch (Java.Nio.Channels.OverlappingFileLockException)
            {
                return (true);
            }
            finally
            {
                if (loc != null)
                {
                    loc.Release();
                }
                file.Close();
            }

        }

        /// <summary>
        /// Extension method: a path counts as valid when the FileInfo constructor accepts it, and
        /// the file need not exist. Null raises ArgumentNullException, a subclass of
        /// ArgumentException, so it returns false.
        /// </summary>
        public static bool IsFilePathValid(this string filePath)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(filePath);
            }
            catch (ArgumentException)
            {
                return (false);
            }
            catch (PathTooLongException)
            {
                return (false);
            }
            catch (NotSupportedException)
            {
                return (false);
            }

            return (true);
        }


        /// <summary>
        /// Rejects null, empty, or any name that contains a character from the platform's
        /// Path.GetInvalidFileNameChars set.
        /// </summary>
        public static bool IsValidFileName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            string invalidFileNameChars = new string(Path.GetInvalidFileNameChars());

            if (name.IndexOfAny(invalidFileNameChars.ToCharArray()) != -1)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Reads the whole file with FileShare.ReadWrite, so it can read a file that another handle
        /// keeps open for writing. Files longer than Int32.MaxValue bytes are refused, because the
        /// result array is indexed by int.
        /// </summary>
        public static byte[] ReadAllBytes(string path)
        {
            // Open the FileStream with the same FileMode, FileAccess  
            // and FileShare as a call to File.OpenRead would use.  
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                int offset = 0;
                long totalCount = stream.Length;
                if (totalCount > Int32.MaxValue)
                    throw new IOException("IO_FileTooLong2GB");

                int count = (int)totalCount;
                var bytes = new byte[count];
                // A single Read may return fewer bytes than asked for, so reading loops until the
                // length captured at open is filled. A zero read before that point means the file
                // shrank, and an exception is raised.
                while (count > 0)
                {
                    int n = stream.Read(bytes, offset, count);
                    if (n == 0)
                        throw new InvalidOperationException("IO_TruncatedIO");
                    offset += n;
                    count -= n;
                }
                return bytes;
            }
        }

        /// <summary>
        /// Defaults to UTF-8.
        /// </summary>
        public static string ReadAllText(string path)
        {
            return ReadAllText(path, Encoding.UTF8);
        }


        /// <summary>
        /// FileShare.ReadWrite lets the text be read while a writer holds the file open.
        /// StreamReader still detects a byte-order mark by default, which can override the given
        /// encoding.
        /// </summary>
        public static string ReadAllText(string path, Encoding encoding)
        {
            using (FileStream fileStream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (StreamReader streamReader = new StreamReader(fileStream, encoding))
            {
                return streamReader.ReadToEnd();
            }
        }



        /// <summary>
        /// Writes content as UTF-8, trying up to three times as i runs 2, 1, 0. Encoding.UTF8
        /// writes a byte-order mark, which GetFileEncoding recognises. Null or empty content or
        /// file name does nothing, so an existing file is never truncated to empty here.
        /// </summary>
        public static void SaveStringToFile(string fileName, string content)
        {
            if (String.IsNullOrEmpty(content))
            {
                return;
            }

            if (String.IsNullOrEmpty(fileName))
            {
                return;
            }

            for (int i = 2; i >= 0; i--)
            {
                try
                {
                    File.WriteAllText(fileName, content, Encoding.UTF8);

                    // A write that leaves the file missing or empty is tried again at once,
                    // without the pause used for IOException.
                    if (FileIsValid(fileName))
                    {
                        break;
                    }
                }
                catch (IOException)
                {
                    // Each IOException waits one second before the next try, and the last try
                    // rethrows it.
                    Thread.Sleep(1000);
                    if (i == 0)
                    {
                        throw;
                    }
                }
            }
        }


        /// <summary>
        /// Changes only the ReadOnly bit, and only when it differs from the wanted value; a missing
        /// file does nothing.
        /// </summary>
        public static void SetFileReadOnly(string fileName, bool value)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            bool readOnly = FileIsReadOnly(fileName);

            if (readOnly && value == false)
            {
                // XOR clears the bit here because this branch runs only when the bit is already
                // set.
                File.SetAttributes(fileName, File.GetAttributes(fileName) ^ FileAttributes.ReadOnly);
            }
            else if (!readOnly && value)
            {
                File.SetAttributes(fileName, File.GetAttributes(fileName) | FileAttributes.ReadOnly);
            }
        }


        /// <summary>
        /// Splits a command line into executable and arguments. A leading quote runs to the next
        /// quote and the quotes stay in the executable, so "\"my app.exe\" -v" gives "\"my
        /// app.exe\"" and "-v". Otherwise the split falls right after the first ".exe", matched
        /// case-sensitively, so "app.exe -v" gives "app.exe" and "-v". Lines that fit neither case
        /// return the whole line as the executable.
        /// </summary>
        public static string[] SplitExecutableAndParams(string line)
        {
            if (String.IsNullOrEmpty(line))
            {
                return new[] { String.Empty, String.Empty };
            }

            if (line.StartsWith("\""))
            {
                int indexOf = line.Substring(1).IndexOf("\"");
                if (indexOf > 0)
                {
                    string executable = line.Substring(0, indexOf + 2).Trim();
                    string param = line.Substring(indexOf + 2).Trim();

                    return new[] { executable, param };
                }
            }
            else
            {
                int indexOf = line.IndexOf(".exe");
                if (indexOf > 0)
                {
                    string executable = line.Substring(0, indexOf + 4).Trim();
                    string param = line.Substring(indexOf + 4).Trim();

                    return new[] { executable, param };
                }
            }

            return new[] { line, String.Empty };
        }


        public static string TrimFileName(string name)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c.ToString(), string.Empty);
            }

            return name;
        }


        /// <summary>
        /// Extension method that replaces each character invalid in either a file name or a path
        /// with token, or removes it when token is empty. For example, token "_" turns "a/b" into
        /// "a_b", because '/' is invalid in file names.
        /// </summary>
        public static string TrimIllegalChars(this string value, string token = "")
        {
            string illegalChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());

            for (int j = 0; j < illegalChars.Length; j++)
            {
                char c = illegalChars[j];
                value = value.Replace(c.ToString(), token);
            }
            return value;
        }


        /// <summary>
        /// Uses only file-name-invalid characters, so directory separators such as '/' are removed
        /// as well.
        /// </summary>
        public static string TrimIllegalFileChars(string value)
        {
            string invalidChars = new string(Path.GetInvalidFileNameChars());

            for (int i = 0; i < invalidChars.Length; i++)
            {
                char c = invalidChars[i];
                value = value.Replace(c.ToString(), string.Empty);
            }

            return value;
        }


        /// <summary>
        /// Uses only path-invalid characters, so directory separators are kept.
        /// </summary>
        public static string TrimIllegalPathChars(this string value)
        {
            string invalidChars = new string(Path.GetInvalidPathChars());

            for (int i = 0; i < invalidChars.Length; i++)
            {
                char c = invalidChars[i];
                value = value.Replace(c.ToString(), string.Empty);
            }

            return value;
        }


        /// <summary>
        /// Stricter than IsValidFileName: only letters, digits, underscore, hyphen and whitespace
        /// pass, so "a.txt" fails on the dot. An empty string passes because the loop has nothing
        /// to reject.
        /// </summary>
        public static bool ValidateFileName(string name)
        {
            if (name == null)
            {
                return false;
            }

            foreach (char c in name)
            {
                if (!char.IsWhiteSpace(c))
                {
                    if (!char.IsLetterOrDigit(c) && '_' != c && '-' != c)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Uses normal Path.GetExtension but returns an empty string when the read fails.
        /// </summary>
        public static string GetExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            try
            {
                return Path.GetExtension(fileName);
            }
            catch
            {
                //do nothing
            }

            return string.Empty;
        }

        /// <summary>
        /// Uses normal Path.GetFileNameWithoutExtension but returns an empty string when the read fails.
        /// </summary>
        public static string GetFileNameWithoutExtension(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }

            try
            {
                return Path.GetFileNameWithoutExtension(fileName);
            }
            catch
            {
                //do nothing
            }

            return string.Empty;
        }

        #endregion

    }
}
