/*
 * Parses the sub-action of element-targeting steps into a search description. It holds an id or
 * tag-name key, an optional attribute filter in corner brackets and an optional index range after
 * '$'. The fields are set once in the constructor and only read afterwards, and subclasses inherit
 * them. Example: "#main" gives an id search for "main". "div「class=item」$2-4" gives a tag search
 * for "div" with className=item and the range 2 to 4.
 */
using System;
using WebImage.src.model.util;

namespace WebImage.src.model.vo.script {
    class SearchScriptVO : BaseScriptVO {
        public const int SEARCH_TYPE_ID = 0;
        public const int SEARCH_TYPE_TAG = 1;

        private int searchType;
        private string key;
        private string attributeNm;
        private string attributeValue;
        private int startPosition;
        /// <summary>
        /// With no range given, start 0 and end int.MaxValue cover every index.
        /// </summary>
        private int endPosition = int.MaxValue;
        private const string PARAMETER_USE_ROOT_ELEMENT = "useRootElement";

        public int GetSearchType() {
            return this.searchType;
        }

        public string GetKey() {
            return key;
        }

        public string GetAttributeNm() {
            return attributeNm;
        }

        public string GetAttributeValue() {
            return attributeValue;
        }

        public int GetStartPosition() {
            return startPosition;
        }

        public int GetEndPosition() {
            return endPosition;
        }

        public SearchScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
            if (subActionNm != null) {
                var subActionNmArray = subActionNm.Split('$');

                if (subActionNmArray.Length > 1) {
                    var positionArray = subActionNmArray[1].Split('-');
                    try {
                        int start = int.Parse(positionArray[0]);
                        // A single number selects one index: "$3" sets both start and end to 3.
                        if (positionArray.Length == 2) {
                            this.endPosition = int.Parse(positionArray[1]);
                        } else {
                            this.endPosition = start;
                        }
                        this.startPosition = start;
                    } catch (Exception exception) {
                        // On a bad number neither start nor end is set, so the range is ignored.
                        LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_ERROR, line, "配列の位置情報を数値にできませんでした。", exception);
                    }
                }

                string[] keyAfterSplit = subActionNmArray[0].Split('「');

                // A leading '#' marks an id search. Anything else, including an empty key, is a
                // tag search.
                if (keyAfterSplit[0].StartsWith("#")) {
                    this.searchType = SEARCH_TYPE_ID;
                    this.key = keyAfterSplit[0].Substring(1).Trim();
                } else {
                    this.searchType = SEARCH_TYPE_TAG;
                    this.key = keyAfterSplit[0].Trim();
                }

                if (keyAfterSplit.Length > 1) {
                    string[] attrAfterSplit = keyAfterSplit[1].Split('=');
                    // A value containing '=' splits into more than two parts, and the attribute
                    // filter is then left unset.
                    if (attrAfterSplit.Length == 2) {
                        this.attributeNm = attrAfterSplit[0].Trim();
                        // Only the exact name "class" is rewritten; other attribute names are used
                        // as written.
                        if (this.attributeNm.Equals("class")) {
                            this.attributeNm = "className";
                        }
                        this.attributeValue = attrAfterSplit[1].Replace('」', ' ').Trim();
                    }
                }
            }
        }
    }
}
