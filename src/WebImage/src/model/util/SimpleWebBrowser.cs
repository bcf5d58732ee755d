using System.Windows.Forms;

namespace WebImage.src.model.util
{
    /// <summary>
    /// The embedded browser that CaptureManager drives; it uses WebBrowser's own members only.
    /// </summary>
    class SimpleWebBrowser : WebBrowser
    {
    }
}
