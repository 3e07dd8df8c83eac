/*
 * Checks the library's IP lookups, page fetch and browser launch against local servers. The static
 * constructor starts the IP server on a free port and makes it the default web proxy, so the
 * library's requests for the lookup hosts are answered from that server's small table. The page
 * test runs its own server with GB2312 and UTF-8 pages. The browser test puts the stubs folder
 * first on PATH and reads back the link logged to a temp file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Xunit;

namespace Braravel.Web.Tests
{
    public class WebTests
    {
        const string Title = "中文页面";

        static WebTests()
        {
            var services = IPServices.Program.Start(0);
            WebRequest.DefaultWebProxy = new WebProxy(services.Urls.First(), true);
        }

        [Fact]
        public void GetPageIP_GivesTheCallersAddress()
        {
            // The request reaches the IP server over loopback, so the address it echoes is
            // 127.0.0.1.
            Assert.Equal("127.0.0.1", GetIPFromPage.GetPageIP());
        }

        [Fact]
        public void GetIPADD_GivesThePlaceOrTheParseError()
        {
            Assert.Equal("1.0.2.3 福建省 福州市", GetAutoPostIPADD.GetIPADD("1.0.2.3"));
            Assert.Equal("202.96.1.1 北京市 北京市", GetAutoPostIPADD.GetIPADD("202.96.1.1"));
            Assert.Equal("An invalid IP address was specified.", GetAutoPostIPADD.GetIPADD("1.2.3.x"));
        }

        [Theory]
        [InlineData("IP", "127.0.0.1")]
        [InlineData("Province", "本机")]
        [InlineData("City", "回环地址")]
        [InlineData("ProvinceAndCity", "本机回环地址")]
        [InlineData("Country", "N/A")]
        public void GetIPInfoFromQQ_GivesTheAskedField(string what, string expected)
        {
            Assert.Equal(expected, GetAutoPostIPADD.GetIPInfoFromQQ(what));
        }

        [Fact]
        public void GetHtmlCode_DecodesByDeclarationOverrideOrUtf8ForUnknown()
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            using var pages = builder.Build();
            Encoding gb2312 = CodePagesEncodingProvider.Instance.GetEncoding("GB2312");
            pages.MapGet("/gb", () => Results.Bytes(gb2312.GetBytes(
                $"<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=gb2312\"><title>{Title}</title></head></html>"), "text/html"));
            pages.MapGet("/short", () => Results.Bytes(gb2312.GetBytes(
                $"<html><head><meta charset=\"gb2312\"><title>{Title}</title></head></html>"), "text/html"));
            pages.MapGet("/plain", () => Results.Bytes(Encoding.UTF8.GetBytes($"<html><meta charset=\"x-none\"><title>{Title}</title></html>"), "text/html"));
            pages.Start();
            string site = pages.Urls.First();

            Assert.Contains(Title, GetCode.GetHtmlCode(site.Substring("http://".Length) + "/gb", ""));
            // Forcing utf-8 on GB2312 bytes garbles the title, so the override must win over the
            // page's own declaration.
            Assert.DoesNotContain(Title, GetCode.GetHtmlCode(site + "/gb", "utf-8"));
            Assert.Contains(Title, GetCode.GetHtmlCode(site + "/short", null));
            Assert.Contains(Title, GetCode.GetHtmlCode(site + "/plain", null));
        }

        [Fact]
        public void OpenURL_StartsTheBrowserWithTheLink()
        {
            string stubs = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs"));
            string log = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
            Environment.SetEnvironmentVariable("IEXPLORE_LOG", log);

            OpenForms.OpenURL("http://example.test/form");

            // Polls at most 50 times, 100 ms apart, for about five seconds in all, because the log
            // may be written after OpenURL returns.
            for (int i = 0; i < 50 && File.ReadAllText(log) == ""; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("http://example.test/form\n", File.ReadAllText(log));
        }
    }
}
