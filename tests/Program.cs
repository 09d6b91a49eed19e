/*
 * Runs every test in this assembly in-process with NUnit's assembly runner, with a Program
 * instance as the listener. The listener prints each test case's status and, for failures, the
 * message and stack trace. The exit code is 0 only when no test failed.
 */
using System;
using System.Collections.Generic;
using NUnit.Framework.Api;
using NUnit.Framework.Interfaces;
using NUnit.Framework.Internal;

namespace Tests
{
    /// <summary>
    /// Runs every test of this assembly and ends with the line "N passed, N failed".
    /// </summary>
    public class Program : ITestListener
    {
        /// <summary>
        /// Set once, before Main runs, so the listener keeps writing to the console writer of that
        /// moment even if a test swaps Console.Out.
        /// </summary>
        private static readonly System.IO.TextWriter Out = Console.Out;

        public static int Main(string[] args)
        {
            NUnitTestAssemblyRunner runner = new NUnitTestAssemblyRunner(new DefaultTestAssemblyBuilder());
            runner.Load(typeof(Program).Assembly, new Dictionary<string, object>());
            // TestFilter.Empty selects every loaded test, so the whole assembly runs.
            ITestResult result = runner.Run(new Program(), TestFilter.Empty);
            Console.WriteLine($"{result.PassCount} passed, {result.FailCount} failed");
            // Only FailCount sets the exit code, so skipped or inconclusive tests still give 0.
            return result.FailCount == 0 ? 0 : 1;
        }

        public void TestFinished(ITestResult result)
        {
            // Suites and fixtures report a finish too; skipping results with children prints each
            // test case once.
            if (result.HasChildren) return;
            Out.WriteLine($"{result.ResultState.Status}: {result.FullName}");
            if (result.ResultState.Status == TestStatus.Failed)
                Out.WriteLine(result.Message + Environment.NewLine + result.StackTrace);
        }

        /// <summary>
        /// The other listener events are not needed here.
        /// </summary>
        public void TestStarted(ITest test) { }
        public void TestOutput(TestOutput output) { }
        public void SendMessage(TestMessage message) { }
    }
}
