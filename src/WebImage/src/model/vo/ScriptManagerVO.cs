/*
 * Groups parsed steps into ordered lists keyed by function name, with main as the top-level list.
 */
using System.Collections.Generic;


namespace WebImage.src.model.vo {
    internal class ScriptManagerVO {
        public const string FUNCTION_MAIN = "main";

        private IDictionary<string, List<BaseScriptVO>> functionMap = new Dictionary<string, List<BaseScriptVO>>();

        /// <summary>
        /// Appends to the list for the name and creates the list on first use, so steps keep file
        /// order.
        /// </summary>
        public void AddScriptVO(string functionNm, BaseScriptVO scriptVO) {
            if (functionMap.ContainsKey(functionNm)) {
                functionMap[functionNm].Add(scriptVO);
            } else {
                List<BaseScriptVO> scriptList = new List<BaseScriptVO>();
                scriptList.Add(scriptVO);
                functionMap.Add(functionNm, scriptList);
            }
        }

        /// <summary>
        /// Returns null, not an empty list, for a name that has no steps.
        /// </summary>
        public List<BaseScriptVO> GetScriptList(string functionNm) {
            List<BaseScriptVO> scriptVOList = null;
            if (functionMap.ContainsKey(functionNm)) {
                scriptVOList = functionMap[functionNm];
            }
            return scriptVOList;
        }
    }
}
