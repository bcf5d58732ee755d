// Stand-in for the browser engine (Internet Explorer's renderer on Windows) that Mono's WebBrowser
// loads with MONO_BROWSER_ENGINE=webkit: it reads a page and keeps its DOM (HtmlAgilityPack), with
// no layout, no JavaScript and no painting. Only what Mono's WinForms calls for EvleDex does real
// work; every other member throws NotSupportedException.
using System;
using System.IO;
using System.Net;
using System.Threading;
using HtmlAgilityPack;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private Document document;

        // The size last given to Load or Resize; it stands for the page's scroll size.
        internal int Width;
        internal int Height;

#pragma warning disable 67
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;
        public event NodeEventHandler KeyDown;
        public event NodeEventHandler KeyPress;
        public event NodeEventHandler KeyUp;
        public event NodeEventHandler MouseClick;
        public event NodeEventHandler MouseDoubleClick;
        public event NodeEventHandler MouseDown;
        public event NodeEventHandler MouseEnter;
        public event NodeEventHandler MouseLeave;
        public event NodeEventHandler MouseMove;
        public event NodeEventHandler MouseUp;
#pragma warning restore 67

        /// <summary>
        /// The window handle is ignored and nothing is drawn into it; a browser engine shows the
        /// page in the window it gets here.
        /// </summary>
        public bool Load(IntPtr handle, int width, int height)
        {
            Resize(width, height);
            return true;
        }

        public void Resize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public void Activate() { }

        public void FocusOut() { }

        public void Shutdown() { }

        public INavigation Navigation => this;

        public IDocument Document => document;

        /// <summary>
        /// Starts the load at once and finishes it from the message loop, as IE does, so that
        /// DocumentCompleted is raised inside Application.DoEvents().
        /// </summary>
        public void Go(string url)
        {
            string uri = new Uri(url).AbsoluteUri;
            LoadStarted?.Invoke(this, new LoadStartedEventArgs(uri, ""));
            SynchronizationContext.Current.Post(state =>
            {
                try
                {
                    byte[] data = new byte[0];
                    try
                    {
                        using (var client = new WebClient())
                        {
                            data = client.DownloadData(uri);
                        }
                    }
                    catch (System.Exception e)
                    {
                        Console.WriteLine("mono-webkit: " + uri + " can't be read: " + e.Message);
                    }
                    var page = new HtmlDocument();
                    page.Load(new MemoryStream(data), true);
                    document = new Document(this, page);
                    LoadCommited?.Invoke(this, new LoadCommitedEventArgs(uri));
                    LoadFinished?.Invoke(this, new LoadFinishedEventArgs(uri));
                }
                catch (System.Exception e)
                {
                    Console.WriteLine("mono-webkit: " + e);
                }
            }, null);
        }

        bool IWebBrowser.Initialized => throw new NotSupportedException();
        IWindow IWebBrowser.Window => throw new NotSupportedException();
        bool IWebBrowser.Offline { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        void IWebBrowser.Deactivate() => throw new NotSupportedException();
        /// <summary>
        /// ExecuteScript and the Render overloads throw here, where a browser engine runs the
        /// script or shows the given content.
        /// </summary>
        void IWebBrowser.ExecuteScript(string script) => throw new NotSupportedException();
        void IWebBrowser.FocusIn(FocusOption focus) => throw new NotSupportedException();
        void IWebBrowser.Render(byte[] data) => throw new NotSupportedException();
        void IWebBrowser.Render(string html) => throw new NotSupportedException();
        void IWebBrowser.Render(string html, string uri, string contentType) => throw new NotSupportedException();

        /// <summary>
        /// Back, Forward, Reload, Stop and the history members throw, so only Go(string) navigates;
        /// a browser engine keeps a history for them.
        /// </summary>
        bool INavigation.CanGoBack => throw new NotSupportedException();
        bool INavigation.CanGoForward => throw new NotSupportedException();
        int INavigation.HistoryCount => throw new NotSupportedException();
        bool INavigation.Back() => throw new NotSupportedException();
        bool INavigation.Forward() => throw new NotSupportedException();
        void INavigation.Go(int index) => throw new NotSupportedException();
        void INavigation.Go(int index, bool relative) => throw new NotSupportedException();
        void INavigation.Go(string url, LoadFlags flags) => throw new NotSupportedException();
        void INavigation.Home() => throw new NotSupportedException();
        void INavigation.Reload() => throw new NotSupportedException();
        void INavigation.Reload(ReloadOption option) => throw new NotSupportedException();
        void INavigation.Stop() => throw new NotSupportedException();
    }
}
