/*
 * Runs small scripts through TestHelpers.RunScript and checks the log text it returns. The tests
 * cover which entries levels 1 and 3 keep, how comment and blank lines are skipped, and the order
 * in which function calls run. They also cover leaving a function, stopping the run, and the
 * errors that end it early. TestHelpers.AssertResults reads the judgment results.
 */
using Xunit;

namespace EvleDex.Tests
{
    /// <summary>
    /// The log's levels, and the script's comments, functions and stops.
    /// </summary>
    public class ScriptTests
    {
        [Fact]
        public void LogKeepsTheLevelsUpToTheErrorLevel()
        {
            // The second line calls a function that is never defined, so its error has an empty
            // line column.
            string[] script = { "値設定 => name=a, value1=1", "関数::実行 => none" };

            // At level 1 only errors are written, so the info line for the set command must be
            // absent.
            string errorsOnly = TestHelpers.RunScript("1", script);
            Assert.Contains("エラー\t\t関数「none」が見つかりません。", errorsOnly);
            Assert.DoesNotContain("情報", errorsOnly);

            string all = TestHelpers.RunScript("3", script);
            Assert.Contains("情報\t1行目\t値設定「name=a, value1=1」を実行します。", all);
            Assert.Contains("エラー\t\t関数「none」が見つかりません。", all);
        }

        [Fact]
        public void CommentsAreSkippedAndFunctionsRunInOrder()
        {
            // The # line and the lines whose command part is blank are skipped, so comment is
            // never set and equals empty. order grows from a, to ab inside f, to abc after the
            // call.
            string log = TestHelpers.RunScript("3",
                "#値設定 => name=comment, value1=set",
                " => ",
                " :: ",
                "値設定 => name=order, value1=a",
                "関数::実行 => f",
                "値設定 => name=order, value1=%{order}c",
                "値判定 => name=order, operator=eq, value=abc, resultName=order",
                "値判定 => name=comment, operator=eq, value=, resultName=comment",
                "関数::開始 => f",
                "値設定 => name=order, value1=%{order}b",
                "関数::終了");

            TestHelpers.AssertResults(log, "order:一致", "comment:一致");
        }

        [Fact]
        public void ReturnLeavesTheFunctionAndExitStopsTheRun()
        {
            // The return command leaves f right after x becomes 1, so the set to 2 never runs and
            // the judgment after the call matches.
            string returned = TestHelpers.RunScript("3",
                "関数::実行 => f",
                "値判定 => name=x, operator=eq, value=1, resultName=after",
                "関数::開始 => f",
                "値設定 => name=x, value1=1",
                "関数中断",
                "値設定 => name=x, value1=2",
                "関数::終了");
            TestHelpers.AssertResults(returned, "after:一致");

            // The exit command inside f ends the whole run, so the judgment after the call never
            // appears in the log.
            string exited = TestHelpers.RunScript("3",
                "関数::実行 => f",
                "値判定 => name=x, operator=eq, value=1, resultName=after",
                "関数::開始 => f",
                "強制終了",
                "関数::終了");
            Assert.DoesNotContain("after:", exited);
        }

        [Fact]
        public void MissingFunctionAndTooDeepNestingStopTheRun()
        {
            // Calling an undefined function ends the run before the next line.
            string missing = TestHelpers.RunScript("3",
                "関数::実行 => none",
                "値判定 => name=x, operator=eq, value=, resultName=after");
            Assert.Contains("関数「none」が見つかりません。", missing);
            Assert.DoesNotContain("after:", missing);

            // f calls itself until the nesting limit is passed, and the run stops before the
            // judgment after the first call.
            string nested = TestHelpers.RunScript("3",
                "関数::実行 => f",
                "値判定 => name=x, operator=eq, value=, resultName=after",
                "関数::開始 => f",
                "関数::実行 => f",
                "関数::終了");
            Assert.Contains("関数ネストが規定値を超えたため処理を中断します。", nested);
            Assert.DoesNotContain("after:", nested);

            // afterFunction calls f after each judgment, and f's own judgment calls f again, so
            // this also passes the nesting limit.
            string judged = TestHelpers.RunScript("3",
                "値判定 => name=x, operator=eq, value=, resultName=r, afterFunction=f",
                "値判定 => name=x, operator=eq, value=, resultName=after",
                "関数::開始 => f",
                "値判定 => name=x, operator=eq, value=, resultName=r, afterFunction=f",
                "関数::終了");
            Assert.Contains("関数ネストが規定値を超えたため処理を中断します。", judged);
            Assert.DoesNotContain("after:", judged);
        }
    }
}
