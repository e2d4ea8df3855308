/*
 * Log record for one exported class, holding its ActionScript path plus the source and destination
 * file paths exactly as given.
 */
namespace ar.com.jalvofen.ASClassExporter.Log
{
    public class ExportedClass
    {
        public string asPath;
        public string srcFile;
        public string destFile;

        public ExportedClass( string asPath, string srcFile, string destFile )
        {
            this.asPath = asPath;
            this.srcFile = srcFile;
            this.destFile = destFile;
        }
    }
}
