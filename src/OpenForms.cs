/*
 * Opens a URL by launching IEXPLORE.EXE with it as the argument.
 */
using System.Diagnostics;

namespace Braravel.Web
{
    // 自定义方法打开表单页面
    public class OpenForms
    {
        public static void OpenURL(string PostURL)
        {
            Process.Start("IEXPLORE.EXE", PostURL);
        }
    }
}
