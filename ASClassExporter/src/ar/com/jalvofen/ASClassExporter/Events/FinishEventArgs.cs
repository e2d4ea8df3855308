/*
 * Status event arguments that also carry a log file path, given as lf.
 */
namespace ar.com.jalvofen.ASClassExporter.Events
{
    public class FinishEventArgs : StatusEventArgs
    {
        public string logFile;
        
        public FinishEventArgs(string s, string lf) : base(s)
        {
            logFile = lf;
        }
    }
}
