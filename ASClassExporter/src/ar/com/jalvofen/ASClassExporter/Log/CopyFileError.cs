/*
 * Log record of a failed copy: the constructor stores file as target and error as exception.
 */
namespace ar.com.jalvofen.ASClassExporter.Log
{
    public class CopyFileError
    {
        public string target;
        public string exception;

        public CopyFileError( string file, string error )
        {
            this.target = file;
            this.exception = error;
        }
    }
}
