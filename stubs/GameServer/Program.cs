// Stand-in for the game server (not part of this project) that the client reaches through RBHttpFacade.
// Same wire format as RBHttpClient: the POST body is DTOUtil.ToBytes<string> of the form's query string,
// the cookie "RBForm=<auth>" names the player, the answer is DTOUtil's bytes of a DTORig<T>.
// Roles live in memory; prices, levels and stages come from RoleMisc.
//   dotnet run --project stubs/GameServer [port] [path of RoleMisc.json]
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using PelreBex.Data.Transfer;
using Newtonsoft.Json;

namespace GameServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8009;
            var misc = JsonConvert.DeserializeObject<DTOStaticData>(File.ReadAllText(args.Length > 1 ? args[1] : FindRoleMisc()));
            var game = new Game(misc);

            var listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Start();
            Console.WriteLine("game server stand-in on http://127.0.0.1:{0}/", port);

            // one request at a time: the roles need no locks
            while (true)
            {
                var ctx = listener.GetContext();
                var body = new MemoryStream();
                ctx.Request.InputStream.CopyTo(body);
                string qs = DTOUtil.FromBytes<string>(body.ToArray());
                var auth = ctx.Request.Cookies["RBForm"];
                Console.WriteLine("{0} {1}", ctx.Request.Url.AbsolutePath, qs);
                byte[] answer = game.Handle(ParseQuery(qs), auth == null ? string.Empty : auth.Value);
                ctx.Response.ContentType = "application/octet-stream";
                ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                ctx.Response.Close();
            }
        }

        // HttpUtil.BuildQueryString leaves keys and values unescaped
        private static Dictionary<string, string> ParseQuery(string qs)
        {
            var form = new Dictionary<string, string>();
            foreach (var pair in qs.Split('&'))
            {
                int i = pair.IndexOf('=');
                if (i > 0)
                {
                    form[pair.Substring(0, i)] = pair.Substring(i + 1);
                }
            }
            return form;
        }

        // 001_SpawnKit/Resources/StaticData/RoleMisc.json, found by walking up from the program's folder
        private static string FindRoleMisc()
        {
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string file = Path.Combine(dir.FullName, "001_SpawnKit", "Resources", "StaticData", "RoleMisc.json");
                if (File.Exists(file))
                {
                    return file;
                }
            }
            throw new FileNotFoundException("RoleMisc.json: give its path as the second argument");
        }
    }
}
