/*
 * Reads the data-relation user ID and password through the registry service registered under the
 * name "DBS" in the Unity container. When resolving or reading throws, each method returns that
 * key's Default instead.
 */
using Unity;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;

namespace Obtato.Seikyu.BizLogic.ElvevioEnvironment {
    public static class DBSRegistryUtility {
        public static string GetObtatoUserID() {
            try {
                IUnityContainer container = UnitySingleton.Instance.Container;
                IRegistoryService registryService = container.Resolve<IRegistoryService>("DBS");
                return registryService.ReadString(RegistoryKey.DataRelationObtatoUserId);
            } catch {
                return RegistoryKey.DataRelationObtatoUserId.Default;
            }
        }

        public static byte[] GetDBSPassword() {
            try {
                IUnityContainer container = UnitySingleton.Instance.Container;
                IRegistoryService registryService = container.Resolve<IRegistoryService>("DBS");
                byte[] data = registryService.ReadBinary(RegistoryKey.DataRelationDBSPassword);
                // A successful read that yields null becomes an empty array, so callers get a
                // non-null value; the key's Default is used only when an exception occurs.
                return (data == null) ? new byte[] { } : data;
            } catch {
                return RegistoryKey.DataRelationDBSPassword.Default;
            }
        }
    }
}
