/*
 * Runs iterator-based operations in which each iterator yields OperationAction steps: waiting on a
 * task, running a NestedOperation, or yielding an OperationResult. AsyncOperation executes those
 * steps either through RunSynchronously or through Run with the Completed event. The alias keeps
 * AsyncOperation bound to the library type rather than to the System.ComponentModel one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using SolbeNex.Threading;
using Xunit;
using AsyncOperation = SolbeNex.Threading.AsyncOperation;

namespace SolbeNex.Tests {
    public class ThreadingTests {
        private static IEnumerable<OperationAction> Failing() {
            yield return OperationAction.WaitForAsyncResultCompletion(Task.Delay(20));
            // The throw comes on the second MoveNext, after the awaited delay, so the failure
            // arises while the steps are already being run.
            throw new InvalidOperationException("inner");
        }

        private static IEnumerable<OperationAction> Nesting(AsyncOperation inner, List<string> steps) {
            yield return new NestedOperation(inner);
            steps.Add("after nested");
        }

        [Fact]
        public void ErrorOfNestedOperationEndsTheOuterOneInBothRunModes() {
            var steps = new List<string>();
            var outer = new AsyncOperation(Nesting(new AsyncOperation(Failing()), steps));
            var error = Assert.Throws<InvalidOperationException>(() => outer.RunSynchronously());
            Assert.Equal("inner", error.Message);
            Assert.Equal(OperationStatus.Failed, outer.OperationStatus);

            var completed = new ManualResetEventSlim();
            AsyncCompletedEventArgs args = null;
            outer = new AsyncOperation(Nesting(new AsyncOperation(Failing()), steps), "state");
            outer.Completed += (sender, e) => { args = e; completed.Set(); };
            outer.Run();
            Assert.True(completed.Wait(TimeSpan.FromSeconds(10)));
            Assert.IsType<InvalidOperationException>(args.Error);
            Assert.Equal("state", args.UserState);
            // Both runs share steps, and it stays empty because the line after the failing nested
            // step never executes.
            Assert.Empty(steps);
        }

        private static IEnumerable<OperationAction> Answer() {
            yield return OperationAction.WaitForAsyncResultCompletion(Task.Delay(20));
            yield return new OperationResult<int>(41);
        }

        private static IEnumerable<OperationAction> AddOne(AsyncOperation<int> inner) {
            yield return new NestedOperation(inner);
            // inner.Result is read only after the nested step has run, so it is 41 here and the
            // outer result becomes 42.
            yield return new OperationResult<int>(inner.Result + 1);
        }

        [Fact]
        public void ResultYieldedByTheIteratorIsTheOperationResult() {
            var operation = new AsyncOperation<int>(AddOne(new AsyncOperation<int>(Answer())));
            operation.RunSynchronously();
            Assert.Equal(42, operation.Result);
        }
    }
}
