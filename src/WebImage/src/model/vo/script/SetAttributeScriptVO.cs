/*
 * Search step that exposes the base's resolved parameter dictionary itself as its value map.
 */
using System.Collections.Generic;

namespace WebImage.src.model.vo.script {
    class SetAttributeScriptVO : SearchScriptVO {
        public SetAttributeScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) { }
        public IDictionary<string, string> GetValueMap() {
            return GetRealParameterMap();
        }
    }
}
