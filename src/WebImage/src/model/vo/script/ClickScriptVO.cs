/*
 * Search step that also yields a wait time in milliseconds from the whole resolved parameter.
 */
using System;
using WebImage.src.model.util;

namespace WebImage.src.model.vo.script {
    class ClickScriptVO : SearchScriptVO {
        private const int MAX_WAIT = 60000;

        public ClickScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
        }

        /// <summary>
        /// Defaults to 1000 ms and keeps 1000, with a warning, when the value is not numeric.
        /// Values are capped at 60000, so "90000" gives 60000. Negative values pass through
        /// unchanged.
        /// </summary>
        public int GetWaitTime() {
            int waitTime = 1000;
            try {
                if (GetRealParameter() != null) {
                    waitTime = int.Parse(GetRealParameter());
                }
            } catch (Exception exception) {
                LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_WARN, line, "待機時間（ミリ秒）を数値にできませんでした。", exception);
            }

            if (waitTime > MAX_WAIT) {
                waitTime = MAX_WAIT;
            }

            return waitTime;
        }
    }
}
