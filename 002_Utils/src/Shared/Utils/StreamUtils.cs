/*
 * Provides stream helpers for chunked copying, HTTP downloads through HttpWebRequest, GZip and
 * Deflate conversion, and reading streams into byte arrays. Copy is the shared loop that the
 * download, compression and buffering methods route their data through. Methods that return a
 * Stream give back a new MemoryStream rewound to position 0, which the caller must dispose. The
 * compression helpers pass leaveOpen true, so the caller's stream stays open.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace Daldevel.Utils
{
  public static class StreamUtils
  {
    /// <summary>
    /// Copy streams.
    /// </summary>
    /// <param name="from"></param>
    /// <param name="to"></param>
    public static void Copy(this System.IO.Stream from, System.IO.Stream to)
    {
      // Moves data in 8 KB chunks until Read returns zero, which marks end of stream. The
      // destination is neither flushed nor rewound here.
      byte[] b = new byte[8 * 1024];
      while (true)
      {
        int n = from.Read(b, 0, b.Length);
        if (n <= 0) break;
        to.Write(b, 0, n);
      }
    }

    /// <summary>
    /// Download a file from the web and save it in the destination folder
    /// </summary>
    /// <param name="url"></param>
    /// <param name="useDefaultCredentials"></param>
    /// <param name="destination"></param>
    public static bool DownloadFileFromWeb(string url, bool useDefaultCredentials, string destination)
    {
      if (string.IsNullOrEmpty(url))
        return false;

      // A malformed URL makes the Uri constructor throw. Only null or empty input returns false.
      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(url));
      // Disabling keep-alive closes the connection once this single request completes.
      request.KeepAlive = false;
      request.UseDefaultCredentials = useDefaultCredentials;

      // GetResponse throws a WebException for error status codes, so those never reach the false
      // return.
      using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
      {
        using (Stream responseStream = response.GetResponseStream())
        {
          if (responseStream != null)
          {
            // The target folder is created before the file is opened, because FileStream cannot
            // create missing directories.
            FileUtils.CreateDirectory(Path.GetDirectoryName(destination));

            // FileMode.Create overwrites any existing file at the destination.
            using (FileStream writeStream = new FileStream(destination, FileMode.Create))
            {
              // Copy the downloaded file to the destination folder
              StreamUtils.Copy(responseStream, writeStream);
              return true;
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// Decompress Gzip stream and return its content as a stream
    /// </summary>
    /// <param name="inputStream"></param>
    /// <returns></returns>
    public static Stream GetUncompressedGZipStream(Stream inputStream)
    {
      MemoryStream memoryStream = new MemoryStream();

      // leaveOpen true means disposing the GZipStream leaves inputStream open for the caller.
      using (GZipStream zipStream = new GZipStream(inputStream, System.IO.Compression.CompressionMode.Decompress, true))
      {
        StreamUtils.Copy(zipStream, memoryStream);
      };
      // Rewinds so the caller reads the decompressed bytes from the start rather than from the
      // end.
      memoryStream.Position = 0;

      return memoryStream;
    }

    public static Stream GetUncompressedDeflateStream(Stream inputStream)
    {
      MemoryStream memoryStream = new MemoryStream();

      using (DeflateStream zipStream = new DeflateStream(inputStream, System.IO.Compression.CompressionMode.Decompress, true))
      {
        StreamUtils.Copy(zipStream, memoryStream);
      };

      memoryStream.Position = 0;

      return memoryStream;
    }

    public static Stream GetCompressedDeflateGZipStream(Stream inputStream)
    {
      MemoryStream memoryStream = new MemoryStream();

      // leaveOpen true keeps memoryStream usable after the compressor is disposed, because it is
      // returned to the caller.
      using (DeflateStream zipStream = new DeflateStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
      {
        StreamUtils.Copy(inputStream, zipStream);
        // Closing writes the compressor's final block into memoryStream. Without this, the output
        // would be incomplete.
        zipStream.Close();
      };

      memoryStream.Position = 0;

      return memoryStream;
    }

    public static Stream GetCompressedGZipStream(Stream inputStream)
    {
      MemoryStream memoryStream = new MemoryStream();

      using (GZipStream zipStream = new GZipStream(memoryStream, System.IO.Compression.CompressionMode.Compress, true))
      {
        StreamUtils.Copy(inputStream, zipStream);
        zipStream.Close();
      };

      memoryStream.Position = 0;

      return memoryStream;
    }


    public static string ReadFileContentFromWeb(string filenameUrl, bool useDefaultCredentials)
    {
      if (string.IsNullOrEmpty(filenameUrl))
        return null;

      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(filenameUrl));
      request.KeepAlive = false;
      request.UseDefaultCredentials = useDefaultCredentials;

      using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
      {
        using (Stream responseStream = response.GetResponseStream())
        {
          if (responseStream != null)
          {
            // Read stream content
            using (StreamReader readStream = new StreamReader(responseStream))
            {
              // Decodes the whole response body into one string, using StreamReader's default
              // encoding detection.
              return readStream.ReadToEnd();
            }
          }
        }
      }

      return null;
    }

    /// <summary>
    /// Same as the overload above, but never sends the current user's default credentials.
    /// </summary>
    public static string ReadFileContentFromWeb(string filenameUrl)
    {
      return StreamUtils.ReadFileContentFromWeb(filenameUrl, false);
    }

    public static Stream ReadFileStreamFromWeb(string filenameUrl, bool useDefaultCredentials)
    {
      if (string.IsNullOrEmpty(filenameUrl))
        return null;

      HttpWebRequest request = (HttpWebRequest)WebRequest.Create(new Uri(filenameUrl));
      request.KeepAlive = false;
      request.UseDefaultCredentials = useDefaultCredentials;

      using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
      {
        using (Stream responseStream = response.GetResponseStream())
        {
          if (responseStream != null)
          {
            // Read stream content
            MemoryStream memoryStream = new MemoryStream();
            // The body is buffered in memory so it stays readable after the response and its
            // stream are disposed by the enclosing using blocks.
            StreamUtils.Copy(responseStream, memoryStream);
            memoryStream.Position = 0;

            return memoryStream;
          }
        }
      }

      return null;
    }

    public static byte[] ReadFully(Stream stream)
    {
      byte[] buffer = new byte[32768];
      int read = 0;
      int chunk;

      // Each Read fills the unused tail of buffer, starting at offset read.
      while ((chunk = stream.Read(buffer, read, buffer.Length - read)) > 0)
      {
        read += chunk;

        // If we've reached the end of our buffer, check to see if there's any more information
        if (read == buffer.Length)
        {
          // A full buffer does not prove end of stream, so one extra byte is probed. For a stream
          // of exactly 32768 bytes this returns -1, and the full buffer is returned without any
          // copy.
          int nextByte = stream.ReadByte();

          // End of stream? If so, we're done
          if (nextByte == -1)
          {
            return buffer;
          }

          // Nope. Resize the buffer, put in the byte we've just read, and continue
          byte[] newBuffer = new byte[buffer.Length * 2];
          Array.Copy(buffer, newBuffer, buffer.Length);
          // For a 32769-byte stream, the buffer doubles to 65536, the probed byte lands at index
          // 32768, and read becomes 32769.
          newBuffer[read] = (byte)nextByte;
          buffer = newBuffer;
          read++;
        }
      }

      // Buffer is now too big. Shrink it.
      byte[] ret = new byte[read];
      // Trims to the bytes actually read. For example, 32769 bytes are copied out of a 65536-byte
      // buffer.
      Array.Copy(buffer, ret, read);
      return ret;
    }

    public static byte[] ToArray(Stream stream)
    {
      if (stream == null)
        return null;

      // Requires a seekable stream: it rewinds to the start and sizes the array from Length.
      stream.Position = 0;
      byte[] buffer = new byte[stream.Length];

      int read = stream.Read(buffer, 0, (int)stream.Length);

      return buffer;
    }
  }
}
