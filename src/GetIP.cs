/*
 * Fetches remote pages over HTTP and pulls an IP address or location text out of the reply. Each
 * method sends one GET, reads the whole body, closes the response and then cuts the value out with
 * a regex or with string replacement. A failure is not thrown to the caller: the exception's
 * message comes back as the result string.
 */
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;

namespace Braravel.Web
{
    // 通过页面的返回值，得到IP地址
    public class GetIPFromPage
    {

        public static string GetPageIP()
        {
            try
            {
                string strURL = "http://tools.cnbytes.net/IP/GetIP.aspx";
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(strURL);
                using HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                Stream myStream = HttpWResp.GetResponseStream();
                StreamReader sr = new StreamReader(myStream);
                string strRet = sr.ReadToEnd();
                HttpWResp.Close();
                myReq.Abort();

                #region 匹配IP地址
                string pattern = @"(\d+)\.(\d+)\.(\d+)\.(\d+)";
                Regex rg = new Regex(pattern, RegexOptions.Singleline);
                Match mh = rg.Match(strRet);

                string rgStr = mh.ToString();
                string IPAddress = rgStr.Trim();

                #endregion

                return IPAddress;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }

    // 通过页面的返回值，得到IP地址及地理位置 
    public class GetAutoPostIPADD
    {
        /// <summary>
        /// Registers the code-page provider so that the GB2312 lookup further down resolves.
        /// </summary>
        static GetAutoPostIPADD()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);//GB2312 编码
        }

        public static string GetIPADD(string stringIP)
        {
            try
            {
                // Parse rejects text that is not an address, and the catch returns the message.
                // Otherwise the parsed address's string form goes into the query.
                IPAddress newip = IPAddress.Parse(stringIP);
                string strURL = @"http://tools.cnbytes.net/IP/AutoQuery.aspx?IP=" + newip;
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(strURL);
                using HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                Stream myStream = HttpWResp.GetResponseStream();
                StreamReader sr = new StreamReader(myStream);
                string strRet = sr.ReadToEnd();
                HttpWResp.Close();
                myReq.Abort();

                #region 匹配结果，得到数值

                string pattern = @"<span id=""Label1"">.*?</span>";
                // Singleline lets .*? cross newlines; being lazy, it stops at the first closing span.
                Regex rg = new Regex(pattern, RegexOptions.Singleline);
                string rgStr = rg.Match(strRet).ToString();
                // Removing both tags leaves only the span's inner text, so <span id="Label1"> X
                // </span> becomes X after the trim.
                string result1 = Regex.Replace(rgStr, @"<span id=""Label1"">", "");
                string result2 = Regex.Replace(result1, @"</span>", "");

                #endregion

                return result2.Trim();
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public static string GetIPInfoFromQQ(string ReturnWhat)
        {
            string result = null;

            try
            {
                string strURL = "http://fw.qq.com/ipaddress";
                HttpWebRequest myReq = (HttpWebRequest)HttpWebRequest.Create(strURL);
                using HttpWebResponse HttpWResp = (HttpWebResponse)myReq.GetResponse();
                Stream myStream = HttpWResp.GetResponseStream();
                StreamReader sr = new StreamReader(myStream, System.Text.Encoding.GetEncoding("GB2312"));
                string QQInfo = sr.ReadToEnd();
                HttpWResp.Close();
                myReq.Abort();

                // These replacements strip the array wrapper and the quotes, which leaves a comma
                // list. For example, var IPData = new Array("a","b","c","d"); becomes a,b,c,d,
                // where field 0 is read as the IP and fields 2 and 3 as the province and city.
                QQInfo = QQInfo.Replace("var IPData = new Array(", "");
                QQInfo = QQInfo.Replace(");", "");
                QQInfo = QQInfo.Replace("\"", "");

                // The selector is compared case-sensitively, and any other value gives N/A. A
                // reply with fewer than four fields throws, and the catch returns the message.
                switch (ReturnWhat)
                {
                    case "IP":
                        result = QQInfo.Split(',')[0];
                        break;
                    case "Province":
                        result = QQInfo.Split(',')[2];
                        break;
                    case "City":
                        result = QQInfo.Split(',')[3];
                        break;
                    case "ProvinceAndCity":
                        // Province and city are joined with no separator.
                        result = QQInfo.Split(',')[2] + QQInfo.Split(',')[3];
                        break;
                    default:
                        result = "N/A";
                        break;
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            return result;
        }
    }
}
