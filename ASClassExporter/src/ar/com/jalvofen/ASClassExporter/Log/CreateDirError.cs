/*
 * Log record of the same shape as CopyFileError: file goes to target and error to exception.
 */
namespace ar.com.jalvofen.ASClassExporter.Log
{
    public class CreateDirError
    {
        public string target;
        public string exception;

        public CreateDirError( string file, string error )
        {
            this.target = file;
            this.exception = error;
        }
    }
}
