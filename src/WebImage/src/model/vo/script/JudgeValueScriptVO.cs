/*
 * Describes a comparison step entirely through resolved parameters: a variable name, an operator
 * code, a comparison value, a result name with match and mismatch texts, an optional function name
 * and an after-process code. The Is predicates compare codes case-sensitively, so a missing or
 * unknown operator makes every operator predicate false. The result name falls back to the step's
 * source line number, and the after-process falls back to continue.
 */
namespace WebImage.src.model.vo.script {
    class JudgeValueScriptVO : BaseScriptVO {
        private const string PARAMETER_NAME = "name";
        private const string PARAMETER_OPERATOR = "operator";
        private const string PARAMETER_VALUE = "value";
        private const string PARAMETER_RESULT_NAME = "resultName";
        private const string PARAMETER_MATCH_STR = "matchStr";
        private const string PARAMETER_UN_MATCH_STR = "unMatchStr";
        private const string PARAMETER_AFTER_FUNCTION = "afterFunction";
        private const string PARAMETER_AFTER_PROCESS = "afterProcess";

        /// <summary>
        /// GetAfterProcess falls back to continue when its key is missing or empty, and IsContinue
        /// is then true.
        /// </summary>
        private const string AFTER_PROCESS_EXIT = "exit";

        private const string AFTER_PROCESS_RETURN = "return";

        private const string AFTER_PROCESS_CONTINUE = "continue";

        /// <summary>
        /// Codes are matched exactly, so "EQ" matches no operator.
        /// </summary>
        private const string OPERATOR_EQUAL = "eq";

        private const string OPERATOR_NOT_EQUAL = "ne";

        private const string OPERATOR_GTHAN = "gt";

        private const string OPERATOR_LTHAN = "lt";

        private const string OPERATOR_EGTHAN = "ge";

        private const string OPERATOR_ELTHAN = "le";

        private const string OPERATOR_REGEX = "regex";

        private const string OPERATOR_NOT_REGEX = "notRegex";


        public JudgeValueScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
        }

        public string GetName() {
            return GetRealParameterValue(PARAMETER_NAME);
        }

        public string GetOperator() {
            return GetRealParameterValue(PARAMETER_OPERATOR);
        }

        public string GetValue() {
            return GetRealParameterValue(PARAMETER_VALUE);
        }

        public string GetResultName() {
            return GetRealParameterValue(PARAMETER_RESULT_NAME, line.ToString());
        }

        public string GetMatchStr() {
            return GetRealParameterValue(PARAMETER_MATCH_STR, "一致");
        }

        public string GetUnMatchStr() {
            return GetRealParameterValue(PARAMETER_UN_MATCH_STR, "不一致");
        }

        /// <summary>
        /// Returns matchStr or unMatchStr; each falls back to its fixed label when absent or empty.
        /// </summary>
        public string GetResultStr(bool result) {
            if (result) {
                return GetMatchStr();
            }
            return GetUnMatchStr();
        }

        /// <summary>
        /// Has no fallback: the value is null when absent, and an empty value is returned as empty.
        /// </summary>
        public string GetAfterFunction() {
            return GetRealParameterValue(PARAMETER_AFTER_FUNCTION);
        }

        public string GetAfterProcess() {
            return GetRealParameterValue(PARAMETER_AFTER_PROCESS, AFTER_PROCESS_CONTINUE);
        }

        public bool IsEqual() {
            return OPERATOR_EQUAL.Equals(GetOperator());
        }

        public bool IsNotEqual() {
            return OPERATOR_NOT_EQUAL.Equals(GetOperator());
        }

        public bool IsRegex() {
            return OPERATOR_REGEX.Equals(GetOperator());
        }

        public bool IsNotRegex() {
            return OPERATOR_NOT_REGEX.Equals(GetOperator());
        }

        public bool IsGThan() {
            return OPERATOR_GTHAN.Equals(GetOperator());
        }

        public bool IsEGThan() {
            return OPERATOR_EGTHAN.Equals(GetOperator());
        }

        public bool IsLThan() {
            return OPERATOR_LTHAN.Equals(GetOperator());
        }

        public bool IsELThan() {
            return OPERATOR_ELTHAN.Equals(GetOperator());
        }

        /// <summary>
        /// An after-process value other than the three codes makes all three checks false.
        /// </summary>
        public bool IsExit() {
            return AFTER_PROCESS_EXIT.Equals(GetAfterProcess());
        }

        public bool IsReturn() {
            return AFTER_PROCESS_RETURN.Equals(GetAfterProcess());
        }

        public bool IsContinue() {
            return AFTER_PROCESS_CONTINUE.Equals(GetAfterProcess());
        }
    }
}
