/*
 * Search step that exposes the resolved parameter map as its value map; the base's own dictionary
 * is returned, not a copy.
 */
using System.Collections.Generic;

namespace WebImage.src.model.vo.script {
    internal class AddAttributeScriptVO : SearchScriptVO {
        public AddAttributeScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) { }

        public IDictionary<string, string> GetValueMap() {
            return GetRealParameterMap();
        }
    }
}
