/*
 * Describes a value-setting step through resolved parameters: a target name falling back to
 * "value", two operands and an operator falling back to the empty string, and a digit count.
 */
namespace WebImage.src.model.vo.script {
    class SetValueScriptVO : BaseScriptVO {
        private const string PARAMETER_NAME = "name";
        private const string PARAMETER_VALUE1 = "value1";
        private const string PARAMETER_VALUE2 = "value2";
        private const string PARAMETER_OPERATOR = "operator";
        private const string PARAMETER_DIGITS = "digits";

        public SetValueScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) { }

        public string GetName() {
            return GetRealParameterValue(PARAMETER_NAME, "value");
        }

        public string GetValue1() {
            return GetRealParameterValue(PARAMETER_VALUE1, "");
        }

        public string GetValue2() {
            return GetRealParameterValue(PARAMETER_VALUE2, "");

        }
        public string GetOperator() {
            return GetRealParameterValue(PARAMETER_OPERATOR, "");
        }

        /// <summary>
        /// Returns 0 when digits is absent or not an integer; the second case is logged as an
        /// error.
        /// </summary>
        public int GetDigits() {
            return GetIntValue(PARAMETER_DIGITS);
        }
    }
}
