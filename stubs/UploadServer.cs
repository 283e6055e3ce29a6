// Stand-in for the upload server (http://upload.example/cgi/cyrozo_uploader.php) that
// Document.Upload posts the document and its pictures to; that server can't be had here.
// Usage: mono UploadServer.exe PORT FOLDER
// It accepts each multipart/form-data POST, stores the bytes of its file part under the name given
// in ?filename= in FOLDER, and answers 200. The program reaches it through http_proxy=http://127.0.0.1:PORT.
using System;
using System.IO;
using System.Net;
using System.Text;

class UploadServer
{
    static void Main(string[] args)
    {
        string folder = args[1];
        Directory.CreateDirectory(folder);
        var listener = new HttpListener();
        // A wildcard host, so requests sent through a proxy (with the full URL) are accepted too.
        listener.Prefixes.Add("http://*:" + args[0] + "/");
        listener.Start();
        Console.WriteLine("UploadServer: port " + args[0] + ", folder " + folder);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try
            {
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    context.Request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                string name = Path.GetFileName(context.Request.QueryString["filename"] ?? "");
                byte[] file = FilePart(body, context.Request.ContentType);
                if (context.Request.HttpMethod != "POST" || name == "" || file == null)
                {
                    context.Response.StatusCode = 400;
                }
                else
                {
                    File.WriteAllBytes(Path.Combine(folder, name), file);
                    Console.WriteLine("UploadServer: stored " + name + " (" + file.Length + " bytes)");
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                context.Response.StatusCode = 500;
            }
            context.Response.Close();
        }
    }

    // The bytes of the body's first part: from the blank line that ends its headers to the CRLF
    // before the next boundary.
    static byte[] FilePart(byte[] body, string contentType)
    {
        int at = contentType == null ? -1 : contentType.IndexOf("boundary=");
        if (at < 0) return null;
        string boundary = contentType.Substring(at + 9).Split(';')[0].Trim().Trim('"');
        int start = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), 0);
        if (start < 0) return null;
        start += 4;
        int end = IndexOf(body, Encoding.ASCII.GetBytes("\r\n--" + boundary), start);
        if (end < 0) return null;
        byte[] file = new byte[end - start];
        Array.Copy(body, start, file, 0, file.Length);
        return file;
    }

    static int IndexOf(byte[] data, byte[] pattern, int from)
    {
        for (int i = from; i <= data.Length - pattern.Length; i++)
        {
            int j = 0;
            while (j < pattern.Length && data[i + j] == pattern[j]) j++;
            if (j == pattern.Length) return i;
        }
        return -1;
    }
}
