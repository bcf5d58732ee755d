/*
 * Marks a function-return step; it adds nothing to the base step.
 */
namespace WebImage.src.model.vo.script {
    class ReturnScriptVO : BaseScriptVO {
        public ReturnScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) { }
    }
}
