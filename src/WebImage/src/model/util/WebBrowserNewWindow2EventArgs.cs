/*
 * Cancelable event data that carries a ppDisp object for WebBrowserNewWindow2EventHandler
 * handlers.
 */
using System.ComponentModel;

namespace WebImage.src.model.util
{
    public class WebBrowserNewWindow2EventArgs : CancelEventArgs
    {

        public object ppDisp { get; set; }

        public WebBrowserNewWindow2EventArgs(object ppDisp)
        {
            this.ppDisp = ppDisp;
        }

    }
}
