/*
 * Runs a parsed script as named functions, each a list of steps, through one shared CaptureManager
 * that every step uses and that keeps the function nesting count. ExecScript parses the file and
 * starts the main function. ExecScriptList walks a function's steps and dispatches each one by its
 * exact type. ExecFunction checks the nesting limit before recursing back into ExecScriptList. A
 * true result means abort, and each caller passes it straight up, so one abort ends the whole run.
 */
using System.Collections.Generic;
using WebImage.src.model.vo;
using WebImage.src.model.vo.script;
using System.Windows.Forms;
using WebImage.src.model.util;
using WebImageUtils;

namespace WebImage.src.controller
{
    /// <summary>
    /// スクリプト実行
    /// </summary>
    class ScriptService
    {

        // キャプチャ管理
        private CaptureManager captureManager = new CaptureManager();

        // 出力フォルダ
        private string outFolder;

        /// <summary>
        /// The main function starts with a null root, and the result of the whole run is discarded.
        /// </summary>
        public void ExecScript(string scriptPath, string outFolder)
        {
            // Kept in a field because capture steps, even inside nested function calls, save their
            // images into this folder.
            this.outFolder = outFolder;

            // スクリプトをオブジェクトにマッピングする
            ScriptManagerVO scriptMngVO = ScriptParser.Parse(scriptPath);

            // スクリプト管理内をループし、入ってきた型ごとに処理を行う
            ExecScriptList(ScriptManagerVO.FUNCTION_MAIN, scriptMngVO, null);
        }

        /// <summary>
        /// 関数名を指定してスクリプトリストを実行する
        /// (戻り値)bool 処理中断の是非、true＝処理中断
        /// </summary>
        private bool ExecScriptList(string functionNm, ScriptManagerVO scriptMngVO, HtmlElement root)
        {

            // 関数名を指定して関数リストを取得
            List<BaseScriptVO> scriptList = scriptMngVO.GetScriptList(functionNm);
            // Returning true also aborts every caller, so naming an undefined function stops the
            // whole run, not just this call.
            if (scriptList == null)
            {
                // 指定した関数名の関数が未定義の場合は、処理中止
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, 0, "関数「" + functionNm + "」が見つかりません。", null);
                return true;
            }

            // 検索した要素を保持するリスト
            List<HtmlElement> htmlElementList = new List<HtmlElement>();
            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, 0, "関数「" + functionNm + "」が開始しました。", null);

            // 進行している関数が何回目のネスト処理か判定
            int nestNum = captureManager.GetFunctionNestNum();

            // 関数リストをループし、入ってきた型ごとに処理を行う
            foreach (BaseScriptVO scriptVO in scriptList)
            {

                // 引数を置換
                captureManager.SubstitutionParameter(scriptVO);

                // DEBUG ログ出力
                scriptVO.StartLog();

                // Types are compared exactly, so a subclass of a handled type reaches only its own
                // branch, and an unlisted type is skipped without a log.
                if (scriptVO.GetType() == typeof(UrlScriptVO))
                {

                    /* ページの指定したURLをWebBrowserコンポーネントで開く */
                    captureManager.LoadPage((UrlScriptVO)scriptVO);
                }
                else if (scriptVO.GetType() == typeof(CaptureScriptVO))
                {

                    /* 指定したHTMLエレメントをキャプチャする */
                    CaptureScriptVO captureScriptVO = (CaptureScriptVO)scriptVO;
                    // The file path is outFolder joined with a backslash: outFolder C:\out and
                    // name a.png give C:\out\a.png, saved in the format the step names.
                    captureManager.Capture(captureScriptVO).Save(outFolder + @"\" + captureScriptVO.GetCaptureFileNm(), captureScriptVO.GetImageFormat());
                }
                else if (scriptVO.GetType() == typeof(SearchScriptVO))
                {

                    /* HTMLエレメントを検索 */
                    htmlElementList = captureManager.SearchElement((SearchScriptVO)scriptVO, root);
                }
                else if (scriptVO.GetType() == typeof(InputScriptVO))
                {

                    /* HTMLエレメントを検索 */
                    htmlElementList = captureManager.SearchElement((SearchScriptVO)scriptVO, root);

                    // 検索したHTMLエレメントにテキストを入力（またはクリア）
                    captureManager.InputText(htmlElementList, (InputScriptVO)scriptVO);
                }
                else if (scriptVO.GetType() == typeof(ClickScriptVO))
                {

                    /* HTMLエレメントを検索 */
                    htmlElementList = captureManager.SearchElement((SearchScriptVO)scriptVO, root);

                    // 検索したHTMLエレメントをクリック
                    if (htmlElementList.Count > 0)
                    {
                        // Only the first match is clicked; with no match the step does nothing and
                        // the next step runs.
                        captureManager.Click(htmlElementList[0], (ClickScriptVO)scriptVO);
                    }
                }
                else if (scriptVO.GetType() == typeof(SetAttributeScriptVO))
                {

                    /* HTMLエレメントを検索 */
                    htmlElementList = captureManager.SearchElement((SearchScriptVO)scriptVO, root);

                    // 検索したHTMLエレメントを置換
                    captureManager.SetAttribute(htmlElementList, (SetAttributeScriptVO)scriptVO);
                }
                else if (scriptVO.GetType() == typeof(AddAttributeScriptVO))
                {

                    /* HTMLエレメントを検索 */
                    htmlElementList = captureManager.SearchElement((SearchScriptVO)scriptVO, root);

                    // 検索したHTMLエレメントを置換
                    captureManager.AddAttribute(htmlElementList, (AddAttributeScriptVO)scriptVO);
                }
                else if (scriptVO.GetType() == typeof(FunctionScriptVO))
                {

                    /* 他の関数を実行 */
                    FunctionScriptVO functionScriptVO = (FunctionScriptVO)scriptVO;

                    // A function step without a name aborts the whole run.
                    if (functionScriptVO.GetFunctionNm() == null)
                    {
                        LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, 0, "関数名が未指定です。", null);
                        return true;
                    }
                    else
                    {
                        // The count read at entry is passed on, not the current one, so sibling
                        // calls from one function all nest at the same depth.
                        if (ExecFunction(nestNum, functionScriptVO.GetFunctionNm(), scriptMngVO, root))
                        {
                            return true;
                        }
                    }

                }
                else if (scriptVO.GetType() == typeof(ExitScriptVO))
                {

                    /* 強制的に処理を終了 */
                    LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, 0, "関数「" + functionNm + "」が終了しました。", null);
                    // Exit ends the whole run because true propagates through every caller, and
                    // this function's nesting count is not restored.
                    return true;
                }
                else if (scriptVO.GetType() == typeof(ReturnScriptVO))
                {

                    /* 強制的に処理を終了 */
                    break;
                }
                else if (scriptVO.GetType() == typeof(WaitScriptVO))
                {

                    /* 検索に失敗した場合に一定時間リトライ */
                    captureManager.WaitSearch((WaitScriptVO)scriptVO, root);
                }
                else if (scriptVO.GetType() == typeof(ListValueScriptVO))
                {

                    /* 文字列リストを展開 */
                    captureManager.ListValue((ListValueScriptVO)scriptVO);
                }
                else if (scriptVO.GetType() == typeof(GetValueScriptVO))
                {

                    /* HTML内から値を検索 */
                    captureManager.GetValue((GetValueScriptVO)scriptVO, root);
                }
                else if (scriptVO.GetType() == typeof(SetValueScriptVO))
                {

                    /* 変数に対して値を登録 */
                    captureManager.SetValue((SetValueScriptVO)scriptVO);
                }
                else if (scriptVO.GetType() == typeof(JudgeValueScriptVO))
                {

                    /* 指定した条件に合致するか判定 */
                    if (captureManager.JudgeValue((JudgeValueScriptVO)scriptVO))
                    {

                        string functionNext = ((JudgeValueScriptVO)scriptVO).GetAfterFunction();

                        bool end = false;
                        if (functionNext != null && functionNext.Length > 0)
                        {
                            end = ExecFunction(nestNum, functionNext, scriptMngVO, root);
                        }

                        // Either the step's exit flag or an abort from the follow-up function
                        // stops the whole run.
                        if (((JudgeValueScriptVO)scriptVO).IsExit() || end)
                        {
                            /* 強制的に処理を終了 */
                            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, 0, "関数「" + functionNm + "」が終了しました。", null);
                            return true;
                        }
                        else if (((JudgeValueScriptVO)scriptVO).IsReturn())
                        {
                            // Return leaves only this function: it breaks to the normal end, which
                            // logs, restores the counter and returns false, so the caller goes on.
                            break;
                        }
                        else
                        {
                            // With neither flag set the next step runs, as it also does when the
                            // condition is false.
                            continue;
                        }
                    }
                }
                else if (scriptVO.GetType() == typeof(LoopScriptVO))
                {

                    /* HTMLエレメントを検索 */
                    htmlElementList = captureManager.SearchLoopElement((LoopScriptVO)scriptVO, root);

                    // Each found element is passed as the root for one run of the named function;
                    // an abort in any run stops the loop and the whole run.
                    foreach (HtmlElement item in htmlElementList)
                    {
                        // 見つけたHTMLエレメント分の関数を実行する
                        if (ExecFunction(nestNum, ((LoopScriptVO)scriptVO).GetFunctionNm(), scriptMngVO, item))
                        {
                            return true;
                        }
                    }
                }
                else if (scriptVO.GetType() == typeof(LoopListScriptVO))
                {
                    string listName = ((LoopListScriptVO)scriptVO).GetListName();
                    // With a count of zero the function never runs.
                    int listNum = captureManager.VariableListMapNum(listName);
                    for (int i = 0; i < listNum; i++)
                    {
                        // ReflectVariableListMap is called with index i before each call, so a
                        // list of 3 gives calls with indexes 0, 1 and 2.
                        captureManager.ReflectVariableListMap(listName, i);
                        if (ExecFunction(nestNum, ((LoopListScriptVO)scriptVO).GetFunctionNm(), scriptMngVO, root))
                        {
                            return true;
                        }
                    }
                }
            }

            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, 0, "関数「" + functionNm + "」が終了しました。", null);

            // 規定回数終わったら元のネスト数に戻して終了する
            captureManager.SetFunctionNestNum(nestNum - 1);
            // Reached after the last step or a Return. Only this path resets the count, to one
            // below the value read at entry, which undoes ExecFunction's increment (read 3, set
            // 2).
            return false;
        }

        /// <summary>
        /// 関数を指定して実行する
        ///   関数のネスト回数を記録して制限する
        /// (戻り値)bool 処理中断の是非、true＝処理中断
        /// </summary>
        private bool ExecFunction(int nestNum, string functionNm, ScriptManagerVO scriptMngVO, HtmlElement root)
        {

            // 規定回数を超えた場合は中止
            if (nestNum > 10)
            {
                // The check uses the caller's count: a caller at 10 may still nest (the callee
                // reads 11), while a caller at 11 is refused and the run aborts.
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, 0, "関数ネストが規定値を超えたため処理を中断します。", null);
                return true;
            }
            // Raised before the call so the callee's ExecScriptList reads the deeper count; the
            // callee's normal end lowers it again.
            captureManager.SetFunctionNestNum(nestNum + 1);

            if (ExecScriptList(functionNm, scriptMngVO, root))
            {
                // Logs an end for the called function even though it aborted, then passes the
                // abort up.
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, 0, "関数「" + functionNm + "」が終了しました。", null);
                return true;
            }
            return false;
        }

    }
}
