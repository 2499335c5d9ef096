// Stand-in for UnityEngine (Unity Test Framework): UnityEngine.TestTools.UnityTest. A [UnityTest]
// method returns an IEnumerator that runs as a coroutine over the engine's frames, as Unity's
// play-mode test runner steps it; the test ends when the coroutine does. An exception thrown by
// the coroutine, or an error or exception logged meanwhile, fails the test.
using System;
using System.Collections;
using System.Collections.Generic;
using NUnit.Framework;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;
using NUnit.Framework.Internal.Builders;
using NUnit.Framework.Internal.Commands;

namespace UnityEngine.TestTools
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class UnityTestAttribute : NUnitAttribute, ISimpleTestBuilder, IImplyFixture, IWrapTestMethod
    {
        readonly NUnitTestCaseBuilder m_Builder = new NUnitTestCaseBuilder();

        public TestMethod BuildFrom(IMethodInfo method, NUnit.Framework.Internal.Test suite)
        {
            // As Unity's: an expected result lets a method that returns a value pass NUnit's signature
            // check; the test keeps the method's name.
            var parms = new TestCaseParameters { ExpectedResult = new object(), TestName = method.Name };
            var test = m_Builder.BuildTestMethod(method, suite, parms);
            if (!method.ReturnType.IsType(typeof(IEnumerator)))
            {
                test.RunState = RunState.NotRunnable;
                test.Properties.Set(PropertyNames.SkipReason, "Method marked with UnityTest must return IEnumerator.");
            }
            return test;
        }

        public TestCommand Wrap(TestCommand command)
        {
            return new EnumeratorTestCommand((TestMethod)command.Test);
        }
    }

    // Runs the test method and steps the IEnumerator it returns as a coroutine until it ends.
    internal sealed class EnumeratorTestCommand : TestCommand
    {
        // Unity's default time limit of a test, when [Timeout] does not set one.
        const int DefaultTimeoutMs = 180000;

        readonly TestMethod m_Method;

        public EnumeratorTestCommand(TestMethod method) : base(method) { m_Method = method; }

        public override TestResult Execute(TestExecutionContext context)
        {
            var routine = (IEnumerator)m_Method.Method.Invoke(context.TestObject, m_Method.Arguments);
            var logged = new List<string>();
            Action<LogType, string> onLog = (type, text) =>
            {
                if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception)
                    logged.Add("[" + type + "] " + text);
            };

            var runner = new GameObject("Code-based tests runner");
            Object.DontDestroyOnLoad(runner);
            var host = runner.AddComponent<TestRunnerHost>();
            Debug.Logged += onLog;
            try
            {
                host.Run(routine);
                int timeout = context.TestCaseTimeout > 0 ? context.TestCaseTimeout : DefaultTimeoutMs;
                float end = Time.unscaledTime + timeout / 1000f;
                while (!host.done && Time.unscaledTime < end) EngineHost.Step();
            }
            finally
            {
                Debug.Logged -= onLog;
                Object.DestroyImmediate(runner);
            }

            if (host.error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(host.error).Throw();
            if (!host.done)
                Assert.Fail("Test exceeded Timeout value of " + (context.TestCaseTimeout > 0 ? context.TestCaseTimeout : DefaultTimeoutMs) + "ms");
            if (logged.Count > 0)
                Assert.Fail("Unhandled log message: " + string.Join("\n", logged));

            // As NUnit's own test method command: warnings and multiple asserts are kept.
            if (context.CurrentResult.AssertionResults.Count > 0)
                context.CurrentResult.RecordTestCompletion();
            else
                context.CurrentResult.SetResult(ResultState.Success);
            return context.CurrentResult;
        }
    }

    // The runner's object in DontDestroyOnLoad: the test's coroutine belongs to it, so that the
    // scene loads the test makes do not stop it.
    internal sealed class TestRunnerHost : MonoBehaviour
    {
        public bool done { get; private set; }
        public Exception error { get; private set; }

        public void Run(IEnumerator routine)
        {
            StartCoroutine(Guard(routine));
        }

        // Steps the test's enumerator, keeping what it throws for the test's result.
        IEnumerator Guard(IEnumerator routine)
        {
            while (true)
            {
                object current;
                try
                {
                    if (!routine.MoveNext()) break;
                    current = routine.Current;
                }
                catch (Exception e)
                {
                    error = e;
                    break;
                }
                yield return current;
            }
            done = true;
        }
    }
}
