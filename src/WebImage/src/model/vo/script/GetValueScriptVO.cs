/*
 * Search step that exposes five resolved parameters, each with its own fallback: name falls back
 * to "value", prefix and suffix to the empty string, and regex and targetAttribute to null.
 */
using WebImage.src.model.util;

namespace WebImage.src.model.vo.script {
    class GetValueScriptVO : SearchScriptVO {
        private const string PARAMETER_NAME = "name";
        private const string PARAMETER_REGEX = "regex";
        private const string PARAMETER_PREFIX = "prefix";
        private const string PARAMETER_SUFFIX = "suffix";
        private const string PARAMETER_TARGET_ATTRIBUTE = "targetAttribute";

        public GetValueScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
        }

        /// <summary>
        /// An explicit empty name is returned as is rather than being replaced by "value".
        /// </summary>
        public string GetName() {
            string name = "value";
            if (GetRealParameterMap().ContainsKey(PARAMETER_NAME)) {
                name = GetRealParameterMap()[PARAMETER_NAME];
            }
            return name;
        }

        /// <summary>
        /// Null when no regex key was resolved.
        /// </summary>
        public string GetRegex() {
            if(GetRealParameterMap().ContainsKey(PARAMETER_REGEX)) {
                return GetRealParameterMap()[PARAMETER_REGEX];
            }
            return null;
        }

        /// <summary>
        /// Empty rather than null when absent.
        /// </summary>
        public string GetPrefix() {
            if (GetRealParameterMap().ContainsKey(PARAMETER_PREFIX)) {
                return GetRealParameterMap()[PARAMETER_PREFIX];
            }
            return "";
        }

        public string GetSuffix() {
            if (GetRealParameterMap().ContainsKey(PARAMETER_SUFFIX)) {
                return GetRealParameterMap()[PARAMETER_SUFFIX];
            }
            return "";
        }

        public string GetTargetAttribute() {
            if (GetRealParameterMap().ContainsKey(PARAMETER_TARGET_ATTRIBUTE)) {
                return GetRealParameterMap()[PARAMETER_TARGET_ATTRIBUTE];
            }
            return null;
        }
    }
}
