/*
 * Callback FileTransferSession makes from its worker thread when a transfer finishes, whether or
 * not it succeeded.
 */
namespace DBAService.Logic.FileTransfer
{
    internal interface IFtpEventListener
    {
        void OnFtpComplete(FileTransferSession session);
    }
}
