/*
 * Supplies the process's command-line arguments behind IEnvironmentManager, so callers can be
 * given other arguments through the interface.
 */
using System;
using Obtato.Common.Core;

// Mock化範囲：Environment

namespace Obtato.Seikyu.BizLogic.ElvevioEnvironment {
    [CoverageExclusive("外部環境との依存関係が強いため")]
    public class EnvironmentManager : IEnvironmentManager {
        public string[] GetCommandLineArgs() {
            return Environment.GetCommandLineArgs();
        }
    }
}
