/*
 * Declares access to named string settings, read singly or all together as a dictionary.
 */
using System.Collections.Generic;

namespace DBACommon.Logic.Database
{
    public interface ISettingsDao
    {
        IDictionary<string, string> GetAllSettings();
        string GetSettingByName(string settingName);

        void SetSettingByName(string settingName, string settingValue);
    }
}
