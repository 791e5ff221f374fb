/*
 * These tests drive a CommandManager built over a Page object graph, whose edits are bracketed by
 * Begin and End so that each bracket becomes one undo step. Only properties carrying Hierarchy are
 * expected to be recorded, including values on rows nested inside a recorded list. The tests check
 * that Undo and Redo restore whole steps, that a step touching nothing recorded is dropped, and
 * that a new step empties the redo stack.
 */
using System.Collections.Generic;
using Obtato.Seikyu.BizLogic.Undo;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class UndoTest
    {
        // Shaped like the form editor's view models: the values it records carry [Hierarchy].
        public class Row
        {
            [Hierarchy(StatusType = TargetType.Value)]
            public string ProductName { get; set; }

            [Hierarchy(StatusType = TargetType.Value)]
            public decimal? Price { get; set; }
        }

        public class Page
        {
            public Page()
            {
                Rows = new List<Row>();
            }

            [Hierarchy(StatusType = TargetType.Value)]
            public string CustomerName { get; set; }

            /// <summary>
            /// IsListOrder marks the row order as recorded, so the Reverse in the grouped test is
            /// expected to be undone and redone too.
            /// </summary>
            [Hierarchy(StatusType = TargetType.List, IsListOrder = true)]
            public List<Row> Rows { get; set; }

            /// <summary>
            /// Without Hierarchy this property is not recorded, so the step that sets it is
            /// expected to be dropped.
            /// </summary>
            public string NotRecorded { get; set; }
        }

        [Fact]
        public void AChangeIsUndoneAndRedone()
        {
            var page = new Page { CustomerName = "山田商店" };
            var manager = new CommandManager(page);
            Assert.False(manager.CanUndo);

            manager.Begin();
            page.CustomerName = "佐藤工業";
            manager.End();

            Assert.True(manager.CanUndo);
            manager.Undo();
            Assert.Equal("山田商店", page.CustomerName);
            Assert.True(manager.CanRedo);
            manager.Redo();
            Assert.Equal("佐藤工業", page.CustomerName);

            // A step that changes nothing recorded is not kept, and a new step clears the redo stack.
            manager.Undo();
            manager.Begin();
            page.NotRecorded = "x";
            manager.End();
            // The redo of the 佐藤工業 change left by the Undo above survives, because the
            // NotRecorded-only step was not kept.
            Assert.True(manager.CanRedo);
            manager.Begin();
            page.CustomerName = "鈴木";
            manager.End();
            Assert.False(manager.CanRedo);
        }

        [Fact]
        public void AGroupedChangeIsUndoneAsOneStep()
        {
            var page = new Page { CustomerName = "山田商店" };
            page.Rows.Add(new Row { ProductName = "ボルト", Price = 100 });
            var manager = new CommandManager(page);

            manager.Begin();
            page.CustomerName = "佐藤工業";
            page.Rows[0].Price = 150;
            page.Rows.Add(new Row { ProductName = "ナット", Price = 50 });
            page.Rows.Reverse();
            manager.End();

            manager.Undo();
            Assert.Equal("山田商店", page.CustomerName);
            var row = Assert.Single(page.Rows);
            Assert.Equal("ボルト", row.ProductName);
            Assert.Equal(100m, row.Price);
            // The value edit, price edit, added row and reorder formed one step, so nothing
            // remains to undo.
            Assert.False(manager.CanUndo);

            manager.Redo();
            Assert.Equal("佐藤工業", page.CustomerName);
            // Reverse put the added ナット first, so ボルト with its redone price of 150 is now at index
            // 1.
            Assert.Equal(new[] { "ナット", "ボルト" }, page.Rows.ConvertAll(x => x.ProductName).ToArray());
            Assert.Equal(150m, page.Rows[1].Price);
        }
    }
}
