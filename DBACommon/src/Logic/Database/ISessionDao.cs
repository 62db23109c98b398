/*
 * Declares storage operations for SessionData records: list all or reconnected sessions, look one
 * up by IP address, and add, delete or update one.
 */
using System.Collections.Generic;
using DBACommon.Logic.Model;

namespace DBACommon.Logic.Database
{
    public interface ISessionDao
    {
        List<SessionData> GetAllSessions();

        List<SessionData> GetReconnectedSessions();

        SessionData GetSessionByIp(string ipAddress);

        void AddSession(SessionData session);

        void DeleteSession(SessionData session);

        void UpdateSession(SessionData session);
    }
}
