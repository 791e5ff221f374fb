/*
 * Checks how CommandLineManager reads the process arguments it gets from IEnvironmentManager. Each
 * test calls Start, which puts a TestEnvironment holding the given arguments on the shared
 * container and then resolves a manager, and the test asserts on the parsed properties. As in the
 * real process arguments, the first entry is the program's own path, and the manager skips it.
 */
using System;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.ElvevioEnvironment;
using Unity;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class CommandLineManagerTest
    {
        /// <summary>
        /// Hands back exactly the arrays the tests pass, so the manager sees a known argument list
        /// in place of the real process's arguments.
        /// </summary>
        private class TestEnvironment : IEnvironmentManager
        {
            private readonly string[] _args;

            public TestEnvironment(params string[] args)
            {
                _args = args;
            }

            public string[] GetCommandLineArgs()
            {
                return _args;
            }
        }

        /// <summary>
        /// The container is the shared UnitySingleton one, so each call replaces the
        /// IEnvironmentManager instance there before resolving. A later test therefore never sees
        /// an earlier test's arguments.
        /// </summary>
        private static CommandLineManager Start(params string[] args)
        {
            UnitySingleton.Instance.Container.RegisterInstance<IEnvironmentManager>(new TestEnvironment(args));
            return UnitySingleton.Instance.Container.Resolve<CommandLineManager>();
        }

        [Fact]
        public void DataFileAndConvertSwitchesAreRead()
        {
            // Four arguments: the program path is dropped, and the other three, joined by single
            // spaces, make CommandLine. Without a switch, the first is the data file and the
            // second is the file to convert. The word Convert sets IsConvert.
            var mgr = Start(@"C:\app\Seikyu.exe", @"C:\data\company.SD22", @"C:\old\company.sd20", "Convert");

            Assert.Equal(@"C:\data\company.SD22 C:\old\company.sd20 Convert", mgr.CommandLine);
            Assert.Equal(@"C:\data\company.SD22", mgr.SeikyuFileName);
            Assert.Equal(@"C:\old\company.sd20", mgr.YDConvertFileName);
            Assert.True(mgr.IsConvert);
            Assert.False(mgr.IsNoConvert);
            Assert.Null(mgr.FormID);
        }

        [Fact]
        public void FormSwitchReadsIdDateAndNumber()
        {
            var id = Guid.NewGuid();
            // The id is wrapped in braces, because Guid's default text has none. The three values
            // after -f are read in order as id, month/day/year date and number.
            var mgr = Start("Seikyu.exe", "-f", "{" + id + "}", "12/31/2026", "42", @"C:\data\company.SD22");

            Assert.Equal(id, mgr.FormID);
            Assert.Equal(new DateTime(2026, 12, 31), mgr.DateCreated);
            Assert.Equal(42, mgr.FormNo);
            // The form switch leaves file names alone.
            Assert.Null(mgr.SeikyuFileName);
        }

        [Fact]
        public void FormSwitchWithMissingOrMalformedValuesGivesNulls()
        {
            // Each value is present but cannot be parsed, and each comes back null rather than
            // throwing.
            var malformed = Start("Seikyu.exe", "-f", "not-a-guid", "31.31.2026", "null");
            Assert.Null(malformed.FormID);
            Assert.Null(malformed.DateCreated);
            Assert.Null(malformed.FormNo);

            // Here the switch is the last argument, so it has no values at all, and all three are
            // still null.
            var missing = Start("Seikyu.exe", "-f");
            Assert.Null(missing.FormID);
            Assert.Null(missing.DateCreated);
            Assert.Null(missing.FormNo);

            // A switch at the program's own place does not count.
            var first = Start("-f", "Seikyu.exe");
            Assert.Null(first.FormID);
        }
    }
}
