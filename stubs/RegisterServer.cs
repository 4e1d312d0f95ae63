// Stand-in for the register server: a loopback HTTP server in this process that refuses every code
// (HTTP 403 with a short text). It has no key and no way to accept a code.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public static class RegisterServer
{
    public static string Start()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                string code = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd())["code"];
                byte[] answer = Encoding.UTF8.GetBytes("Code " + code + " refused");
                context.Response.StatusCode = 403;
                context.Response.OutputStream.Write(answer);
                context.Response.Close();
            }
        });
        return url;
    }
}
