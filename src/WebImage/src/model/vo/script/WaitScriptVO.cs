/*
 * Search step yielding a minimum and a maximum wait in milliseconds from the resolved min and max
 * parameters. They fall back to 100 and 5000, and each is capped at 300000.
 */
using System;
using WebImage.src.model.util;

namespace WebImage.src.model.vo.script {
    class WaitScriptVO : SearchScriptVO {
        private const int MIN_WAIT = 100;
        private const int MAX_WAIT = 300000;
        private const string PARAMETER_MIN_WAIT = "min";
        private const string PARAMETER_MAX_WAIT = "max";

        public WaitScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
        }

        /// <summary>
        /// A non-numeric value is logged and the default kept, so "abc" gives 100, while "400000"
        /// gives 300000. MIN_WAIT is only the default, not a floor, so "10" gives 10.
        /// </summary>
        public int GetMinWaitTime() {
            int waitTime = MIN_WAIT;
            try {
                if (GetRealParameterValue(PARAMETER_MIN_WAIT) != null) {
                    waitTime = int.Parse(GetRealParameterValue(PARAMETER_MIN_WAIT));
                }
            } catch (Exception exception) {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, line, "最小待機時間（ミリ秒）を数値にできませんでした。", exception);
            }

            if (waitTime > MAX_WAIT) {
                waitTime = MAX_WAIT;
            }
            return waitTime;
        }

        /// <summary>
        /// Works like the minimum with a default of 5000. An empty value fails to parse, is logged,
        /// and keeps 5000.
        /// </summary>
        public int GetMaxWaitTime() {
            int waitTime = 5000;
            try {
                if (GetRealParameterValue(PARAMETER_MAX_WAIT) != null) {
                    waitTime = int.Parse(GetRealParameterValue(PARAMETER_MAX_WAIT));
                }
            } catch (Exception exception) {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, line, "最大待機時間（ミリ秒）を数値にできませんでした。", exception);
            }
            if (waitTime > MAX_WAIT) {
                waitTime = MAX_WAIT;
            }
            return waitTime;
        }
    }
}
