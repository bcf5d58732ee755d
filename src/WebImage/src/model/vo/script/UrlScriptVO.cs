/*
 * Step whose URL is the whole resolved parameter. Its start log names that URL instead of the raw
 * text.
 */
using WebImage.src.model.util;

namespace WebImage.src.model.vo.script {
    class UrlScriptVO : BaseScriptVO {

        public UrlScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
        }

        public string GetUrl() {
            return GetRealParameter();
        }

        /// <summary>
        /// A null resolved parameter concatenates as empty, so the log shows an empty pair of
        /// brackets.
        /// </summary>
        public override void StartLog() {
            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, line, "「" + this.GetRealParameter() + "」に遷移します。", null);
        }
    }
}
