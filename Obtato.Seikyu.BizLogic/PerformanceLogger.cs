/*
 * Times named code sections and writes the elapsed milliseconds, or the current managed memory
 * size, to a log4net logger at debug level. StartTime and EndTime pair up through a shared
 * stopwatch table keyed by name and guarded by a lock, so calls may come from different threads.
 * EndMemory does not use that table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using log4net;

namespace Obtato.Seikyu.BizLogic
{
    /// <summary>
    /// 処理時間の計測ログ。StartTime で計測を始め、同じ名前の EndTime で経過時間をログに書く。
    /// </summary>
    public static class PerformanceLogger
    {
        private static readonly ILog Log = LogManager.GetLogger("PerformanceLogger");

        private static readonly Dictionary<string, Stopwatch> Watches = new Dictionary<string, Stopwatch>();

        /// <summary>計測を開始する。同じ名前の計測中なら始めからやり直す。</summary>
        public static void StartTime(string name)
        {
            lock (Watches)
            {
                Watches[name] = Stopwatch.StartNew();
            }
        }

        /// <summary>計測を終了し、経過時間をログに書く。計測を開始していなければ何もしない。</summary>
        public static void EndTime(string name)
        {
            Stopwatch watch;
            lock (Watches)
            {
                if (!Watches.TryGetValue(name, out watch))
                {
                    return;
                }
                // Removing the entry means a second EndTime for the same name logs nothing until
                // StartTime is called again.
                Watches.Remove(name);
            }
            watch.Stop();
            Log.DebugFormat("{0}: {1} ms", name, watch.ElapsedMilliseconds);
        }

        /// <summary>計測の終わりに、その時点のメモリ使用量をログに書く。</summary>
        public static void EndMemory(string name)
        {
            // GC.GetTotalMemory(false) reads the current figure without forcing a collection.
            Log.DebugFormat("{0}: {1} bytes", name, GC.GetTotalMemory(false));
        }
    }
}
