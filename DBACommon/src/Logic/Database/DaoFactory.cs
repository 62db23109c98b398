/*
 * Supplies data access objects through their interfaces. Every call creates a new instance, so
 * callers share no state through the factory.
 */
namespace DBACommon.Logic.Database
{
    public class DaoFactory
    {
        public static ISessionDao GetSessionDao()
        {
            return new SessionDaoImpl();
        }

        public static ISettingsDao GetSettingsDao()
        {
            return new SettingsDaoImpl();
        }

        public static IRuntimeDao GetRuntimeDao()
        {
            return new RuntimeDaoImpl();
        }
    }
}
