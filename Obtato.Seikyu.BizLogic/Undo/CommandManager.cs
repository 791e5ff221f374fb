/*
 * Records undoable changes to an object graph by comparing snapshots. Begin snapshots everything
 * reachable from ParentElement, and End snapshots it again and turns every differing property
 * value or list content into one Operation on the undo list. Snapshot walks readable public
 * properties marked with HierarchyAttribute and recurses into referenced objects and list items;
 * the property list for each type is cached for all managers. Undo and Redo pop an Operation from
 * one list, write the recorded values back through setters or by refilling lists, and push it onto
 * the other list. Only the shared cache is locked.
 */
namespace Obtato.Seikyu.BizLogic.Undo
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// コマンド管理
    /// </summary>
    /// <remarks>
    /// 親インスタンスから <see cref="HierarchyAttribute"/> の付いたプロパティをたどり、
    /// Begin 時と End 時の値を比べて、変わった値を1つの操作として記録します。
    /// Begin から End までの変更はまとめて1回で元に戻します。
    /// </remarks>
    public class CommandManager : ICommandManager
    {
        #region フィールド

        /// <summary>
        /// 型ごとの記録対象プロパティ
        /// </summary>
        private static readonly Dictionary<Type, KeyValuePair<PropertyInfo, HierarchyAttribute>[]> _propertyCache = new Dictionary<Type, KeyValuePair<PropertyInfo, HierarchyAttribute>[]>();

        /// <summary>
        /// 元に戻す操作
        /// </summary>
        private readonly List<Operation> _undoList = new List<Operation>();

        /// <summary>
        /// やりなおす操作
        /// </summary>
        private readonly List<Operation> _redoList = new List<Operation>();

        /// <summary>
        /// Begin 時の状態
        /// </summary>
        private Snapshot _beginSnapshot;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="parentElement">記録する親インスタンス</param>
        public CommandManager(object parentElement)
        {
            // MaxCount starts at int.MaxValue, so the undo list is never trimmed unless a caller
            // lowers it.
            this.ParentElement = parentElement;
            this.MaxCount = int.MaxValue;
        }

        #endregion

        #region プロパティ

        /// <summary>
        /// 操作開始中かを取得します。
        /// </summary>
        public bool IsBegin
        {
            get { return this._beginSnapshot != null; }
        }

        /// <summary>
        /// 登録数最大数を取得・設定します。
        /// </summary>
        public int MaxCount { get; set; }

        /// <summary>
        /// やりなおしできるかを取得します。
        /// </summary>
        public bool CanRedo
        {
            get { return this._redoList.Count > 0; }
        }

        /// <summary>
        /// 元に戻すできるかを取得します。
        /// </summary>
        public bool CanUndo
        {
            get { return this._undoList.Count > 0; }
        }

        /// <summary>
        /// 親コントロールインスタンスを取得・設定します。
        /// </summary>
        public object ParentElement { get; set; }

        #endregion

        #region メソッド

        /// <summary>
        /// 操作開始
        /// </summary>
        public void Begin()
        {
            // Nested Begin calls are rejected; TryBegin is the non-throwing form for callers that
            // may already be inside an operation.
            if (this.IsBegin)
            {
                throw new InvalidOperationException("操作は既に開始されています。");
            }

            this._beginSnapshot = Snapshot.Take(this.ParentElement);
        }

        /// <summary>
        /// 操作が開始されていなければ開始します。
        /// </summary>
        /// <returns>開始した場合 true</returns>
        public bool TryBegin()
        {
            if (this.IsBegin)
            {
                return false;
            }

            this.Begin();
            return true;
        }

        /// <summary>
        /// 操作終了。Begin からの変更があれば1つの操作として登録します。
        /// </summary>
        public void End()
        {
            // End without a matching Begin is a no-op, which lets Step call it unconditionally.
            if (!this.IsBegin)
            {
                return;
            }

            var before = this._beginSnapshot;
            // Clearing the snapshot before comparing ends the operation even when nothing changed
            // and no Operation is recorded.
            this._beginSnapshot = null;

            var operation = Operation.Create(before, Snapshot.Take(this.ParentElement));
            if (operation == null)
            {
                return;
            }

            this._undoList.Add(operation);
            // Recording a new change discards the redo history, so Redo cannot reapply changes
            // from a branch that has diverged from the current state.
            this._redoList.Clear();
            if (this._undoList.Count > this.MaxCount)
            {
                // Drops the oldest entries from the front; for example, with MaxCount 3 and four
                // entries, RemoveRange(0, 1) removes the first one.
                this._undoList.RemoveRange(0, this._undoList.Count - this.MaxCount);
            }
        }

        /// <summary>
        /// 元に戻す
        /// </summary>
        public void Undo()
        {
            this.Step(this._undoList, this._redoList, true);
        }

        /// <summary>
        /// やりなおし
        /// </summary>
        public void Redo()
        {
            this.Step(this._redoList, this._undoList, false);
        }

        /// <summary>
        /// ステータスチェック
        /// </summary>
        /// <param name="element">情報</param>
        /// <returns>Begin から element の記録対象の値が変わっていれば true</returns>
        public bool Inspection(object element)
        {
            // Outside Begin there is no baseline to compare against, so the result is false even
            // if values differ from earlier operations.
            if (!this.IsBegin || element == null)
            {
                return false;
            }

            // Each call builds a full Operation from a fresh snapshot, so the cost grows with the
            // size of the graph; nothing is recorded.
            var operation = Operation.Create(this._beginSnapshot, Snapshot.Take(this.ParentElement));
            // Only changes whose owning instance is element itself count, matched by reference; a
            // changed value on an object below element does not count.
            return operation != null && operation.Changes.Any(x => ReferenceEquals(x.Owner, element));
        }

        /// <summary>
        /// 登録されているクラスをクリアします。
        /// </summary>
        public void Clear()
        {
            this._undoList.Clear();
            this._redoList.Clear();
            if (this.IsBegin)
            {
                // Taking a new snapshot makes changes made before Clear part of the baseline, so
                // the next End does not record them.
                this._beginSnapshot = Snapshot.Take(this.ParentElement);
            }
        }

        /// <summary>
        /// 破棄
        /// </summary>
        public void Dispose()
        {
            this._undoList.Clear();
            this._redoList.Clear();
            this._beginSnapshot = null;
            // With ParentElement null, a later Begin takes an empty snapshot, so End finds no
            // changes and records nothing.
            this.ParentElement = null;
        }

        /// <summary>
        /// 元に戻す・やりなおしを1つ行います。
        /// 操作開始中の場合は、それまでの変更を登録してから行い、操作を開始しなおします。
        /// </summary>
        private void Step(List<Operation> from, List<Operation> to, bool undo)
        {
            bool begun = this.IsBegin;
            // Ending first turns pending changes into their own undo entry. Undo then pops that
            // entry, so pending changes are undone first. For Redo, recording that entry clears
            // the redo list, so nothing is redone.
            this.End();
            if (from.Count == 0)
            {
                // The operation is reopened even when nothing was applied, so a caller that was
                // inside Begin stays inside it.
                if (begun)
                {
                    this.Begin();
                }

                return;
            }

            var operation = from[from.Count - 1];
            from.RemoveAt(from.Count - 1);
            operation.Apply(undo);
            to.Add(operation);

            if (begun)
            {
                // Restarting after Apply makes the restored values the new baseline instead of
                // recording them as a fresh change.
                this.Begin();
            }
        }

        /// <summary>
        /// 型の記録対象プロパティを取得します。
        /// </summary>
        private static KeyValuePair<PropertyInfo, HierarchyAttribute>[] GetProperties(Type type)
        {
            // The cache is static and shared by all managers, so access is locked; each type's
            // property list is built once and then reused.
            lock (_propertyCache)
            {
                KeyValuePair<PropertyInfo, HierarchyAttribute>[] properties;
                if (!_propertyCache.TryGetValue(type, out properties))
                {
                    // Keeps public instance properties that can be read, take no index and carry a
                    // HierarchyAttribute (including an inherited one) whose StatusType is not
                    // Ignore.
                    properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                        .Select(p => new KeyValuePair<PropertyInfo, HierarchyAttribute>(p, (HierarchyAttribute)Attribute.GetCustomAttribute(p, typeof(HierarchyAttribute), true)))
                        .Where(x => x.Value != null && x.Value.StatusType != TargetType.Ignore)
                        .ToArray();
                    _propertyCache.Add(type, properties);
                }

                return properties;
            }
        }

        #endregion

        #region 内部クラス

        /// <summary>
        /// 参照で比べる比較子
        /// </summary>
        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            /// <summary>
            /// Compares by identity so that objects overriding Equals or GetHashCode are still told
            /// apart and each visited once.
            /// </summary>
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                // RuntimeHelpers.GetHashCode ignores any GetHashCode override, which matches the
                // reference test in Equals.
                return RuntimeHelpers.GetHashCode(obj);
            }
        }

        /// <summary>
        /// インスタンスとプロパティの組
        /// </summary>
        private struct Slot : IEquatable<Slot>
        {
            public Slot(object owner, PropertyInfo property)
            {
                this.Owner = owner;
                this.Property = property;
            }

            public object Owner { get; }

            public PropertyInfo Property { get; }

            public bool Equals(Slot other)
            {
                // Owner is matched by reference, so two distinct objects that are Equal still give
                // different slots.
                return ReferenceEquals(this.Owner, other.Owner) && this.Property == other.Property;
            }

            public override bool Equals(object obj)
            {
                return obj is Slot && this.Equals((Slot)obj);
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(this.Owner) ^ this.Property.GetHashCode();
            }
        }

        /// <summary>
        /// 記録された値
        /// </summary>
        private sealed class Entry
        {
            /// <summary>
            /// The value read at snapshot time; for a reference type this is the live object, so
            /// later changes inside it show up only through Items or through deeper slots.
            /// </summary>
            public object Value;

            /// <summary>
            /// 値がリストの場合の要素
            /// </summary>
            public object[] Items;

            public bool IsListOrder;
        }

        /// <summary>
        /// ある時点の記録対象の値
        /// </summary>
        private sealed class Snapshot
        {
            /// <summary>
            /// Slots in visiting order; Operation.Create walks this list, so Changes follow the
            /// order in which properties were reached.
            /// </summary>
            public readonly List<Slot> Order = new List<Slot>();

            public readonly Dictionary<Slot, Entry> Entries = new Dictionary<Slot, Entry>();

            public static Snapshot Take(object root)
            {
                var snapshot = new Snapshot();
                if (root != null)
                {
                    // One visited set per snapshot stops cycles, and an object reached by several
                    // paths is visited only once, through the first path.
                    snapshot.Visit(root, new HashSet<object>(ReferenceComparer.Instance));
                }

                return snapshot;
            }

            private void Visit(object owner, HashSet<object> visited)
            {
                if (!visited.Add(owner))
                {
                    return;
                }

                foreach (var pair in GetProperties(owner.GetType()))
                {
                    var value = pair.Key.GetValue(owner, null);
                    var entry = new Entry { Value = value, IsListOrder = pair.Value.IsListOrder };
                    // Copies the list elements into an array, so adding or removing items later
                    // shows up even when Value still holds the same list instance.
                    var list = value as IList;
                    if (list != null)
                    {
                        entry.Items = list.Cast<object>().ToArray();
                    }

                    var slot = new Slot(owner, pair.Key);
                    this.Order.Add(slot);
                    this.Entries[slot] = entry;

                    // Properties marked Stop are recorded but not walked into; null, string and
                    // value-type values have nothing to walk.
                    if (pair.Value.StatusType == TargetType.Stop || value == null || value is string || value.GetType().IsValueType)
                    {
                        continue;
                    }

                    // For a list, the walk goes into its reference-type items, never into the list
                    // object's own properties.
                    if (entry.Items != null)
                    {
                        foreach (var item in entry.Items)
                        {
                            if (item != null && !(item is string) && !item.GetType().IsValueType)
                            {
                                this.Visit(item, visited);
                            }
                        }
                    }
                    else
                    {
                        this.Visit(value, visited);
                    }
                }
            }
        }

        /// <summary>
        /// 1つのプロパティの変更
        /// </summary>
        private sealed class Change
        {
            public object Owner;

            public PropertyInfo Property;

            public Entry Before;

            public Entry After;

            public void Apply(Entry entry)
            {
                // GetSetMethod(true) also finds non-public setters; a property without a setter
                // can only have its list contents restored.
                var setter = this.Property.GetSetMethod(true);
                // Compares Before with After rather than with entry, so undo and redo make the
                // same decision.
                bool valueChanged = !Equals(this.Before.Value, this.After.Value);
                if (valueChanged && setter != null)
                {
                    setter.Invoke(this.Owner, new[] { entry.Value });
                }

                // 同じリストの中身が変わった場合は、リストの中身を戻す
                var list = entry.Value as IList;
                // When the property still holds the same list, restoring means refilling that
                // instance with the recorded items; when the reference changed, setting Value is
                // the whole restore.
                if (!valueChanged && list != null && entry.Items != null)
                {
                    list.Clear();
                    foreach (var item in entry.Items)
                    {
                        list.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 1回の操作（Begin から End までの変更）
        /// </summary>
        private sealed class Operation
        {
            public readonly List<Change> Changes = new List<Change>();

            /// <summary>
            /// Slots are taken from the after snapshot and looked up in the before snapshot, so
            /// only objects present at both times add changes; objects seen on one side only are
            /// skipped.
            /// </summary>
            public static Operation Create(Snapshot before, Snapshot after)
            {
                var operation = new Operation();
                foreach (var slot in after.Order)
                {
                    Entry beforeEntry;
                    if (!before.Entries.TryGetValue(slot, out beforeEntry))
                    {
                        continue;
                    }

                    var afterEntry = after.Entries[slot];
                    // A slot counts as changed when its value differs by Equals or when the same
                    // list now holds different items.
                    if (!Equals(beforeEntry.Value, afterEntry.Value) || !SameItems(beforeEntry, afterEntry))
                    {
                        operation.Changes.Add(new Change { Owner = slot.Owner, Property = slot.Property, Before = beforeEntry, After = afterEntry });
                    }
                }

                return operation.Changes.Count == 0 ? null : operation;
            }

            /// <summary>
            /// 変更を適用します。
            /// </summary>
            /// <param name="undo">元に戻す場合 true、やりなおす場合 false</param>
            public void Apply(bool undo)
            {
                if (undo)
                {
                    // Undo restores in the reverse of recording order; Redo reapplies in recording
                    // order.
                    for (int i = this.Changes.Count - 1; i >= 0; i--)
                    {
                        this.Changes[i].Apply(this.Changes[i].Before);
                    }
                }
                else
                {
                    foreach (var change in this.Changes)
                    {
                        change.Apply(change.After);
                    }
                }
            }

            private static bool SameItems(Entry before, Entry after)
            {
                if (before.Items == null || after.Items == null)
                {
                    // Both null means neither value was a list, so they match; exactly one null
                    // means a list appeared or disappeared.
                    return before.Items == after.Items;
                }

                if (before.Items.Length != after.Items.Length)
                {
                    return false;
                }

                if (before.IsListOrder)
                {
                    return before.Items.SequenceEqual(after.Items);
                }

                // 順序を記録しないリストは要素の有無だけを比べる
                var rest = after.Items.ToList();
                foreach (var item in before.Items)
                {
                    // Each before item consumes one equal after item, so duplicates must match in
                    // count: before [a, a, b] and after [a, b, b] fail at the second a.
                    int index = rest.FindIndex(x => Equals(x, item));
                    if (index < 0)
                    {
                        return false;
                    }

                    rest.RemoveAt(index);
                }

                return true;
            }
        }

        #endregion
    }
}
