/*
 * WCF contract for starting and stopping a live session and for reading the runtime status of each
 * session as a dictionary keyed by SessionData.
 */
using System.Collections.Generic;
using System.ServiceModel;
using DBACommon.Logic.Model;

namespace DBACommon.Logic.WCF
{
    [ServiceContract]
    public interface IDbaService
    {
        [OperationContract]
        bool StartLiveSession(SessionData sessionData);

        [OperationContract]
        bool StopLiveSession(SessionData sessionData);

        [OperationContract]
        IDictionary<SessionData, SessionRuntimeData> GetSessionsStatus();
    }
}
