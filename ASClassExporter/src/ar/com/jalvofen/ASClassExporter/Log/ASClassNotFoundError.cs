/*
 * Log record pairing a class path with a list of swfs; the given ArrayList reference is stored as
 * is.
 */
using System.Collections;

namespace ar.com.jalvofen.ASClassExporter.Log
{
    public class ASClassNotFoundError
    {
        public string classPath;
        public ArrayList  swfs;

        public ASClassNotFoundError( string classPath, ArrayList swfs)
        {
            this.swfs = swfs;
            this.classPath = classPath;
        }
    }
}
