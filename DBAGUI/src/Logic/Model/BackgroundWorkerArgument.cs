/*
 * Bundles a background worker action with the session information it applies to.
 */
using System;

namespace DBAGUI.Logic.Model
{
    class BackgroundWorkerArgument
    {
        public BackgroundWorkerAction Action { get; set; }
        public SessionInfo SessionInfo { get; set; }
    }
}
