/*
 * Search step whose value is the whole resolved parameter string, not a key=value map.
 */
namespace WebImage.src.model.vo.script {
    class InputScriptVO : SearchScriptVO {
        public InputScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) { }

        public string GetValue() {
            return GetRealParameter();
        }
    }
}
