/*
 * Carries one swf's extraction result: on success classesList holds the found names and error is
 * null; on failure classesList is null and error holds the message.
 */
using System;
using System.Collections;

namespace ar.com.jalvofen.ASClassExporter.Events
{
    public class ClassExtractedEventArgs : EventArgs
    {
        public string file;
        public ArrayList classesList;
        public string error;
        
        public ClassExtractedEventArgs( string file, ArrayList classesList, string error )
        {
            this.file = file;
            this.classesList = classesList;
            this.error = error;
        }
    }
}
