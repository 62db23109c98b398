/*
 * Declares per-session runtime storage keyed by IP address string. File names, dates and times all
 * pass as plain strings, so their format is set by implementations and callers, not by this
 * contract.
 */
namespace DBACommon.Logic.Database
{
    public interface IRuntimeDao
    {
        string GetUncollectedFileName(string ipAddress);

        void SetUncollectedFileName(string ipAddress, string uncollectedFileName);

        void DeleteRuntimeData(string ipAddress);

        string GetLastSessionEndDate(string ipAddress);

        void SetLastSessionEndDate(string ipAddress, string lastSessionEndDate);

        string GetLastReceivedCdrTime(string ipAddress);

        void SetLastReceivedCdrTime(string ipAddress, string lastReceivedCdrTime);

        string GetLastReceivedTrfTime(string ipAddress);

        void SetLastReceivedTrfTime(string ipAddress, string lastReceivedTrfTime);
    }
}
