/*
 * Exit codes Main returns: 0 for success, 1 for any failure.
 */
namespace DbaCli.Logic
{
    public enum ExitCode
    {
        Success = 0,
        Error = 1,
    }
}
