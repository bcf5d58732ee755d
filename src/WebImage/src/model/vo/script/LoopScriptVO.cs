/*
 * Search step that adds two resolved parameters, loopTag and functionNm, each returned as the
 * empty string when absent, on top of the element search parsed from the sub-action.
 */
namespace WebImage.src.model.vo.script {
    class LoopScriptVO : SearchScriptVO {
        private const string PARAMETER_LOOP_TAG = "loopTag";
        private const string PARAMETER_FUNCTION_NM = "functionNm";

        public LoopScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
        }

        public string GetLoopTag() {
            if (GetRealParameterMap().ContainsKey(PARAMETER_LOOP_TAG)) {
                return GetRealParameterMap()[PARAMETER_LOOP_TAG];
            }
            return "";
        }

        public string GetFunctionNm() {
            if (GetRealParameterMap().ContainsKey(PARAMETER_FUNCTION_NM)) {
                return GetRealParameterMap()[PARAMETER_FUNCTION_NM];
            }
            return "";
        }
    }
}
