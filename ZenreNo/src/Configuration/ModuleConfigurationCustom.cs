using System;

namespace ZenreNo.Configuration
{
    /// <summary>
    /// Description résumée de ModuleConfigurationCustom.
    /// </summary>
    [Serializable()]
    public class ModuleConfigurationCustom : ModuleConfiguration
    {
        #region cache dependency stuff

        /// <summary>
        /// Update a user custom module setting
        /// </summary>
        /// <param name="moduleID"></param>
        /// <param name="userID"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <param name="group"></param>
        public static void UpdateCustomModuleSetting(int moduleID, Guid userID, string key, string value, int group)
        {
            // Writes one per-user setting for a module; arguments are passed straight to the
            // database layer without checks.
            ModulesDB mDB = new ModulesDB();
            mDB.UpdateUserModuleSetting(moduleID, userID, key, value, group);
        }
        #endregion
    }
}
