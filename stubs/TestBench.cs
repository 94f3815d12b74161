// Stand-in for Agilent.B1500.Test.Bench: test benches whose application-test fixture imports definitions into the library.
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.B1500.Transport.ServiceInterface;

namespace Agilent.B1500.Test.Bench
{
    public class TestBenchProvider
    {
        public ServiceInterface.ITestBench CreateTestBench()
        {
            TestBench bench = new TestBench();

            TestBenchManager.benches.Add(bench);
            return bench;
        }
    }

    public class TestBenchManager
    {
        internal static List<TestBench> benches = new List<TestBench>();

        public static void Terminate()
        {
            foreach (TestBench bench in benches)
            {
                bench.terminated = true;
            }
            benches.Clear();
        }
    }

    internal class TestBench : ServiceInterface.ITestBench, ServiceInterface.ITestBenchFixtures, ServiceInterface.IApplicationTestSetupFixture
    {
        internal bool terminated;

        public ServiceInterface.ITestBenchFixtures Fixtures
        {
            get { return this; }
        }

        public ServiceInterface.IApplicationTestSetupFixture ApplicationTest
        {
            get { return this; }
        }

        public void UpdateDefinitions(PackageTransporter package, string[] args)
        {
            if (terminated)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
            Library.LibraryManager.Import(Path.GetFileName(package.Path), package.ReadAll(), args);
        }
    }
}

namespace Agilent.B1500.Test.Bench.ServiceInterface
{
    public interface ITestBench
    {
        ITestBenchFixtures Fixtures { get; }
    }

    public interface ITestBenchFixtures
    {
        IApplicationTestSetupFixture ApplicationTest { get; }
    }

    public interface IApplicationTestSetupFixture
    {
        void UpdateDefinitions(PackageTransporter package, string[] args);
    }
}
