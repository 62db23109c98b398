/*
 * Pairs the service action that ran with whether it succeeded and the message to show if it did
 * not; ToString formats all three for logging.
 */
namespace DBAGUI.Logic.Model
{
    public enum BackgroundWorkerAction
    {
        StartSession,  
        StopSession, 
        GetStatusOfSessions
    }

    public class BackgroundWorkerResult
    {
        public BackgroundWorkerAction Action
        {
            get;
            set;
        }

        public bool Success
        {
            get;
            set;
        }

        public string ErrorText
        {
            get;
            set;
        }
        
        public override string ToString()
        {
            return string.Format("action: {0}, status: {1}, error: {2}", Action, Success, ErrorText);
        }
    }
}
