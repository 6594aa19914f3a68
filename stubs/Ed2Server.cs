/*
 * Stand-in for the ED2 electronic document exchange server, for runs and tests on this machine.
 * Serves send.php, list.php, get.php?file= and rm.php?file= on 127.0.0.1:<port>, checks the
 * ED-Login/ED-Pass headers against a users file ("login password" per line) and keeps documents
 * in one folder per login under the store folder. A document sent by one login is delivered to
 * the folder of every other login in the users file. Wrong passwords get 403.
 * Usage: mono Ed2Server.exe <port> <storeFolder> <usersFile>
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace Ed2Stub
{
    public static class Ed2Server
    {
        static int counter;

        public static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("ED2 stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                var ctx = listener.GetContext();
                try { Handle(ctx, args[1], args[2]); }
                catch (Exception ex) { Reply(ctx, 500, "Internal Server Error", ex.Message); }
            }
        }

        static Dictionary<string, string> Users(string usersFile)
        {
            return File.ReadAllLines(usersFile).Select(l => l.Trim().Split(' '))
                .Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1]);
        }

        static void Handle(HttpListenerContext ctx, string store, string usersFile)
        {
            var users = Users(usersFile);
            string login = ctx.Request.Headers["ED-Login"], pass = ctx.Request.Headers["ED-Pass"];
            string password;
            if (login == null || !users.TryGetValue(login, out password) || password != pass)
            {
                Reply(ctx, 403, "Forbidden", "bad login or password");
                return;
            }
            string own = Path.Combine(store, login);
            Directory.CreateDirectory(own);
            string page = ctx.Request.Url.AbsolutePath.Split('/').Last();
            string file = ctx.Request.QueryString["file"];
            if ((page == "get.php" || page == "rm.php") && (file == null || Path.GetFileName(file) != file || !File.Exists(Path.Combine(own, file))))
            {
                Reply(ctx, 404, "Not Found", "no such document");
                return;
            }
            switch (page)
            {
                case "send.php":
                    Stream body = ctx.Request.InputStream;
                    if ((ctx.Request.Headers["Content-Encoding"] ?? "").Contains("gzip"))
                        body = new GZipStream(body, CompressionMode.Decompress);
                    byte[] doc;
                    using (var ms = new MemoryStream()) { body.CopyTo(ms); doc = ms.ToArray(); }
                    string name = DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + (++counter) + ".xml";
                    foreach (string other in users.Keys.Where(u => u != login))
                    {
                        Directory.CreateDirectory(Path.Combine(store, other));
                        File.WriteAllBytes(Path.Combine(store, other, name), doc);
                    }
                    ctx.Response.AppendHeader("Set-Cookie", "PHPSESSID=" + Guid.NewGuid().ToString("N") + "; path=/");
                    Reply(ctx, 200, "OK", "");
                    break;
                case "list.php":
                    var names = Directory.GetFiles(own).Select(Path.GetFileName).OrderBy(n => n).ToList();
                    ctx.Response.AppendHeader("X-Complect-Rest", names.Count.ToString());
                    Reply(ctx, 200, "OK", string.Concat(names.Select((n, i) => (i + 1) + " " + n + "\n")));
                    break;
                case "get.php":
                    Reply(ctx, 200, "OK", File.ReadAllBytes(Path.Combine(own, file)));
                    break;
                case "rm.php":
                    File.Delete(Path.Combine(own, file));
                    Reply(ctx, 200, "OK", "");
                    break;
                default:
                    Reply(ctx, 404, "Not Found", "unknown page");
                    break;
            }
        }

        static void Reply(HttpListenerContext ctx, int code, string description, string text)
        {
            Reply(ctx, code, description, Encoding.UTF8.GetBytes(text));
        }

        static void Reply(HttpListenerContext ctx, int code, string description, byte[] body)
        {
            ctx.Response.StatusCode = code;
            ctx.Response.StatusDescription = description;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }
    }
}
