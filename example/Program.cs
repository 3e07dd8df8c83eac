/*
 * Prints four lookups, using the first argument as the address and the second as the link, then
 * opens that link.
 */
using System;
using Braravel.Web;

// Usage: dotnet run --project example -- ADDRESS LINK
Console.WriteLine("GetPageIP: " + GetIPFromPage.GetPageIP());
Console.WriteLine("GetIPADD: " + GetAutoPostIPADD.GetIPADD(args[0]));
Console.WriteLine("GetIPInfoFromQQ: " + GetAutoPostIPADD.GetIPInfoFromQQ("ProvinceAndCity"));
Console.WriteLine("GetHtmlCode: " + GetCode.GetHtmlCode(args[1], ""));
OpenForms.OpenURL(args[1]);
