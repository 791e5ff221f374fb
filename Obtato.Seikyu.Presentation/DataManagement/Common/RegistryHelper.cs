/*
 * Adds a registry read that falls back to the key's default value and logs when no value is found.
 */
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    public static class RegistryHelper
    {
        public static bool TryReadStringEx(this IRegistoryService reg, RegistoryKey key, out string val)
        {
            var retbool = reg.TryReadString(key, out val);
            // A null result always yields false, even if TryReadString returned true, and val
            // becomes the key's default when that default is a string.
            if (val == null)
            {
                val = key.Default as string;
                var logger = Obtato.Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<ILogger>();
                logger.Info("レジストリが読み込めませんでした。");
                return false;
            }
            return retbool;
        }

    }
}
