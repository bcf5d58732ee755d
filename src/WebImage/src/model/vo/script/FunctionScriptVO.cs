/*
 * One class covers function start, end and call lines, told apart by an exact sub-action match.
 * Any other sub-action makes all three checks false.
 */
namespace WebImage.src.model.vo.script {
    class FunctionScriptVO : BaseScriptVO {
        public FunctionScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) { }

        public bool IsStart() {
            return "開始".Equals(this.subActionNm);
        }

        public bool IsEnd() {
            return "終了".Equals(this.subActionNm);
        }

        public bool IsCall() {
            return "実行".Equals(this.subActionNm);
        }

        public string GetFunctionNm() {
            return GetRealParameter();
        }
    }
}
