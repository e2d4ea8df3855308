/*
 * Event arguments holding one status string, set once by the constructor.
 */
using System;

namespace ar.com.jalvofen.ASClassExporter.Events
{
    public class StatusEventArgs : EventArgs
    {
        public string status;

        public StatusEventArgs( string s )
        {
            status = s;
        }
    }
}
