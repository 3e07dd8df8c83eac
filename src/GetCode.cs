/*
 * Downloads a web page and decodes it in the right character set. The bytes are fetched once and
 * decoded with the default encoding only to find a meta charset. They are then decoded again with
 * the caller's charset, or else the page's. The static constructor first registers code pages, so
 * names like gbk resolve.
 */
using System;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Braravel.Web
{
    /// <summary>
    /// 获取对应网页的Source
    /// </summary>
    public class GetCode
    {
        static GetCode()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);//gb2312、gbk、big5 等编码
        }

        public static string GetHtmlCode(string url, string charSet)
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://"))
            {
                url = "http://" + url;
            }

            using WebClient webClient = new WebClient();
            webClient.Credentials = CredentialCache.DefaultCredentials;
            Byte[] pageData = webClient.DownloadData(url); //从指定网站下载数据 
            string pageHtml = Encoding.Default.GetString(pageData);//默认编码

            #region 从Html的头部获取编码

            // Group 2 takes the text after charset= up to a quote or '<'. For content="text/html;
            // charset=gb2312" it yields gb2312, and with no match it is empty.
            Match charSetMatch = Regex.Match(pageHtml, "<meta([^<]*)charset=\"?([^<\"]*)\"", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            string webCharSet = charSetMatch.Groups[2].Value;

            // When the page declares no charset, or one that the runtime does not know, utf-8 is used.
            try
            {
                Encoding.GetEncoding(webCharSet);
            }
            catch (ArgumentException)
            {
                webCharSet = "";
            }

            if (webCharSet == null || webCharSet == "")
            {
                webCharSet = "utf-8";
            }

            // A charset given by the caller overrides the one the page declares.
            if (charSet == null || charSet == "")
            {
                charSet = webCharSet;
            }

            #endregion

            if (charSet != null && charSet != "" && Encoding.GetEncoding(charSet) != Encoding.Default)
            {
                pageHtml = Encoding.GetEncoding(charSet).GetString(pageData);//获取网站页面的源代码
            }

            return pageHtml;//获取网站页面的源代码
        }
    }
}
