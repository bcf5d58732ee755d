/*
 * Runs small scripts at level 3 through TestHelpers.RunScript and reads judgments and messages
 * back from evledex.log, covering value setting, placeholders, judgment operators, jumps after a
 * judgment and list loops.
 */
using Xunit;

namespace EvleDex.Tests
{
    /// <summary>
    /// Values, judgments and lists.
    /// </summary>
    public class ValueTests
    {
        [Fact]
        public void SetValueTakesLiteralsAndComputesWithRounding()
        {
            // 1.25 to one digit must give 1.3, and -1 - 1.5 = -2.5 to no digits must give -3, so
            // the expected values have halves rounding away from zero; 3 * 0.5 = 1.5 with no
            // digits is expected to equal 2.
            string log = TestHelpers.RunScript("3",
                "値設定 => name=literal, value1=abc",
                "値設定 => name=plus, value1=1.25, operator=+, value2=0, digits=1",
                "値設定 => name=minus, value1=-1, operator=-, value2=1.5, digits=0",
                "値設定 => name=times, value1=3, operator=*, value2=0.5",
                "値設定 => name=divide, value1=1, operator=/, value2=3, digits=2",
                "値判定 => name=literal, operator=eq, value=abc, resultName=literal",
                "値判定 => name=plus, operator=eq, value=1.3, resultName=plus",
                "値判定 => name=minus, operator=eq, value=-3, resultName=minus",
                "値判定 => name=times, operator=eq, value=2, resultName=times",
                "値判定 => name=divide, operator=eq, value=0.33, resultName=divide");

            TestHelpers.AssertResults(log, "literal:一致", "plus:一致", "minus:一致", "times:一致", "divide:一致");
        }

        [Fact]
        public void SetValueErrorsLeaveTheVariableUnset()
        {
            // Each failing set targets a variable that already held "old"; judging it equal to an
            // empty value shows that the failure leaves it empty instead of keeping the old value.
            string log = TestHelpers.RunScript("3",
                "値設定 => name=a, value1=old",
                "値設定 => name=a, value1=x, operator=+, value2=1",
                "値設定 => name=b, value1=old",
                "値設定 => name=b, value1=1, operator=%, value2=1",
                "値判定 => name=a, operator=eq, value=, resultName=a",
                "値判定 => name=b, operator=eq, value=, resultName=b");

            // Line numbers in the log count script lines from 1, so the non-numeric value1 on the
            // second line is reported as 2行目.
            Assert.Contains("エラー\t2行目\t値1が数値ではありません。", log);
            Assert.Contains("エラー\t4行目\t演算子が不適切です。", log);
            TestHelpers.AssertResults(log, "a:一致", "b:一致");
        }

        [Fact]
        public void PlaceholdersAreReplacedInBothParameterForms()
        {
            // fn holds "g", so 関数::実行 calls g through a placeholder in the bare parameter form
            // even though g is defined further down; inside g, x becomes "g", which matches %{fn}
            // in the key=value form.
            string log = TestHelpers.RunScript("3",
                "値設定 => name=fn, value1=g",
                "関数::実行 => %{fn}",
                "値判定 => name=x, operator=eq, value=%{fn}, resultName=x",
                "関数::開始 => g",
                "値設定 => name=x, value1=g",
                "関数::終了");

            Assert.Contains("関数「g」が開始しました。", log);
            TestHelpers.AssertResults(log, "x:一致");
        }

        [Fact]
        public void JudgeOperatorsAndMatchStrings()
        {
            // n is 5, so the boundary values separate the strict operators from the inclusive
            // ones; le against 5.0 still matches, which makes the comparison numeric rather than
            // textual.
            string log = TestHelpers.RunScript("3",
                "値設定 => name=s, value1=abc",
                "値設定 => name=n, value1=5",
                "値判定 => name=s, operator=eq, value=abc, resultName=eq",
                "値判定 => name=s, operator=ne, value=abc, resultName=ne",
                "値判定 => name=s, operator=regex, value=^a.c$, resultName=regex",
                "値判定 => name=s, operator=notRegex, value=^a.c$, resultName=notRegex",
                "値判定 => name=n, operator=gt, value=5, resultName=gt",
                "値判定 => name=n, operator=ge, value=5, resultName=ge",
                "値判定 => name=n, operator=lt, value=5, resultName=lt",
                "値判定 => name=n, operator=le, value=5.0, resultName=le",
                "値判定 => name=n, operator=lt, value=6, resultName=custom, matchStr=yes, unMatchStr=no",
                "値判定 => name=n, operator=gt, value=6, resultName=customNo, matchStr=yes, unMatchStr=no",
                "値判定 => name=s, operator=gt, value=1, resultName=nan");

            // custom and customNo show matchStr and unMatchStr replacing the default 一致 and 不一致
            // words.
            TestHelpers.AssertResults(log, "eq:一致", "ne:不一致", "regex:一致", "notRegex:不一致",
                "gt:不一致", "ge:一致", "lt:不一致", "le:一致", "custom:yes", "customNo:no");
            // "abc" cannot be compared with gt as a number, so the thirteenth line gives a warning
            // instead of a result.
            Assert.Contains("警告\t13行目\tnan:値判定に失敗しました。", log);
        }

        [Fact]
        public void JudgeRunsAfterFunctionAndAfterProcess()
        {
            // x is never set, so every judgment on it matches: the first one calls g before going
            // on, the one inside h returns early so z stays 1, and the exit one ends the script.
            string log = TestHelpers.RunScript("3",
                "値判定 => name=x, operator=eq, value=, resultName=call, afterFunction=g",
                "値判定 => name=y, operator=eq, value=1, resultName=calledG",
                "関数::実行 => h",
                "値判定 => name=z, operator=eq, value=1, resultName=returned",
                "値判定 => name=x, operator=eq, value=, resultName=exit, afterProcess=exit",
                "値判定 => name=x, operator=eq, value=, resultName=afterExit",
                "関数::開始 => g",
                "値設定 => name=y, value1=1",
                "関数::終了",
                "関数::開始 => h",
                "値設定 => name=z, value1=1",
                "値判定 => name=x, operator=eq, value=, resultName=return, afterProcess=return",
                "値設定 => name=z, value1=2",
                "関数::終了");

            TestHelpers.AssertResults(log, "calledG:一致", "returned:一致", "exit:一致");
            // Nothing after the exit judgment runs, so its result name never reaches the log.
            Assert.DoesNotContain("afterExit:", log);
        }

        [Fact]
        public void ListLoopRunsTheFunctionOncePerRecord()
        {
            // Two records come from literals and a third from the variables v1 and v2, with |
            // splitting keys and values; add appends each record's k and u to all, so aAbBcC
            // proves one call per record in insertion order.
            string log = TestHelpers.RunScript("3",
                "値設定 => name=v1, value1=c",
                "値設定 => name=v2, value1=C",
                "リスト値::追加 => listName=L, keys=k|u, values=a|A, pause=|",
                "リスト値::追加 => listName=L, keys=k|u, values=b|B, pause=|",
                "リスト値::変数追加 => listName=L, keys=k|u, values=v1|v2, pause=|",
                "値設定 => name=all, value1=",
                "リスト繰り返し => listName=L, functionNm=add",
                "値判定 => name=all, operator=eq, value=aAbBcC, resultName=all",
                "関数::開始 => add",
                "値設定 => name=all, value1=%{all}%{@リスト値.k}%{@リスト値.u}",
                "関数::終了");

            TestHelpers.AssertResults(log, "all:一致");
        }

        [Fact]
        public void ListRemoveEmptiesTheListAndCountsMustMatch()
        {
            // The deletion empties L, and both later additions are rejected (two keys against one
            // value, then no keys against one value), so the loop never calls count and n stays 0.
            string log = TestHelpers.RunScript("3",
                "リスト値::追加 => listName=L, keys=k, values=a",
                "リスト値::削除 => listName=L",
                "リスト値::追加 => listName=L, keys=k|u, values=a, pause=|",
                "リスト値::追加 => listName=L, values=a, pause=|",
                "値設定 => name=n, value1=0",
                "リスト繰り返し => listName=L, functionNm=count",
                "値判定 => name=n, operator=eq, value=0, resultName=n",
                "関数::開始 => count",
                "値設定 => name=n, value1=%{n}, operator=+, value2=1",
                "関数::終了");

            Assert.Contains("警告\t3行目\tキーと値の数が一致しません。", log);
            Assert.Contains("警告\t4行目\tキーと値の数が一致しません。", log);
            TestHelpers.AssertResults(log, "n:一致");
        }
    }
}
