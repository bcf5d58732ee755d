/*
 * Declares an IDispatch-bound COM interface with Application and RegisterAsBrowser properties,
 * plus a handler delegate for WebBrowserNewWindow2EventArgs events.
 */
using System;
using System.Runtime.InteropServices;

namespace WebImage.src.model.util
{
    /// <summary>
    /// WebBrowser2クラスメンバ
    /// </summary>
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIDispatch), 
    Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    public interface IWebBrowser2 {

        // プロパティ
        object Application { get; }
        bool RegisterAsBrowser { get; set; }

    }

    // イベント定義
    public delegate void WebBrowserNewWindow2EventHandler(object sender, WebBrowserNewWindow2EventArgs e);
}
