// Stand-in for the browser engine's DOM: the page as IE shows it to WinForms, kept by HtmlAgilityPack,
// with no layout, no JavaScript and no painting. Only what Mono's WinForms calls for EvleDex does real
// work; every other member throws NotSupportedException.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public abstract class Node : INode
    {
        protected readonly WebBrowser browser;
        protected readonly HtmlNode node;

        protected Node(WebBrowser browser, HtmlNode node)
        {
            this.browser = browser;
            this.node = node;
        }

        public IElementCollection GetElementsByTagName(string name)
        {
            // The matches are copied into a list when the collection is built, so elements added
            // later don't appear; the DOM's getElementsByTagName gives a live collection.
            return new ElementCollection(node.Descendants(name.ToLowerInvariant()).Select(found => new Element(browser, found)));
        }

        // No scripts run here, so an event has no handler to reach.
        public void FireEvent(string eventName) { }

        /// <summary>
        /// Tree edits, event handlers, node attributes and moving between nodes throw here, where a
        /// DOM engine carries them out.
        /// </summary>
        INode INode.AppendChild(INode child) => throw new NotSupportedException();
        void INode.AttachEventHandler(string eventName, Delegate handler) => throw new NotSupportedException();
        void INode.AttachEventHandler(string eventName, EventHandler handler) => throw new NotSupportedException();
        void INode.DetachEventHandler(string eventName, Delegate handler) => throw new NotSupportedException();
        void INode.DetachEventHandler(string eventName, EventHandler handler) => throw new NotSupportedException();
        INode INode.InsertBefore(INode newChild, INode refChild) => throw new NotSupportedException();
        INode INode.RemoveChild(INode child) => throw new NotSupportedException();
        INode INode.ReplaceChild(INode newChild, INode oldChild) => throw new NotSupportedException();
        IntPtr INode.AccessibleObject => throw new NotSupportedException();
        IAttributeCollection INode.Attributes => throw new NotSupportedException();
        INodeList INode.ChildNodes => throw new NotSupportedException();
        INode INode.FirstChild => throw new NotSupportedException();
        INode INode.LastChild => throw new NotSupportedException();
        string INode.LocalName => throw new NotSupportedException();
        INode INode.Next => throw new NotSupportedException();
        IDocument INode.Owner => throw new NotSupportedException();
        INode INode.Parent => throw new NotSupportedException();
        INode INode.Previous => throw new NotSupportedException();
        NodeType INode.Type => throw new NotSupportedException();
        string INode.Value { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        event NodeEventHandler INode.Click { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.DoubleClick { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.KeyDown { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.KeyPress { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.KeyUp { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.MouseDown { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.MouseEnter { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.MouseLeave { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.MouseMove { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.MouseOver { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.MouseUp { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.OnBlur { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
        event NodeEventHandler INode.OnFocus { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
    }

    public class Document : Node, IDocument
    {
        /// <summary>
        /// Like IE, the document always has an html and a body element, also when the page leaves
        /// them out.
        /// </summary>
        public Document(WebBrowser browser, HtmlDocument page) : base(browser, WithBody(page)) { }

        private static HtmlNode WithBody(HtmlDocument page)
        {
            if (page.DocumentNode.SelectSingleNode("//body") == null)
            {
                HtmlNode html = page.DocumentNode.SelectSingleNode("//html");
                if (html != null)
                {
                    html.InnerHtml = "<body>" + html.InnerHtml + "</body>";
                }
                else
                {
                    page.LoadHtml("<html><body>" + page.DocumentNode.OuterHtml + "</body></html>");
                }
            }
            return page.DocumentNode;
        }

        public IElement Body => new Element(browser, node.SelectSingleNode("//body"));

        public IElement GetElementById(string id)
        {
            HtmlNode found = node.Descendants().FirstOrDefault(element => element.NodeType == HtmlNodeType.Element && element.Id == id);
            return found == null ? null : new Element(browser, found);
        }

        IAttribute IDocument.CreateAttribute(string name) => throw new NotSupportedException();
        IElement IDocument.CreateElement(string tagName) => throw new NotSupportedException();
        /// <summary>
        /// GetElement, InvokeScript, Write and document properties such as Title, Url, Forms and
        /// Links throw here; a DOM engine answers them, running the script for InvokeScript.
        /// </summary>
        IElement IDocument.GetElement(int x, int y) => throw new NotSupportedException();
        string IDocument.InvokeScript(string script) => throw new NotSupportedException();
        void IDocument.Write(string text) => throw new NotSupportedException();
        IElement IDocument.Active => throw new NotSupportedException();
        string IDocument.ActiveLinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IElementCollection IDocument.Anchors => throw new NotSupportedException();
        IElementCollection IDocument.Applets => throw new NotSupportedException();
        string IDocument.BackColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IDocument.Background { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IDocument.Charset { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IDocument.Cookie { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IDocumentType IDocument.DocType => throw new NotSupportedException();
        IElement IDocument.DocumentElement => throw new NotSupportedException();
        string IDocument.Domain => throw new NotSupportedException();
        string IDocument.ForeColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IElementCollection IDocument.Forms => throw new NotSupportedException();
        IElementCollection IDocument.Images => throw new NotSupportedException();
        IDOMImplementation IDocument.Implementation => throw new NotSupportedException();
        string IDocument.LinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IElementCollection IDocument.Links => throw new NotSupportedException();
        IStylesheetList IDocument.Stylesheets => throw new NotSupportedException();
        string IDocument.Title { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IDocument.Url => throw new NotSupportedException();
        string IDocument.VisitedLinkColor { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        IWindow IDocument.Window => throw new NotSupportedException();
        event EventHandler IDocument.LoadStopped { add => throw new NotSupportedException(); remove => throw new NotSupportedException(); }
    }

    public class Element : Node, IElement
    {
        public Element(WebBrowser browser, HtmlNode node) : base(browser, node) { }

        public string TagName => node.Name.ToUpperInvariant();

        /// <summary>
        /// An element that can hold no content (INPUT, IMG, ...) reads as null, as IE's empty string does through WinForms.
        /// </summary>
        public string InnerHTML { get => HtmlNode.IsEmptyElement(node.Name) ? null : node.InnerHtml; set => node.InnerHtml = value; }

        /// <summary>
        /// Setting the text replaces the content with it; on an INPUT element it sets the value, as IE does.
        /// </summary>
        public string InnerText
        {
            get => HtmlEntity.DeEntitize(node.InnerText);
            set
            {
                if (TagName == "INPUT")
                {
                    SetAttribute("value", value);
                    return;
                }
                node.RemoveAllChildren();
                node.AppendChild(node.OwnerDocument.CreateTextNode(value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")));
            }
        }

        /// <summary>
        /// The DOM property names className and htmlFor stand for the class and for attributes; a missing attribute reads as "".
        /// </summary>
        public string GetAttribute(string name) => HtmlEntity.DeEntitize(node.GetAttributeValue(AttributeName(name), ""));

        public void SetAttribute(string name, string value) => node.SetAttributeValue(AttributeName(name), value);

        private static string AttributeName(string name)
        {
            return name == "className" ? "class" : name == "htmlFor" ? "for" : name.ToLowerInvariant();
        }

        public string Style { get => GetAttribute("style"); set => SetAttribute("style", value); }

        // Nothing is laid out: the page is never scrolled, and its scroll size is the browser's size.
        public int ScrollLeft { get => 0; set => throw new NotSupportedException(); }
        /// <summary>
        /// Setting a scroll position throws here, where a browser engine scrolls the element.
        /// </summary>
        public int ScrollTop { get => 0; set => throw new NotSupportedException(); }
        public int ScrollWidth => browser.Width;
        public int ScrollHeight => browser.Height;

        /// <summary>
        /// Focus, Blur, ScrollIntoView, HasAttribute and the offset and client sizes throw here; a
        /// browser engine gives them from its layout.
        /// </summary>
        IElement IElement.AppendChild(IElement child) => throw new NotSupportedException();
        void IElement.Blur() => throw new NotSupportedException();
        void IElement.Focus() => throw new NotSupportedException();
        bool IElement.HasAttribute(string name) => throw new NotSupportedException();
        void IElement.ScrollIntoView(bool alignWithTop) => throw new NotSupportedException();
        IElementCollection IElement.All => throw new NotSupportedException();
        IElementCollection IElement.Children => throw new NotSupportedException();
        int IElement.ClientHeight => throw new NotSupportedException();
        int IElement.ClientWidth => throw new NotSupportedException();
        System.IO.Stream IElement.ContentStream => throw new NotSupportedException();
        bool IElement.Disabled { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        int IElement.OffsetHeight => throw new NotSupportedException();
        int IElement.OffsetLeft => throw new NotSupportedException();
        IElement IElement.OffsetParent => throw new NotSupportedException();
        int IElement.OffsetTop => throw new NotSupportedException();
        int IElement.OffsetWidth => throw new NotSupportedException();
        string IElement.OuterHTML { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        string IElement.OuterText { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        int IElement.TabIndex { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    }

    public class ElementCollection : IElementCollection
    {
        private readonly List<IElement> elements;

        public ElementCollection(IEnumerable<IElement> elements)
        {
            this.elements = elements.ToList();
        }

        public IEnumerator GetEnumerator() => elements.GetEnumerator();

        /// <summary>
        /// The indexers, Count and the IList methods throw, so this collection can only be
        /// enumerated; a DOM engine's collection gives its length and its items by index.
        /// </summary>
        IElement IElementCollection.this[int index] { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        INode INodeList.this[int index] { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        object IList.this[int index] { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
        bool IList.IsFixedSize => throw new NotSupportedException();
        bool IList.IsReadOnly => throw new NotSupportedException();
        int IList.Add(object value) => throw new NotSupportedException();
        void IList.Clear() => throw new NotSupportedException();
        bool IList.Contains(object value) => throw new NotSupportedException();
        int IList.IndexOf(object value) => throw new NotSupportedException();
        void IList.Insert(int index, object value) => throw new NotSupportedException();
        void IList.Remove(object value) => throw new NotSupportedException();
        void IList.RemoveAt(int index) => throw new NotSupportedException();
        int ICollection.Count => throw new NotSupportedException();
        bool ICollection.IsSynchronized => throw new NotSupportedException();
        object ICollection.SyncRoot => throw new NotSupportedException();
        void ICollection.CopyTo(Array array, int index) => throw new NotSupportedException();
    }
}
