// Stand-in for the two IP services that src/ asks (tools.cnbytes.net and fw.qq.com), which this machine
// can't reach: not those services, but a small web server on 127.0.0.1 that takes their requests through
// the HTTP proxy setting and answers them from the few rows of its own table below.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace IPServices;

public static class Program
{
    // first address, last address, province, city
    static readonly (string First, string Last, string Province, string City)[] Table =
    {
        ("127.0.0.0", "127.255.255.255", "本机", "回环地址"),
        ("1.0.1.0", "1.0.3.255", "福建省", "福州市"),
        ("202.96.0.0", "202.96.63.255", "北京市", "北京市"),
        ("61.128.0.0", "61.128.255.255", "重庆市", "重庆市"),
    };

    public static void Main(string[] args) => Start(args.Length > 0 ? int.Parse(args[0]) : 8080).WaitForShutdown();

    /// <summary>Starts the stand-in on 127.0.0.1 at the port (0: a free one, read back from Urls).</summary>
    public static WebApplication Start(int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        var app = builder.Build();

        app.MapGet("/IP/GetIP.aspx", (HttpContext context) =>
            Results.Content($"<html><body>您的IP地址是：{context.Connection.RemoteIpAddress}</body></html>", "text/html; charset=utf-8"))
            .RequireHost("tools.cnbytes.net");

        app.MapGet("/IP/AutoQuery.aspx", (string IP) =>
        {
            var place = Find(IP);
            string text = place == null ? IP + " 未知地址" : $"{IP} {place.Value.Province} {place.Value.City}";
            return Results.Content($"<html><body>查询结果：<span id=\"Label1\">{WebUtility.HtmlEncode(text)}</span> <span id=\"Source\">本地表</span></body></html>", "text/html; charset=utf-8");
        }).RequireHost("tools.cnbytes.net");

        app.MapGet("/ipaddress", (HttpContext context) =>
        {
            string ip = context.Connection.RemoteIpAddress?.ToString() ?? "";
            var place = Find(ip);
            string text = $"var IPData = new Array(\"{ip}\",\"\",\"{place?.Province}\",\"{place?.City}\");";
            return Results.Bytes(CodePagesEncodingProvider.Instance.GetEncoding("GB2312")!.GetBytes(text), "text/javascript; charset=gb2312");
        }).RequireHost("fw.qq.com");

        app.Start();
        return app;
    }

    static (string Province, string City)? Find(string ip)
    {
        if (!IPAddress.TryParse(ip, out var address) || address.AddressFamily != AddressFamily.InterNetwork)
        {
            return null;
        }
        uint number = ToNumber(address);
        foreach (var row in Table)
        {
            if (ToNumber(IPAddress.Parse(row.First)) <= number && number <= ToNumber(IPAddress.Parse(row.Last)))
            {
                return (row.Province, row.City);
            }
        }
        return null;
    }

    static uint ToNumber(IPAddress address) => BinaryPrimitives.ReadUInt32BigEndian(address.GetAddressBytes());
}
