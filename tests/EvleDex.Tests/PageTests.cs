/*
 * Runs short scripts against page.html through TestHelpers.RunScript and checks the judgment
 * results that TestHelpers.AssertResults finds in the log, or log lines directly. Each test covers
 * one group of commands: reading text, the element search forms, input, setting and adding
 * attributes, waiting, and the tag loop. The last test checks the error for a URL command with no
 * address. Every script runs at log level 3, which, as ScriptTests shows, keeps the info lines.
 */
using Xunit;

namespace EvleDex.Tests
{
    /// <summary>
    /// Opening, searching, input, attributes, waiting, values and the tag loop on page.html under the
    /// browser engine stand-in, behind the licence check.
    /// </summary>
    public class PageTests
    {
        private static readonly string Open = "URL表示 => " + TestHelpers.PageUrl;

        [Fact]
        public void OpensThePageAndReadsTheHeadingText()
        {
            string log = TestHelpers.RunScript("3", Open,
                "値取得::#title => name=h",
                "値判定 => name=h, operator=eq, value=Hello World, resultName=heading");

            TestHelpers.AssertResults(log, "heading:一致");
        }

        [Fact]
        public void SearchesByIdTagAttributeWildcardAndRange()
        {
            // The DOM layer maps the property name className to the class attribute, so the first
            // lookup reads the heading's class and expects head; the other expected texts come
            // from page.html's divs.
            string log = TestHelpers.RunScript("3", Open,
                "値取得::#title => name=id, targetAttribute=className",
                "値取得::div「class=item last」 => name=exact",
                "値取得::div「class=*first」 => name=front",
                "値取得::div「class=item*」$2 => name=back",
                "値取得::div「class=item*」$1-3 => name=range",
                "値取得::div「タグの値=tw*」 => name=inner",
                "値判定 => name=id, operator=eq, value=head, resultName=id",
                "値判定 => name=exact, operator=eq, value=four, resultName=exact",
                "値判定 => name=front, operator=eq, value=one, resultName=front",
                "値判定 => name=back, operator=eq, value=three, resultName=back",
                "値判定 => name=range, operator=eq, value=two, resultName=range",
                "値判定 => name=inner, operator=eq, value=two, resultName=inner");

            TestHelpers.AssertResults(log, "id:一致", "exact:一致", "front:一致", "back:一致", "range:一致", "inner:一致");
        }

        [Fact]
        public void InputsIntoTextFieldSelectBoxAndCheckBox()
        {
            // Text field, select box and check box all take the same input command; the check box
            // is read back through its checked attribute and must equal true.
            string log = TestHelpers.RunScript("3", Open,
                "入力::#name => typed",
                "入力::#size => M",
                "入力::#agree => true",
                "値取得::#name => name=text, targetAttribute=value",
                "値取得::#size => name=select, targetAttribute=value",
                "値取得::#agree => name=check, targetAttribute=checked",
                "値判定 => name=text, operator=eq, value=typed, resultName=text",
                "値判定 => name=select, operator=eq, value=M, resultName=select",
                "値判定 => name=check, operator=eq, value=true, resultName=check");

            TestHelpers.AssertResults(log, "text:一致", "select:一致", "check:一致");
        }

        [Fact]
        public void SetsAndAddsClassAndStyle()
        {
            // Setting replaces class and style while adding appends to them: class joins with a
            // space to give big bold, style with a semicolon and space to give color: blue;
            // font-weight: bold.
            string log = TestHelpers.RunScript("3", Open,
                "属性設定::#title => class=big, style=color: blue",
                "属性追加::#title => class=bold, style=font-weight: bold",
                "値取得::#title => name=class, targetAttribute=className",
                "値取得::#title => name=style, targetAttribute=style",
                "値判定 => name=class, operator=eq, value=big bold, resultName=class",
                "値判定 => name=style, operator=eq, value=color: blue; font-weight: bold, resultName=style");

            TestHelpers.AssertResults(log, "class:一致", "style:一致");
        }

        [Fact]
        public void WaitsForAnElementAndWarnsWhenItNeverComes()
        {
            string log = TestHelpers.RunScript("3", Open,
                "待機::#title => min=100, max=1000",
                "待機::#none => min=100, max=1000");

            Assert.DoesNotContain("2行目\t指定された要素が見つかりませんでした。", log);
            Assert.Contains("警告\t3行目\t指定された要素が見つかりませんでした。", log);
        }

        [Fact]
        public void TagLoopRunsTheFunctionOncePerRow()
        {
            // count starts at 0 and %{count} is replaced by its current value before 1 is added,
            // once per tr under #rows, so 3 is expected. The function is defined below the line
            // that calls it.
            string log = TestHelpers.RunScript("3", Open,
                "値設定 => name=count, value1=0",
                "タグ繰り返し::#rows => loopTag=tr, functionNm=row",
                "値判定 => name=count, operator=eq, value=3, resultName=rows",
                "関数::開始 => row",
                "値設定 => name=count, value1=%{count}, operator=+, value2=1",
                "関数::終了");

            TestHelpers.AssertResults(log, "rows:一致");
        }

        [Fact]
        public void UrlWithoutAnAddressIsReported()
        {
            // A URL command with no => part must report that no destination was given.
            Assert.Contains("遷移先のURLが未指定です。", TestHelpers.RunScript("3", "URL表示"));
        }
    }
}
