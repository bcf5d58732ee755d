/*
 * Describes a list loop step through two resolved parameters, listName and functionNm, each
 * returned as the empty string when absent.
 */
namespace WebImage.src.model.vo.script {
    class LoopListScriptVO : BaseScriptVO {
        private const string PARAMETER_LIST_NAME = "listName";
        private const string PARAMETER_FUNCTION_NM = "functionNm";

        public LoopListScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
        }

        /// <summary>
        /// An explicit empty value is returned unchanged, the same as absence.
        /// </summary>
        public string GetListName() {
            if (GetRealParameterMap().ContainsKey(PARAMETER_LIST_NAME)) {
                return GetRealParameterMap()[PARAMETER_LIST_NAME];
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
