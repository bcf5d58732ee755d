/*
 * Holds one parsed script step: its action, sub-action, raw parameter text and source line, plus a
 * resolved form of the parameter that other code sets before execution. GetParameterMap re-parses
 * the raw text into comma-separated key=value pairs on every call. The resolved values live in a
 * string and a dictionary, and most subclass getters read those. StartLog writes the info entry
 * announcing the step.
 */
using System;
using System.Collections.Generic;
using WebImage.src.model.util;

namespace WebImage.src.model.vo {
    class BaseScriptVO {
        protected string actionNm;
        protected string subActionNm;
        protected string parameter;
        protected int line;

        private string realParameter;
        /// <summary>
        /// GetRealParameterMap returns this instance itself, so callers fill it in place; it starts
        /// empty.
        /// </summary>
        private IDictionary<string, string> realParameterMap = new Dictionary<string, string>();

        public BaseScriptVO(String actionNm, String subActionNm, string parameter, int line) {
            // actionNm must not be null, since it is trimmed unconditionally.
            this.actionNm = actionNm.Trim();
            if (subActionNm != null) {
                this.subActionNm = subActionNm.Trim();
            }
            if (parameter != null) {
                this.parameter = parameter.Trim();
            }
            this.line = line;
        }

        public string GetParameter() {
            return parameter;
        }

        public string GetRealParameter() {
            return realParameter;
        }

        public void SetRealParameter(string newRealParameter) {
            realParameter = newRealParameter;
        }

        public int GetLine() {
            return line;
        }

        public IDictionary<string, string> GetParameterMap() {
            IDictionary<string, string> returnMap = new Dictionary<string, string>();
            if (parameter != null) {
                // Example: "a=1, b=x@COMMA@y" gives a→"1" and b→"x,y". Pieces without exactly one
                // '=' are skipped, and a repeated key makes Add throw.
                foreach (string entry in parameter.Split(',')) {
                    string[] keyValue = entry.Split('=');
                    if (keyValue != null && keyValue.Length == 2) {
                        returnMap.Add(keyValue[0].Trim(), keyValue[1].Trim().Replace("@COMMA@", ","));
                    }
                }
            }
            return returnMap;
        }

        public IDictionary<string, string> GetRealParameterMap() {
            return realParameterMap;
        }

        protected string GetParameterValue(string key) {
            if (GetParameterMap().ContainsKey(key)) {
                return GetParameterMap()[key];
            }
            return null;
        }

        protected string GetRealParameterValue(string key) {
            if (GetRealParameterMap().ContainsKey(key)) {
                return GetRealParameterMap()[key];
            }
            return null;
        }

        protected string GetParameterValue(string key, string defaultValue) {
            var value = GetParameterValue(key);
            // An empty value counts as missing, so "key=" with a non-null default returns that
            // default.
            if (value == null || value.Length == 0) {
                if (defaultValue != null) {
                    return defaultValue;
                }
            }
            return value;
        }

        protected string GetRealParameterValue(string key, string defaultValue) {
            var value = GetRealParameterValue(key);
            if (value == null || value.Length == 0) {
                if (defaultValue != null) {
                    return defaultValue;
                }
            }
            return value;
        }

        /// <summary>
        /// Returns 0 when the key is absent from the resolved map, and also when its value is not
        /// an integer; the second case is logged as an error.
        /// </summary>
        protected int GetIntValue(string key) {
            int i = 0;
            try {
                if (GetRealParameterMap().ContainsKey(key)) {
                    i = int.Parse(GetRealParameterMap()[key]);
                }
            } catch (Exception exception) {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, line, key + "で指定された値を数値にできませんでした。", exception);
            }
            return i;
        }

        public virtual void StartLog() {
            string startLog = "";
            if (this.parameter != null && this.parameter.Length > 0) {
                startLog = "「" + this.parameter + "」";
            }
            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, line, this.actionNm + startLog + "を実行します。", null);
        }
    }
}
