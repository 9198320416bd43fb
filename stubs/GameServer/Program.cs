// Stand-in for the Shooting Fish game server: serves the settings file and accepts stats events.
// Usage: dotnet run --project stubs/GameServer -- PORT SETTINGS_FILE
using System;
using System.IO;
using System.Net;
using System.Text;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length != 2 || !int.TryParse(args[0], out int port) || port < 1 || port > 65535)
        {
            Console.Error.WriteLine("usage: GameServer PORT SETTINGS_FILE");
            return 2;
        }
        string settingsFile = args[1];
        string prefix = $"http://127.0.0.1:{port}/";

        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        try { listener.Start(); }
        catch (HttpListenerException e)
        {
            Console.Error.WriteLine($"game server: cannot listen on {prefix}: {e.Message}");
            return 1;
        }
        Console.WriteLine($"game server: listening on {prefix}");
        Console.Out.Flush();

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            try { Handle(context, settingsFile); }
            catch (Exception e) { Console.Error.WriteLine("game server: " + e.Message); }
            finally { try { context.Response.Close(); } catch (Exception) { } }
        }
    }

    private static void Handle(HttpListenerContext context, string settingsFile)
    {
        HttpListenerRequest request = context.Request;
        string[] parts = request.Url.AbsolutePath.Trim('/').Split('/');
        string game = parts.Length == 2 ? Uri.UnescapeDataString(parts[0]) : null;

        if (request.HttpMethod != "GET" || string.IsNullOrEmpty(game))
            Answer(context, 404, "not found");
        else if (parts[1] == "settings")
        {
            string text;
            try { text = File.ReadAllText(settingsFile); }
            catch (Exception e)
            {
                Console.Error.WriteLine($"game server: cannot read {settingsFile}: {e.Message}");
                Answer(context, 500, "settings unavailable");
                return;
            }
            Console.WriteLine($"server: settings for {game} version {request.QueryString["version"]}");
            Console.Out.Flush();
            Answer(context, 200, text);
        }
        else if (parts[1] == "stats")
        {
            Console.WriteLine($"server: stats {game} event={request.QueryString["event"]} session={request.QueryString["session"]}");
            Console.Out.Flush();
            Answer(context, 200, "ok");
        }
        else
            Answer(context, 404, "not found");
    }

    private static void Answer(HttpListenerContext context, int status, string body)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.ContentLength64 = bytes.Length;
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}
