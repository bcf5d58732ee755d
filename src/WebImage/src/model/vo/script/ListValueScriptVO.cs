/*
 * Describes a list step whose list name, keys, values and separator are read from the raw
 * parameter text, not from resolved values. Three exact sub-action checks tell its modes apart.
 */
namespace WebImage.src.model.vo.script {
    class ListValueScriptVO : BaseScriptVO {
        private const string PARAMETER_LIST_NAME = "listName";
        private const string PARAMETER_KEYS = "keys";
        private const string PARAMETER_VALUES = "values";
        private const string PARAMETER_PAUSE = "pause";

        public ListValueScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) { }

        /// <summary>
        /// Reads the raw GetParameterMap, re-parsed on each call, so entries set in the resolved
        /// map are not seen here.
        /// </summary>
        public string GetListName() {
            return GetParameterValue(PARAMETER_LIST_NAME);
        }

        public string[] GetValues() {
            return GetArray(PARAMETER_VALUES);
        }

        public string[] GetKeys() {
            return GetArray(PARAMETER_KEYS);
        }

        /// <summary>
        /// With "pause=|" and "values=a|b" this yields ["a","b"]; with no pause the whole value is
        /// one element. A missing value key gives no elements.
        /// </summary>
        private string[] GetArray(string parameter) {
            string parameterValue = GetParameterValue(parameter);
            if (parameterValue == null) {
                return new string[0];
            }
            // The separator is itself a raw parameter, so a comma cannot be given directly, but
            // "pause=@COMMA@" yields one.
            string[] splitChar = { GetParameterValue(PARAMETER_PAUSE) };
            if (splitChar[0] != null && splitChar[0].Length > 0) {
                // StringSplitOptions.None keeps empty pieces: "a||b" with pause "|" gives three
                // elements, the middle one empty.
                return parameterValue.Split(splitChar, System.StringSplitOptions.None);
            } else {
                return new string[] { parameterValue };
            }
        }

        public bool IsAdd() {
            return "追加".Equals(this.subActionNm);
        }

        public bool IsValAdd() {
            return "変数追加".Equals(this.subActionNm);
        }

        public bool IsRemove() {
            return "削除".Equals(this.subActionNm);
        }
    }
}
