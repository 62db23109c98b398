/*
 * Wire values for the kind of data a session carries and for the kind of packet being sent.
 */
namespace DBACommon.Logic.Data.Packet
{
    public enum DataType : ushort
    {
        None = 0,
        Trf = 1,
        Cdr = 2,
        Stn = 4,
        /// <summary>
        /// All is 7, the bitwise union of Trf (1), Cdr (2) and Stn (4).
        /// </summary>
        All = Trf | Cdr | Stn
    };

    public enum PacketType : ushort
    {
        Data = 0,
        Config = 1,
        Ping = 2,
        DataAck = 3,
        PingAck = 4,
        ConfigAck = 5
    };
}
