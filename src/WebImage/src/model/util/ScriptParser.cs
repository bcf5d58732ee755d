/*
 * Turns a Shift_JIS script file into ordered lists of step objects, grouped by function name in a
 * ScriptManagerVO. Each non-blank line is an action name, optionally followed by '::' and a
 * sub-action, then optionally by '=>' and a parameter. CreateScriptVO maps the action name to one
 * step class, or returns null for comment and unknown lines. Parse walks the lines in order and
 * tracks the current function. A function start line switches the target list and an end line
 * returns to main; both markers are dropped, while function call lines are kept as steps.
 */
using System;
using System.IO;
using System.Text;
using WebImage.src.model.vo;
using WebImage.src.model.vo.script;

namespace WebImage.src.model.util {
    class ScriptParser {
        /// <summary>
        /// Matched as a prefix of the action name, so any action starting with this character is
        /// treated as a comment.
        /// </summary>
        public const string SCRIPT_ACTION_COMMENT = "#";

        public const string SCRIPT_ACTION_URL = "URL表示";

        public const string SCRIPT_ACTION_CAPTURE = "キャプチャ";

        public const string SCRIPT_ACTION_INPUT = "入力";

        public const string SCRIPT_ACTION_CLICK = "クリック";

        public const string SCRIPT_ACTION_SEARCH = "検索";

        public const string SCRIPT_ACTION_SET_ATTRIBUTE = "属性設定";

        public const string SCRIPT_ACTION_ADD_ATTRIBUTE = "属性追加";

        public const string SCRIPT_ACTION_FUNCTION = "関数";

        public const string SCRIPT_ACTION_EXIT = "強制終了";

        public const string SCRIPT_ACTION_RETURN = "関数中断";

        public const string SCRIPT_ACTION_WAIT = "待機";

        public const string SCRIPT_ACTION_LIST_VALUE = "リスト値";

        public const string SCRIPT_ACTION_GET_VALUE = "値取得";

        public const string SCRIPT_ACTION_SET_VALUE = "値設定";

        public const string SCRIPT_ACTION_JUDGE_VALUE = "値判定";
        public const string SCRIPT_ACTION_LOOP = "タグ繰り返し";
        public const string SCRIPT_ACTION_LOOP_LIST = "リスト繰り返し";

        /// <summary>
        /// Nothing is caught here, so a missing or unreadable path surfaces as the StreamReader
        /// exception.
        /// </summary>
        public static ScriptManagerVO Parse(string filePath) {
            string line = "";
            ScriptManagerVO scriptManager = new ScriptManagerVO();
            using (StreamReader reader = new StreamReader(filePath, Encoding.GetEncoding("Shift_JIS"))) {
                // Counting starts at 1 and includes skipped lines, so each step's line matches its
                // position in the file.
                int lineNum = 1;
                // Steps that come before any function start line go to the main list.
                string currentFunctionNm = ScriptManagerVO.FUNCTION_MAIN;
                while ((line = reader.ReadLine()) != null) {
                    BaseScriptVO scriptVO = CreateScriptVO(line, lineNum);
                    if (scriptVO != null) {
                        currentFunctionNm = GetFunctionNm(scriptVO, currentFunctionNm);

                        if (IsAddScriptVO(scriptVO)) {
                            // A start line without a parameter gives a null or empty name, and
                            // every step up to the next end line is then dropped.
                            if (currentFunctionNm != null && currentFunctionNm != "") {
                                scriptManager.AddScriptVO(currentFunctionNm, scriptVO);
                            }
                        }
                    }
                    lineNum++;
                }
            }
            return scriptManager;
        }

        /// <summary>
        /// Returns the new current function: the raw parameter of a start line, main after an end
        /// line, and otherwise the name unchanged. Nesting is not tracked, so a start inside a
        /// function replaces the name, and one end returns straight to main.
        /// </summary>
        private static string GetFunctionNm(BaseScriptVO vo, string nowFunctionNm) {
            if (vo.GetType() == typeof(FunctionScriptVO)) {
                FunctionScriptVO functionVO = (FunctionScriptVO)vo;
                if (functionVO.IsStart()) {
                    return functionVO.GetParameter();
                } else if (functionVO.IsEnd()) {
                    return ScriptManagerVO.FUNCTION_MAIN;
                }
            }
            return nowFunctionNm;
        }

        /// <summary>
        /// Start and end markers only steer GetFunctionNm and are not stored; every other step,
        /// including function calls, is stored.
        /// </summary>
        private static bool IsAddScriptVO(BaseScriptVO vo) {
            if (vo.GetType() == typeof(FunctionScriptVO)) {
                FunctionScriptVO functionVO = (FunctionScriptVO)vo;
                return functionVO.IsCall();
            } else {
                return true;
            }
        }

        private static BaseScriptVO CreateScriptVO(string line, int lineNum) {
            if (line.Trim().Length == 0) {
                return null;
            }
            // Only the first '=>' separates action from parameter, since only the second piece is
            // read. Example: "入力::#q => abc" gives action "入力", sub-action "#q" and parameter
            // "abc". Because empty entries are removed, a line starting with '=>' uses its
            // parameter text as the action name.
            string[] actionAfterSplit = line.Split(new[] { "=>" }, StringSplitOptions.RemoveEmptyEntries);
            if (actionAfterSplit.Length == 0) {
                return null;
            }
            // Likewise only the first '::' counts: in "A::B::C" the sub-action is "B" and "C" is
            // ignored.
            string[] actionNameAfterSplit = actionAfterSplit[0].Trim().Split(new[] { "::" }, StringSplitOptions.RemoveEmptyEntries);
            if (actionNameAfterSplit.Length == 0) {
                return null;
            }
            string actionNm = actionNameAfterSplit[0].Trim();
            string subActionNm = null;
            if (actionNameAfterSplit.Length > 1) {
                subActionNm = actionNameAfterSplit[1].Trim();
            }
            string parameter = null;
            if (actionAfterSplit.Length > 1) {
                parameter = actionAfterSplit[1].Trim();
            }

            // The comment check runs after splitting, so a commented line is dropped whatever
            // follows the marker.
            if (actionNm != null && actionNm.StartsWith(SCRIPT_ACTION_COMMENT)) {
                return null;
            }

            // Action names must match exactly after trimming. An unknown name falls through to
            // null, and its line is skipped without any log entry.
            if (SCRIPT_ACTION_URL.Equals(actionNm)) {
                return new UrlScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_INPUT.Equals(actionNm)) {
                return new InputScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_CAPTURE.Equals(actionNm)) {
                return new CaptureScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_SEARCH.Equals(actionNm)) {
                return new SearchScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_CLICK.Equals(actionNm)) {
                return new ClickScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_SET_ATTRIBUTE.Equals(actionNm)) {
                return new SetAttributeScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_ADD_ATTRIBUTE.Equals(actionNm)) {
                return new AddAttributeScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            // Start, end and call lines all become FunctionScriptVO; the sub-action tells them
            // apart.
            if (SCRIPT_ACTION_FUNCTION.Equals(actionNm)) {
                return new FunctionScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_EXIT.Equals(actionNm)) {
                return new ExitScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_RETURN.Equals(actionNm)) {
                return new ReturnScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_WAIT.Equals(actionNm)) {
                return new WaitScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_LIST_VALUE.Equals(actionNm)) {
                return new ListValueScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_GET_VALUE.Equals(actionNm)) {
                return new GetValueScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_SET_VALUE.Equals(actionNm)) {
                return new SetValueScriptVO(actionNm, subActionNm, parameter, lineNum);
            }

            if (SCRIPT_ACTION_JUDGE_VALUE.Equals(actionNm)) {
                return new JudgeValueScriptVO(actionNm, subActionNm, parameter, lineNum);
            }
            if (SCRIPT_ACTION_LOOP.Equals(actionNm)) {
                return new LoopScriptVO(actionNm, subActionNm, parameter, lineNum);
            }
            if (SCRIPT_ACTION_LOOP_LIST.Equals(actionNm)) {
                return new LoopListScriptVO(actionNm, subActionNm, parameter, lineNum);
            }
            return null;
        }
    }
}
