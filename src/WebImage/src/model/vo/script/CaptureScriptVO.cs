/*
 * Describes a capture step. The image format comes from the sub-action, and the output file name
 * and size settings come from resolved parameters. Each size getter falls back to 0 when its key
 * is absent or not numeric. StartLog writes a fixed message instead of the parameter text.
 */
using System;
using System.Drawing.Imaging;
using System.Linq;
using WebImage.src.model.util;

namespace WebImage.src.model.vo.script {
    class CaptureScriptVO : BaseScriptVO {
        private ImageFormat imageFormat;

        private const string PARAMETER_ADJUST_HEIGHT = "adjust_height";
        private const string PARAMETER_ADJUST_WIDTH = "adjust_width";
        private const string PARAMETER_FIXED_HEIGHT = "fixed_height";
        private const string PARAMETER_FIXED_WIDTH = "fixed_width";
        private const string PARAMETER_NAME = "name";

        public CaptureScriptVO(string actionNm, string subActionNm, string parameter, int line) : base(actionNm, subActionNm, parameter, line) {
            // Bitmap is used for a missing or unrecognised sub-action, and matching ignores case.
            // Only "jpeg" selects JPEG, so "jpg" stays bitmap.
            imageFormat = ImageFormat.Bmp;
            string imageFormatStr = null;
            if (subActionNm != null) {
                imageFormatStr = subActionNm.ToLower();
            } else {
                return;
            }
            if (imageFormatStr.Equals("emf")) {
                imageFormat = ImageFormat.Emf;
            } else if (imageFormatStr.Equals("gif")) {
                imageFormat = ImageFormat.Gif;
            } else if (imageFormatStr.Equals("jpeg")) {
                imageFormat = ImageFormat.Jpeg;
            } else if (imageFormatStr.Equals("png")) {
                imageFormat = ImageFormat.Png;
            } else if (imageFormatStr.Equals("wmf")) {
                imageFormat = ImageFormat.Wmf;
            }
        }

        public ImageFormat GetImageFormat() {
            return imageFormat;
        }

        public string GetCaptureFileNm() {
            string captureFileNm = null;
            if (GetRealParameterMap().ContainsKey(PARAMETER_NAME)) {
                captureFileNm = GetRealParameterMap()[PARAMETER_NAME];
                // Characters illegal in Windows file names are removed, so "a/b:c" becomes "abc".
                var invalidChars = new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };
                captureFileNm = invalidChars.Aggregate(captureFileNm, (s, c) => s.Replace(c.ToString(), ""));
            } else {
                DateTime now = DateTime.Now;
                // Without a name, the file name is "capture_" followed by the current time from
                // year down to milliseconds.
                captureFileNm = "capture_" + now.ToString("yyyyMMddHHmmssfff");
            }
            // The extension is the format's name in lower case, so PNG gives ".png" and the
            // default gives ".bmp".
            return captureFileNm + "." + imageFormat.ToString().ToLower();
        }

        public int GetAdjustHeight() {
            return GetIntValue(PARAMETER_ADJUST_HEIGHT);
        }

        public int GetAdjustWidth() {
            return GetIntValue(PARAMETER_ADJUST_WIDTH);
        }

        public int GetFixedHeight() {
            return GetIntValue(PARAMETER_FIXED_HEIGHT);
        }

        public int GetFixedWidth() {
            return GetIntValue(PARAMETER_FIXED_WIDTH);
        }

        /// <summary>
        /// Overrides the base so that the parameter text is not echoed.
        /// </summary>
        public override void StartLog() {
            LogWriter.GetInstance().Write(LogWriter.OUT_LEVEL_INFO, line, "キャプチャを出力します。", null);
        }
    }
}
