// Stand-in for the outside sign-in service (ClientLogin) that the Notes mail settings test posts
// the account to; that service no longer answers, and a sign-in service is not rebuilt here. It
// checks no password: a form POST that carries Email and Passwd gets 200 with an Auth= line,
// anything else 403. Start it with the address to listen on, for example
//   ClientLogin.exe http://localhost:8790/accounts/ClientLogin/
// and set IxneTec's ClientLoginUrl to that address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace ClientLogin
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: ClientLogin <address to listen on, ending in />");
                return 2;
            }
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args[0]);
            listener.Start();
            Console.WriteLine("Listening on " + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                Answer(context.Request, context.Response);
            }
        }

        static void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string body = "Error=BadAuthentication\n";
            response.StatusCode = 403;
            if (request.HttpMethod == "POST" && request.ContentType != null
                && request.ContentType.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                string form;
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    form = reader.ReadToEnd();
                }
                Dictionary<string, string> fields = ParseForm(form);
                if (fields.ContainsKey("Email") && fields.ContainsKey("Passwd"))
                {
                    response.StatusCode = 200;
                    body = "Auth=" + Guid.NewGuid().ToString("N") + "\n";
                }
            }
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " -> " + response.StatusCode);
            byte[] data = Encoding.UTF8.GetBytes(body);
            response.ContentType = "text/plain";
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
            response.Close();
        }

        static Dictionary<string, string> ParseForm(string form)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (string pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0)
                {
                    fields[Uri.UnescapeDataString(pair.Substring(0, eq).Replace('+', ' '))] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
            return fields;
        }
    }
}
