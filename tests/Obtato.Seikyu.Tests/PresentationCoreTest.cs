/*
 * Tests presentation helpers: the Mediator singleton routing string messages by key to registered
 * handlers, workspace view models that stop receiving once disposed, and SimpleCommand obeying its
 * can-execute rule. The mediator is shared across tests, so each key starts with MediatorTest and
 * belongs to one test, which keeps other handlers out of the counts.
 */
using System;
using System.Collections.Generic;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class PresentationCoreTest
    {
        /// <summary>
        /// Records every value its handler receives, in order.
        /// </summary>
        private class Colleague
        {
            public readonly List<string> Received = new List<string>();

            public void OnMessage(string value)
            {
                Received.Add(value);
            }
        }

        [Fact]
        public void MediatorDeliversOnlyToTheColleaguesOfAMessage()
        {
            var first = new Colleague();
            var second = new Colleague();
            var other = new Colleague();
            Mediator.Instance.RegisterHandler<string>("MediatorTest.Saved", first.OnMessage);
            Mediator.Instance.RegisterHandler<string>("MediatorTest.Saved", second.OnMessage);
            Mediator.Instance.RegisterHandler<string>("MediatorTest.Deleted", other.OnMessage);

            Mediator.Instance.NotifyColleagues("MediatorTest.Saved", "form-1");

            Assert.Equal(new[] { "form-1" }, first.Received);
            Assert.Equal(new[] { "form-1" }, second.Received);
            Assert.Empty(other.Received);
        }

        /// <summary>
        /// Registers CheckDuplicate in its constructor, so creating one subscribes it. Asked counts
        /// the deliveries.
        /// </summary>
        private class Workspace : WorkspaceViewModelBase
        {
            public int Asked;

            public Workspace()
            {
                Mediator.Instance.RegisterHandler<string>("MediatorTest.CheckDuplicate", CheckDuplicate);
            }

            private void CheckDuplicate(string args)
            {
                Asked++;
            }
        }

        [Fact]
        public void AClosedWorkspaceNoLongerReceivesMessages()
        {
            var open = new Workspace();
            var closed = new Workspace();

            // The main window disposes a workspace when it removes its tab.
            closed.Dispose();
            Mediator.Instance.NotifyColleagues("MediatorTest.CheckDuplicate", "customer-list");

            Assert.Equal(1, open.Asked);
            Assert.Equal(0, closed.Asked);
            // Keeps the disposed workspace reachable past the assert, so a zero count comes from
            // Dispose and not from collection.
            GC.KeepAlive(closed);
        }

        [Fact]
        public void CommandRunsOnlyWhenItsRuleAllows()
        {
            var allowed = false;
            var runs = new List<string>();
            // The first lambda is the rule, read on each CanExecute. The second records the
            // argument.
            var command = new SimpleCommand<object, string>(x => allowed, x => runs.Add(x));

            Assert.False(command.CanExecute(null));
            // Execute while the rule is false records nothing.
            command.Execute("first");
            Assert.Empty(runs);

            allowed = true;
            Assert.True(command.CanExecute(null));
            command.Execute("second");
            Assert.Equal(new[] { "second" }, runs);
        }
    }
}
