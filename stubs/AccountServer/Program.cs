// Stand-in for the account and licence server: answers getProduct, login, ValidateSecurityToken and logout.
using System;
using System.IO;
using System.Net;
using System.Text;

public static class Program
{
    public static void Main(string[] args)
    {
        string port = args[0];
        string latestVersion = args[1];
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        Console.WriteLine($"Account server stand-in on http://127.0.0.1:{port}/api, latest version {latestVersion}");
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerRequest request = context.Request;
            // The body is read (and ignored) so the client's upload completes.
            using (var reader = new StreamReader(request.InputStream))
                reader.ReadToEnd();
            int status;
            string body;
            switch (request.Url.AbsolutePath)
            {
                case "/api/getProduct":
                    status = 200;
                    body = $"{{\"LatestVersion\": \"{latestVersion}\"}}";
                    break;
                case "/api/login":
                    // 403: the account does not own the product (LoginResult.Idle -> ErrorDoesntOwnProduct).
                    status = 403;
                    body = "{\"error\": \"The account does not own this product.\"}";
                    break;
                case "/api/ValidateSecurityToken":
                    // 408: the token has expired (LoginResult.Cancelled -> ErrorSessionExpired).
                    status = 408;
                    body = "";
                    break;
                case "/api/logout":
                    status = 200;
                    body = "";
                    break;
                default:
                    status = 404;
                    body = "";
                    break;
            }
            Console.WriteLine($"{request.HttpMethod} {request.Url.AbsolutePath} -> {status}");
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
