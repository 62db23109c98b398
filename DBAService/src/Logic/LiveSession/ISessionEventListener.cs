/*
 * Callbacks a DbaSession makes from its session thread on state changes and when it ends.
 */
namespace DBAService.Logic.LiveSession
{
    internal interface ISessionEventListener
    {
        void OnSessionEnd(DbaSession session);

        void OnConnectionStateChange(DbaSession session);
    }
}
