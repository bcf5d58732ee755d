/*
 * Builds capture and click records directly and passes each through
 * CaptureManager.SubstitutionParameter inside TestHelpers.WithLog at log level 3. Each test then
 * checks the fields that call filled and the log text WithLog returns.
 */
using System.Drawing.Imaging;
using WebImage.src.model.vo.script;
using WebImageUtils;
using Xunit;

namespace EvleDex.Tests
{
    /// <summary>
    /// The rules of capture and click, whose last step Mono can't take (OleDraw, HtmlElement.Focus):
    /// their records filled in by CaptureManager as the script runs them.
    /// </summary>
    public class RuleTests
    {
        [Fact]
        public void CaptureFileNameFormatAndSizes()
        {
            string log = TestHelpers.WithLog("3", dir =>
            {
                var manager = new CaptureManager();
                var named = new CaptureScriptVO("キャプチャ", "PNG", "name=a\\b/c:d*e?f\"g<h>i|j, fixed_width=800, adjust_height=x", 1);
                manager.SubstitutionParameter(named);
                Assert.Equal("abcdefghij.png", named.GetCaptureFileNm());
                Assert.Equal(ImageFormat.Png, named.GetImageFormat());
                Assert.Equal(800, named.GetFixedWidth());
                Assert.Equal(0, named.GetAdjustHeight());

                // With no parameters the name is capture_ followed by 17 digits, with the given
                // type as extension.
                var unnamed = new CaptureScriptVO("キャプチャ", "jpeg", null, 2);
                manager.SubstitutionParameter(unnamed);
                Assert.Matches(@"^capture_\d{17}\.jpeg$", unnamed.GetCaptureFileNm());

                // jpg isn't taken as a type, so the name falls back to the .bmp extension.
                var unknown = new CaptureScriptVO("キャプチャ", "jpg", "name=page", 3);
                manager.SubstitutionParameter(unknown);
                Assert.Equal("page.bmp", unknown.GetCaptureFileNm());
            });

            Assert.Contains("エラー\t1行目\tadjust_heightで指定された値を数値にできませんでした。", log);
        }

        [Fact]
        public void ClickWaitTimeDefaultsIsCappedAndKeepsTheDefaultWhenUnparsable()
        {
            string log = TestHelpers.WithLog("3", dir =>
            {
                var manager = new CaptureManager();
                // No wait time gives 1000 ms, 70000 is capped at 60000, and x keeps 1000 and logs
                // a line-1 warning.
                foreach (var waitTime in new[] { new { Parameter = (string)null, Expected = 1000 }, new { Parameter = "70000", Expected = 60000 }, new { Parameter = "x", Expected = 1000 } })
                {
                    var click = new ClickScriptVO("クリック", "#button", waitTime.Parameter, 1);
                    manager.SubstitutionParameter(click);
                    Assert.Equal(waitTime.Expected, click.GetWaitTime());
                }
            });

            Assert.Contains("警告\t1行目\t待機時間（ミリ秒）を数値にできませんでした。", log);
        }
    }
}
