/*
 * Drives one hidden WebBrowser for script steps: loading pages, waiting for loads, finding
 * elements by id or tag with attribute filters, filling fields, clicking, editing attributes and
 * drawing the page into a bitmap. Lists returned by SearchElement and SearchLoopElement feed
 * InputText, SetAttribute and AddAttribute, and their elements are passed to Click. Values read
 * from the page, computed or judged go into variableMap, and list records go into variableListMap.
 * SubstitutionParameter expands %{name} placeholders from variableMap for later steps.
 * browserCompleteFlag is cleared before a navigation or click and set by the DocumentCompleted
 * handler, and the waits pump Application.DoEvents so that event can run.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WebImage.src.model.util;
using WebImage.src.model.vo.script;

namespace WebImageUtils
{
    /// <summary>
    /// The variables and the browser belong to each instance, so steps that must see each other's
    /// values have to share one CaptureManager.
    /// </summary>
    class CaptureManager
    {
        // イベント通知を受信するフラグ
        private bool browserCompleteFlag;

        // スクリプトからCaptureを起動した数
        private int functionNestNum;

        // WebBrowser
        SimpleWebBrowser browser = new SimpleWebBrowser();

        // 変数情報を保持するMap
        private IDictionary<string, string> variableMap = new Dictionary<string, string>();

        // リスト変数情報を保持するMap
        private IDictionary<string, List<IDictionary<string, string>>> variableListMap = new Dictionary<string, List<IDictionary<string, string>>>();

        //要素取得用キーワード
        private const string VARIABLE_LIST = "@リスト値.";

        //判定結果文字列
        private const string VARIABLE_JUDGE = "@値判定.";

        /// <summary>
        /// Hooking DocumentCompleted here is what lets the load waits end early, and suppressing
        /// script errors keeps page script failures from opening dialog boxes.
        /// </summary>
        public CaptureManager()
        {
            browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WebBrowser_DocumentCompleted);
            browser.ScriptErrorsSuppressed = true;
        }

        /// <summary>
        /// Returns the function nesting depth of the running script; the value is only stored here
        /// and is managed by the caller.
        /// </summary>
        public int GetFunctionNestNum()
        {
            return this.functionNestNum;
        }

        public void SetFunctionNestNum(int num)
        {
            this.functionNestNum = num;
        }

        /// <summary>
        /// Webページをロードする。
        /// </summary>
        public void LoadPage(UrlScriptVO scriptVO)
        {
            // An empty or null URL is logged against the script line and nothing is loaded, so the
            // previous page stays current.
            string url = scriptVO.GetUrl();
            if(url == null || url.Length == 0)
            {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "遷移先のURLが未指定です。", null);
                return;
            }

            // Clearing the flag before Navigate means only a completion event from this navigation
            // can end the wait.
            browserCompleteFlag = false;
            browser.Navigate(url);

            //画面読み込みが完了するまで待機する。
            WaitWebbrowserLoading(30000);
        }

        /// <summary>
        /// 引数で渡された時間分、画面読み込み完了を待機する。
        /// </summary>
        private void WaitWebbrowserLoading(int maxWait)
        {
            // The deadline uses whole seconds because maxWait/1000 truncates. So 2500 ms waits 2
            // s, and anything under 1000 gives a zero-length deadline that allows a single poll.
            DateTime currentTime = DateTime.Now;
            currentTime +=new TimeSpan(0, 0, maxWait/1000);
            Application.DoEvents();

            try
            {
                // Loading counts as done only when all four conditions hold at once: not busy,
                // ReadyState Complete, a body with HTML, and the completion flag set by
                // WebBrowser_DocumentCompleted.
                while (browser.IsBusy || browser.ReadyState != WebBrowserReadyState.Complete
                    || browser.Document.Body.InnerHtml == null || !browserCompleteFlag)
                {
                    System.Threading.Thread.Sleep(5);
                    Application.DoEvents();
                    // CompareTo returning 1 means the deadline has passed. The loop then stops
                    // without logging, and the caller carries on with whatever has loaded.
                    if (System.DateTime.Now.CompareTo(currentTime) == 1)
                    {
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, 0, "読み込み処理の待機中にエラーが発生しました。", ex);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// Webページをキャプチャして、ビットマップデータを返す。
        /// </summary>
        public Bitmap Capture(CaptureScriptVO captureScriptVO)
        {
            System.Drawing.Bitmap image = null;
            
            // The capture size is the body's full scroll area plus the script's adjustments. A
            // body scrolling to 1200 by 3000 with adjust width 20 and adjust height 0 gives 1220
            // by 3000.
            browser.Width = browser.Document.Body.ScrollRectangle.Width + captureScriptVO.GetAdjustWidth();
            browser.Height = browser.Document.Body.ScrollRectangle.Height + captureScriptVO.GetAdjustHeight();

            // A fixed size above zero replaces the computed size for that dimension only, while
            // zero or less keeps it.
            if (captureScriptVO.GetFixedWidth() > 0)
            {
                browser.Width = captureScriptVO.GetFixedWidth();
            }
            if (captureScriptVO.GetFixedHeight() > 0)
            {
                browser.Height = captureScriptVO.GetFixedHeight();
            }
            System.Console.WriteLine("キャプチャ範囲："+browser.Width + ":" + browser.Height);
            // The bitmap matches the resized browser; it is returned to the caller and is not
            // disposed here.
            image = new System.Drawing.Bitmap(browser.Width, browser.Height);

            System.Drawing.Graphics g = null;
            System.IntPtr ptrObj = System.IntPtr.Zero;
            System.IntPtr dc1 = System.IntPtr.Zero;
            try
            {
                // Through OleDraw the ActiveX control is asked to paint itself into the bitmap's
                // device context, over a rectangle the size of the resized control.
                g = System.Drawing.Graphics.FromImage(image);
                dc1 = g.GetHdc();

                // GetIUnknownForObject adds a COM reference, which the Release in finally
                // balances.
                ptrObj = System.Runtime.InteropServices.Marshal.GetIUnknownForObject(browser.ActiveXInstance);
                Rectangle rc = new Rectangle(0, 0, browser.Width, browser.Height);
                OleDraw(ptrObj, 1, dc1, ref rc);
            }
            finally
            {
                // Cleanup runs even if drawing throws. The HDC is released before the Graphics is
                // disposed, since a Graphics holding an HDC must give it back first.
                if (ptrObj != System.IntPtr.Zero)
                {
                    Marshal.Release(ptrObj);
                }
                if (dc1 != System.IntPtr.Zero)
                {
                    g.ReleaseHdc(dc1);
                }
                if (g != null)
                {
                    g.Dispose();
                }
            }
            
            return image;
        }

        [DllImport("ole32.dll")]
        static extern int OleDraw(System.IntPtr pUnk, int dwAspect, IntPtr hdcDraw, ref Rectangle lprcBounds);

        /// <summary>
        /// ループ処理
        /// </summary>
        public List<HtmlElement> SearchLoopElement(LoopScriptVO loopScriptVO, HtmlElement root)
        {
            List<HtmlElement> resultList = new List<HtmlElement>();
            
            // The loop step's own search settings find the container elements first, and a warning
            // is logged if none match.
            List<HtmlElement> rootElementList = SearchElement(loopScriptVO, root);
            foreach(HtmlElement rootElement in rootElementList)
            {
                // With an empty loop tag a container contributes nothing. Otherwise all its
                // descendants with that tag are appended in container order, so two tables with
                // three rows each and loop tag tr give six elements.
                if (loopScriptVO.GetLoopTag().Length > 0)
                {
                    HtmlElementCollection collection = rootElement.GetElementsByTagName(loopScriptVO.GetLoopTag());
                    foreach (HtmlElement loopElement in collection)
                    {
                        resultList.Add(loopElement);
                    }
                }
            }
            return resultList;
        }

        /// <summary>
        /// 要素を検索する。
        /// </summary>
        public List<HtmlElement> SearchElement(SearchScriptVO searchScriptVO, HtmlElement root)
        {
            // Behaves like the three-argument form, with a warning logged when nothing is found.
            return SearchElement(searchScriptVO, true, root);
        }

        /// <summary>
        /// An id search looks in the whole document, ignores root and positions, and yields at most
        /// one element. A tag search looks under root, or the whole document when root is null,
        /// then filters by attribute and position. A null key or any other search type gives an
        /// empty list.
        /// </summary>
        public List<HtmlElement> SearchElement(SearchScriptVO searchScriptVO, bool logFlag, HtmlElement root)
        {
            List<HtmlElement> resultList = new List<HtmlElement>();

            string key = searchScriptVO.GetKey();
            if (searchScriptVO.GetSearchType() == SearchScriptVO.SEARCH_TYPE_ID && key != null)
            {
                //IDの場合
                HtmlElement element = browser.Document.GetElementById(key);
                if (element != null && IsAttributeCheck(element, searchScriptVO.GetAttributeNm(), searchScriptVO.GetAttributeValue()))
                {
                    resultList.Add(element);
                }
            }
            else if (searchScriptVO.GetSearchType() == SearchScriptVO.SEARCH_TYPE_TAG && key != null)
            {
                //タグの場合
                HtmlElementCollection collection = null;
                if(root != null)
                {
                    collection = root.GetElementsByTagName(key);
                }
                else
                {
                    collection = browser.Document.GetElementsByTagName(searchScriptVO.GetKey());
                }

                if (collection != null)
                {
                    // counter counts only elements that pass the attribute filter, so positions
                    // are zero-based among matches. With matches a, b, c, d, start 1 and end 2
                    // yield b and c, while start equal to end stops after the single hit.
                    int counter = 0;
                    foreach (HtmlElement element in collection)
                    {
                        if (IsAttributeCheck(element, searchScriptVO.GetAttributeNm(), searchScriptVO.GetAttributeValue()))
                        {
                            if (searchScriptVO.GetStartPosition() <= counter && searchScriptVO.GetEndPosition() >= counter)
                            {
                                resultList.Add(element);

                                if (searchScriptVO.GetStartPosition() == searchScriptVO.GetEndPosition())
                                {
                                    break;
                                }
                            }
                            counter++;
                        }
                    }
                }
            }

            //検索結果なし
            if (resultList.Count == 0 && logFlag)
            {
                // Callers that poll or probe pass logFlag false, as WaitSearch and GetValue do, so
                // a miss does not write a warning each time.
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_WARN, searchScriptVO.GetLine(), "指定された要素が見つかりませんでした。", null);
            }

            return resultList;
        }

        /// <summary>
        /// 指定された要素構成を待機する。
        /// </summary>
        public bool WaitSearch(WaitScriptVO waitScriptVO, HtmlElement root)
        {
            // Both limits are converted to whole seconds by integer division, as in the load wait.
            DateTime currentTime = DateTime.Now;
            currentTime += new TimeSpan(0, 0, waitScriptVO.GetMinWaitTime() / 1000);

            DateTime maxTime = DateTime.Now;
            maxTime += new TimeSpan(0, 0, waitScriptVO.GetMaxWaitTime() / 1000);

            // CompareTo below 1 means now is not past that deadline, so polling continues until
            // both the minimum and the maximum times have passed.
            while (System.DateTime.Now.CompareTo(currentTime) < 1 || System.DateTime.Now.CompareTo(maxTime) < 1)
            {
                //検索結果のリストを抜ける
                if (SearchElement(waitScriptVO, false, root).Count > 0)
                {
                    // On a hit, the rest of the minimum time is waited out in one-second steps, so
                    // a success never returns before the minimum time.
                    while (System.DateTime.Now.CompareTo(currentTime) == -1)
                    {
                        System.Threading.Thread.Sleep(1000);
                        Application.DoEvents();
                    }
                    return true;
                }
                // Polling has no sleep; DoEvents lets the page keep loading and running scripts
                // between searches.
                Application.DoEvents();
            }

            //タイムオーバー
            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_WARN, waitScriptVO.GetLine(), "指定された要素が見つかりませんでした。", null);

            return false;
        }

        /// <summary>
        /// 指定された要素に値を設定する。
        /// </summary>
        public void InputText(List<HtmlElement> htmlElementList, InputScriptVO inputScriptVO)
        {
            // Every element in the list receives the same script value.
            InputCommon(htmlElementList, inputScriptVO.GetValue());
        }

        private void InputCommon(List<HtmlElement> htmlElementList, string value)
        {
            // Null entries are skipped. The branch is chosen by tag name first, then by the type
            // attribute.
            foreach (HtmlElement htmlElement in htmlElementList)
            {
                if (htmlElement != null)
                {
                    string type = htmlElement.GetAttribute("type");
                    // A select list takes the value and then gets onChange raised so page handlers
                    // react, and DoEvents lets those handlers run.
                    if ("SELECT".Equals(htmlElement.TagName))
                    {
                        htmlElement.SetAttribute("value", value);
                        htmlElement.RaiseEvent("onChange");
                        Application.DoEvents();
                    }
                    else if ("radio".Equals(type) || "checkbox".Equals(type))
                    {
                        // Radio buttons and checkboxes take the script value as their checked
                        // attribute, followed by onClick.
                        htmlElement.SetAttribute("checked", value);
                        htmlElement.RaiseEvent("onClick");
                        Application.DoEvents();
                    }
                    else
                    {
                        // Any other element, text inputs included, has its inner text replaced.
                        htmlElement.InnerText = value;
                    }
                }
            }
        }

        private bool IsAttributeCheck(HtmlElement htmlElement, string attribute, string value)
        {
            // No attribute name means no filter, so every element matches.
            if(attribute == null || attribute.Length == 0)
            {
                return true;
            }

            string htmlElementAttribute = null;
            // This fixed pseudo-attribute name compares against the element's inner HTML instead
            // of a real attribute.
            if ("タグの値".Equals(attribute))
            {
                htmlElementAttribute = htmlElement.InnerHtml;
            }
            else
            {
                htmlElementAttribute = htmlElement.GetAttribute(attribute);
            }
            // When no text comes back, the element does not match.
            if (htmlElementAttribute != null)
            {
                // A leading * asks for a suffix match, a trailing * for a prefix match, both for a
                // substring match, and none for an exact match. Every comparison ignores case
                // through ToUpper, and only the exact match trims the element's text. So btn*
                // matches btn-ok but not ok-btn. A lone * matches any non-null value, because only
                // the leading star is stripped and the empty remainder is a suffix of everything.
                var attributeValue = value.Trim();

                var checkFront = attributeValue.StartsWith("*");
                if (checkFront)
                {
                    attributeValue = attributeValue.Remove(0,1);
                }

                var checkBack = attributeValue.EndsWith("*");
                if (checkBack)
                {
                    attributeValue = attributeValue.Remove(attributeValue.Length-1, 1);
                }

                if (checkFront && checkBack)
                {
                    //前後、両方あいまい検索
                    return htmlElementAttribute.ToUpper().Contains(attributeValue.ToUpper());
                }
                else if (checkFront && !checkBack)
                {
                    //前部分あいまい検索
                    return htmlElementAttribute.ToUpper().EndsWith(attributeValue.ToUpper());
                }
                else if (!checkFront & checkBack)
                {
                    //後部分あいまい検索
                    return htmlElementAttribute.ToUpper().StartsWith(attributeValue.ToUpper());
                }
                else
                {
                    //通常検索
                    return htmlElementAttribute.Trim().ToUpper().Equals(attributeValue.ToUpper());
                }
            }
            return false;
        }

        /// <summary>
        /// 指定された要素をクリックする。
        /// </summary>
        public void Click(HtmlElement htmlElement, ClickScriptVO scriptVO)
        {
            //クリック時にフラグを初期化する。
            if (htmlElement != null)
            {
                // Clearing the flag first makes the wait below depend on a new DocumentCompleted,
                // so a click that loads nothing lets the wait run for its full time.
                browserCompleteFlag = false;
                htmlElement.Focus();

                System.Threading.Thread.Sleep(250);
                htmlElement.InvokeMember("click");
                WaitWebbrowserLoading(scriptVO.GetWaitTime());
            }
        }

        /// <summary>
        /// html読み込み完了時に実行される
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // This flag is one of the four conditions WaitWebbrowserLoading checks.
            browserCompleteFlag = true;
            Console.WriteLine("読み込み完了");
        }

        /// <summary>
        /// 指定された要素に属性値(属性、属性値)を設定する。
        /// </summary>
        /// <param name="elementList">要素リスト</param>
        /// <param name="scriptVO">スクリプト設定情報</param>
        public void SetAttribute(List<HtmlElement> elementList, SetAttributeScriptVO scriptVO)
        {
            IDictionary<string, string> valueMap = scriptVO.GetValueMap();

            // An empty map is only logged, and no element is touched.
            if (valueMap.Count == 0)
            {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "設定する属性が未指定です。", null);
            }
            else
            {
                foreach (HtmlElement element in elementList)
                {
                    foreach(String key in valueMap.Keys)
                    {
                        // An empty attribute name logs an error and returns at once. Changes
                        // already made to earlier keys and elements stay, and the rest are left
                        // untouched.
                        if(key.Length == 0)
                        {
                            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "属性名が未指定です。", null);
                            return;
                        }
                        else
                        {
                            // STYLE in any case replaces the whole inline style text.
                            if (key.ToUpper().Equals("STYLE"))
                            {
                                element.Style = valueMap[key];
                            }
                            else
                            {
                                string attributeKey = key;
                                // Only lowercase class is renamed, to the className property name
                                // the browser DOM uses with SetAttribute; other spellings pass
                                // through unchanged.
                                if ("class".Equals(attributeKey))
                                {
                                    attributeKey = "className";
                                }
                                element.SetAttribute(attributeKey, valueMap[key]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定された要素に属性値(属性、属性値)を追加する。
        /// </summary>
        /// <param name="elementList">要素リスト</param>
        /// <param name="scriptVO">スクリプト設定情報</param>
        public void AddAttribute(List<HtmlElement> elementList, AddAttributeScriptVO scriptVO)
        {
            IDictionary<string, string> valueMap = scriptVO.GetValueMap();

            if(valueMap.Count == 0)
            {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "設定する属性が未指定です。", null);
            }
            else
            {
                foreach (HtmlElement element in elementList)
                {
                    foreach (String key in valueMap.Keys)
                    {
                        // This follows the same empty-name rule as SetAttribute: the loop stops at
                        // once and earlier changes are kept.
                        if(key.Length == 0)
                        {
                            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "属性名が未指定です。", null);
                            return;
                        }
                        else
                        {
                            if (key.ToUpper().Equals("STYLE"))
                            {
                                // A style declaration is appended after a semicolon; other attributes
                                // take the new value after a space, so class "a" with "b" added
                                // becomes "a b".
                                element.Style = element.Style + "; " + valueMap[key];
                            }
                            else
                            {
                                string attributeKey = key;
                                if("class".Equals(attributeKey))
                                {
                                    attributeKey = "className";
                                }

                                // The new value is appended to the current one, so an element
                                // without the attribute gets a leading space, as in " b".
                                string attribute = element.GetAttribute(attributeKey);
                                element.SetAttribute(attributeKey, attribute + " " + valueMap[key]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 指定された要素から値を取得する。
        /// </summary>
        /// <param name="scriptVO">スクリプト設定情報</param>
        /// <param name="root">検索の起点となる要素</param>
        public void GetValue(GetValueScriptVO scriptVO, HtmlElement root)
        {
            // The old value is dropped before searching, so a search that finds nothing leaves the
            // variable undefined rather than stale.
            variableMap.Remove(scriptVO.GetName());

            // The search is silent, and only the first match is read.
            List<HtmlElement> elementList = SearchElement(scriptVO, false, root);
            if(elementList.Count == 0)
            {
                return;
            }
            // By default the value is the first element's inner HTML with tags stripped (none reads as
            // empty). A target attribute, or STYLE for the style, replaces this.
            string originalValue = System.Text.RegularExpressions.Regex.Replace(elementList[0].InnerHtml ?? "", @"<[^>]*?>", "");
            // STYLE in any case reads the inline style text; any other name reads that attribute.
            if (scriptVO.GetTargetAttribute() != null)
            {
                if (scriptVO.GetTargetAttribute().ToUpper().Equals("STYLE"))
                {
                    originalValue = elementList[0].Style;
                }
                else
                {
                    originalValue = elementList[0].GetAttribute(scriptVO.GetTargetAttribute());
                }
            }

            System.Console.WriteLine("original=" + originalValue);
            if (scriptVO.GetRegex() == null)
            {
                // Without a regex the whole value is wrapped in prefix and suffix.
                variableMap.Add(scriptVO.GetName(), scriptVO.GetPrefix() + originalValue + scriptVO.GetSuffix());
            }
            else
            {
                // Only the first regex match is kept, and no match gives an empty string, leaving
                // just prefix and suffix. For example, \d+ over Price 1,200 yields 1 because the
                // comma ends the match.
                string resultValue = scriptVO.GetPrefix() + new System.Text.RegularExpressions.Regex(scriptVO.GetRegex()).Match(originalValue).Value + scriptVO.GetSuffix();
                System.Console.WriteLine("value=" + resultValue);

                variableMap.Add(scriptVO.GetName(), resultValue);
            }
        }

        /// <summary>
        /// htmlelement操作を除く計算系統の処理
        /// </summary>
        /// <param name="scriptVO"></param>
        public void SetValue(SetValueScriptVO scriptVO)
        {
            // Removing first means any error return below leaves the variable undefined.
            variableMap.Remove(scriptVO.GetName());

            string operLetter = scriptVO.GetOperator();
            string result = "";
            // Without an operator, value1 is stored as given with no numeric check.
            if(operLetter == null || "".Equals(operLetter))
            {
                //入力のみの処理
                result = scriptVO.GetValue1();
            }
            else
            {
                //計算追加の処理
                double value1;
                // Both operands are parsed with the current culture. If either one fails, the step
                // logs an error and stores nothing.
                if (!double.TryParse(scriptVO.GetValue1(), out value1))
                {
                    LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "値1が数値ではありません。", null);
                    return;
                }
                double value2;
                if (!double.TryParse(scriptVO.GetValue2(), out value2))
                {
                    LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "値2が数値ではありません。", null);
                    return;
                }

                // Results are rounded to digits places with halves away from zero, so 1 + 1.5 with
                // 0 digits gives 3 and 10 / 4 with 1 digit gives 2.5. Math.Round throws for digits
                // outside 0 to 15.
                int digits = scriptVO.GetDigits();

                if ("+".Equals(operLetter))
                {
                    result = Math.Round(value1 + value2, digits, MidpointRounding.AwayFromZero) + "";
                }
                else if ("-".Equals(operLetter))
                {
                    result = Math.Round(value1 - value2, digits, MidpointRounding.AwayFromZero) + "";
                }
                else if ("*".Equals(operLetter))
                {
                    result = Math.Round(value1 * value2, digits, MidpointRounding.AwayFromZero) + "";
                }
                else if ("/".Equals(operLetter))
                {
                    result = Math.Round(value1 / value2, digits, MidpointRounding.AwayFromZero) + "";
                }
                else
                {
                    // Any operator other than the four is logged, and the variable stays removed.
                    LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "演算子が不適切です。", null);
                    return;
                }
            }
            variableMap.Add(scriptVO.GetName(), result);
        }

        /// <summary>
        /// 指定された変数値を判定する。
        /// </summary>
        /// <param name="scriptVO"></param>
        public bool JudgeValue(JudgeValueScriptVO scriptVO)
        {
            // IsMatch runs before the old judge result is removed. So when it throws, the previous
            // result variable survives, and false is returned after a warning.
            bool result = false;
            try
            {
                result = IsMatch(scriptVO);
                variableMap.Remove(VARIABLE_JUDGE + scriptVO.GetResultName());
                // The outcome is stored under the judge prefix plus the result name, holding the
                // script's text for true or false. Later steps can read it through %{...}
                // placeholders.
                variableMap.Add(VARIABLE_JUDGE + scriptVO.GetResultName(), scriptVO.GetResultStr(result));
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, scriptVO.GetLine(), scriptVO.GetResultName() + ":" + scriptVO.GetResultStr(result), null);
            }
            catch (Exception ex)
            {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_WARN, scriptVO.GetLine(), scriptVO.GetResultName() + ":値判定に失敗しました。", ex);
            }
            return result;
        }

        /// <summary>
        /// 判定処理
        /// </summary>
        /// <param name="scriptVO"></param>
        private bool IsMatch(JudgeValueScriptVO scriptVO)
        {
            // An undefined variable and a null comparison value both become empty strings before
            // comparing.
            string nameValue = null;
            if(variableMap.ContainsKey(scriptVO.GetName()))
            {
                nameValue = variableMap[scriptVO.GetName()];
            }

            if (nameValue == null)
            {
                nameValue = "";
            }
            
            string value = scriptVO.GetValue();
            if(value == null)
            {
                value = "";
            }

            // Equality is ordinal and case-sensitive, and the mode decides whether a match counts
            // as true.
            if(scriptVO.IsEqual() || scriptVO.IsNotEqual())
            {
                //変数名の文字列に対して、指定された値が等しいかどうかを判定する
                if (nameValue.Equals(value))
                {
                    return scriptVO.IsEqual();
                }
                else
                {
                    return scriptVO.IsNotEqual();
                }
            }
            else if(scriptVO.IsRegex() || scriptVO.IsNotRegex())
            {
                //変数名の文字列に対する指定された正規表現の一致を判定する
                bool resultVal = System.Text.RegularExpressions.Regex.IsMatch(nameValue, value);

                if (resultVal && scriptVO.IsRegex())
                {
                    return true;
                }
                else if (!resultVal && scriptVO.IsNotRegex())
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                //数値に変換して大小を判定する
                double cmpFirst = double.Parse(nameValue,
                                                System.Globalization.NumberStyles.AllowLeadingSign |
                                                System.Globalization.NumberStyles.AllowDecimalPoint |
                                                System.Globalization.NumberStyles.AllowThousands);
                double cmpSecond = double.Parse(value,
                                                System.Globalization.NumberStyles.AllowLeadingSign |
                                                System.Globalization.NumberStyles.AllowDecimalPoint |
                                                System.Globalization.NumberStyles.AllowThousands);
                // Greater satisfies both greater modes, and less satisfies both less modes. Equal
                // satisfies only the or-equal modes, so 5 against 5 is false for greater-than but
                // true for greater-or-equal.
                if (cmpFirst > cmpSecond)
                {
                    //大きい
                    return (scriptVO.IsGThan() || scriptVO.IsEGThan());
                }
                else if (cmpFirst < cmpSecond)
                {
                    //小さい
                    return (scriptVO.IsLThan() || scriptVO.IsELThan());
                }
                else
                {
                    //等しい
                    return cmpFirst == cmpSecond && (scriptVO.IsEGThan() || scriptVO.IsELThan());
                }
            }
        }

        /// <summary>
        /// 値一覧に値を追加する
        /// </summary>
        /// <param name="scriptVO"></param>
        public void ListValue(ListValueScriptVO scriptVO)
        {
            // At least one of add, remove or variable-add must be set. Remove wins over the
            // others, and add wins over variable-add.
            if(!scriptVO.IsAdd() && !scriptVO.IsRemove() && !scriptVO.IsValAdd())
            {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, scriptVO.GetLine(), "操作の指定が不正です。", null);
                return;
            }

            List<IDictionary<string, string>> listValueMap = null;
            IDictionary<string, string> recordValueMap = new Dictionary<string, String>();
            bool varListMapFlag = false;
            // A new list is registered only at the end, so a remove or an early return on an
            // unknown name leaves no entry behind.
            if (variableListMap.ContainsKey(scriptVO.GetListName()))
            {
                listValueMap = variableListMap[scriptVO.GetListName()];
            }
            else
            {
                listValueMap = new List<IDictionary<string, string>>();
                varListMapFlag = true;
            }

            // Removing clears all records but keeps the list name registered, so
            // VariableListMapNum then reports 0.
            if(scriptVO.IsRemove())
            {
                //削除指定の場合は処理して終了する
                listValueMap.Clear();
                return;
            }
            
            //リストの値指定の場合はキー値と値指定を詰め直す処理を行う
            String[] splitKey = scriptVO.GetKeys();
            String[] splitVal = scriptVO.GetValues();

            // Keys and values pair by position and must have the same count.
            if(splitKey.Length != splitVal.Length)
            {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_WARN, scriptVO.GetLine(), "キーと値の数が一致しません。", null);
                return;
            }

            // Add stores the values literally. Variable-add treats each value as a variable name
            // and stores its current value, or null when no such variable exists. With keys name
            // and price and values A and 100, add appends the record name=A, price=100.
            for (var i=0; i< splitKey.Length; i++)
            {
                string value = null;
                if (scriptVO.IsAdd())
                {
                    value = splitVal[i];
                }
                else if (scriptVO.IsValAdd() && variableMap.ContainsKey(splitVal[i]))
                {
                    value = variableMap[splitVal[i]];
                }
                // A key repeated within one call makes Dictionary.Add throw.
                recordValueMap.Add(splitKey[i], value);
            }
            // Each call appends exactly one record.
            listValueMap.Add(recordValueMap);

            if(varListMapFlag)
            {
                variableListMap.Add(scriptVO.GetListName(), listValueMap);
            }
        }

        /// <summary>
        /// 一覧Mapのデータ件数を得る
        /// </summary>
        /// <param name="listName">リスト名</param>
        public int VariableListMapNum(String listName)
        {
            // An unknown list counts as empty.
            if (variableListMap.ContainsKey(listName))
            {
                return variableListMap[listName].Count;
            }
            return 0;
        }

        /// <summary>
        /// 一覧Mapのデータから値を反映させる
        /// </summary>
        /// <param name="listName">リスト名</param>
        /// <param name="index">件数</param>
        public void ReflectVariableListMap(String listName, int index)
        {
            if (!variableListMap.ContainsKey(listName))
            {
                return;
            }
            // An index past the end is ignored silently.
            if(variableListMap[listName].Count < index + 1)
            {
                return;
            }

            // Each key of the chosen record is copied into variableMap as @リスト値. plus the key,
            // overwriting the previous record's value. Keys missing from this record keep their
            // earlier values. A record name=A thus makes %{@リスト値.name} expand to A.
            foreach(KeyValuePair<string, string> variablePair in variableListMap[listName][index])
            {
                this.variableMap.Remove(CaptureManager.VARIABLE_LIST + variablePair.Key);
                this.variableMap.Add(CaptureManager.VARIABLE_LIST + variablePair.Key, variablePair.Value);
            }
        }

        /// <summary>
        /// パラメータ文字列を置換する
        /// </summary>
        /// <param name="scriptVO"></param>
        public void SubstitutionParameter(WebImage.src.model.vo.BaseScriptVO scriptVO)
        {
            // With no parameter map, the single parameter string is expanded. Otherwise each map
            // entry is expanded and the single string is left alone.
            IDictionary<string, string> parameterMap = scriptVO.GetParameterMap();

            if(parameterMap.Count == 0)
            {
                string parameterValue = scriptVO.GetParameter();
                if(parameterValue == null || parameterValue.Length == 0)
                {
                    return;
                }

                // The lazy pattern takes each %{...} placeholder separately, so q=%{kw}&p=%{page}
                // yields two matches.
                System.Text.RegularExpressions.MatchCollection variableCollection 
                    = new System.Text.RegularExpressions.Regex(@"%\{(.+?)\}").Matches(parameterValue);

                for (int i = 0; i < variableCollection.Count; i++)
                {
                    string parameterKey = variableCollection[i].Value;
                    // Dropping the two leading characters and the closing brace leaves the name:
                    // %{kw}, of length 5, gives Substring(2, 2), which is kw.
                    string parameterKeyAfter = parameterKey.Substring(2, parameterKey.Length - 3);

                    if (variableMap.ContainsKey(parameterKeyAfter))
                    {
                        // Replace swaps every occurrence at once, so a repeated placeholder is
                        // handled on its first match and later matches change nothing.
                        parameterValue = parameterValue.Replace(parameterKey, variableMap[parameterKeyAfter]);
                    }
                    else
                    {
                        // In single-string mode an unknown name expands to an empty string.
                        parameterValue = parameterValue.Replace(parameterKey, "");
                    }
                    System.Console.WriteLine(String.Format("{0}:{1}", i, parameterValue));
                }

                // The result goes to the real parameter, and the template from GetParameter is not
                // changed here. Each call therefore expands it afresh with current values.
                scriptVO.SetRealParameter(parameterValue);
            }
            else
            {
                IDictionary<string, string> realParameterMap = scriptVO.GetRealParameterMap();
                // The real map is emptied and rebuilt on every call.
                realParameterMap.Clear();
                
                foreach(KeyValuePair<string, string> keyValue in parameterMap)
                {
                    string parameterValue = keyValue.Value;

                    System.Text.RegularExpressions.MatchCollection collection
                        = new System.Text.RegularExpressions.Regex(@"%\{(.+?)\}").Matches(keyValue.Value);

                    for (int i = 0; i < collection.Count; i++)
                    {
                        String parameterKey = collection[i].Value;
                        String parameterKeyAfter = parameterKey.Substring(2, parameterKey.Length - 3);

                        // Unlike single-string mode, unknown names are left in place as literal
                        // %{name} text.
                        if (variableMap.ContainsKey(parameterKeyAfter))
                        {
                            parameterValue = parameterValue.Replace(parameterKey, variableMap[parameterKeyAfter]);
                        }
                        System.Console.WriteLine(String.Format("{0}:{1}", i, parameterValue));
                    }

                    realParameterMap.Add(keyValue.Key, parameterValue);
                }
            }
        }
    }
}
