/*
 * Contract for persisting one received data packet for a session.
 */
using DBACommon.Logic.Packet;
using DBACommon.Logic.Model;

namespace DBAService.Logic.Data
{
    internal interface IDataWriter
    {
        void WriteData(SessionData sessionData, DBADataPacket packet);
    }
}
