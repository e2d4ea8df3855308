/*
 * StatusLog gathers records of one export run in separate ArrayLists: exported classes, swf
 * dependencies, examined swfs and class paths, and five kinds of errors. The Add methods only
 * record data. The one exception is AddClassNotFoundError, which reads the swf dependencies
 * recorded so far, so those must be added before the errors that refer to them. WriteLog turns
 * everything into a single XML document built by string concatenation, escaping each inserted
 * value. It then writes the document to a timestamped file and keeps its path in StrFileLog.
 * ErrorCount can be read at any time as a running total of the error entries.
 */
using System;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Security;

namespace ar.com.jalvofen.ASClassExporter.Log
{
    /// <summary>
    /// Keeps track of all the processing done and errors of the swf loader bot.
    /// </summary>
    public class StatusLog
    {
        /// <summary>
        /// Holds ExportedClass entries built by AddExportedClassItem, written in the order they
        /// were added.
        /// </summary>
        private ArrayList exportedClasses;
        /// <summary>
        /// Holds SwfObjectData references. AddClassNotFoundError searches them, and WriteLog writes
        /// each one with its compiled classes.
        /// </summary>
        private ArrayList swfDependencies;
        /// <summary>
        /// WriteLog casts every element to string, so any list handed to AddClassPathExaminedList
        /// must hold strings only.
        /// </summary>
        private ArrayList classPathsExamined;
        private ArrayList swfsExamined;

        /// <summary>
        /// Each error list holds a different entry type: ASClassNotFoundError, CreateDirError,
        /// CopyFileError, or plain strings for the two not-found lists.
        /// </summary>
        private ArrayList classesNotFoundError;
        private ArrayList createDirError;
        private ArrayList copyFileError;
        private ArrayList swfsNotFoundError;
        private ArrayList classPathNotFoundError;
        /// <summary>
        /// Stays null until WriteLog has built a file name.
        /// </summary>
        private string strFileLog;

        /// <summary>
        /// Every list starts empty, so WriteLog can write empty sections for a run that recorded
        /// nothing.
        /// </summary>
        public StatusLog()
        {
            exportedClasses = new ArrayList();
            swfDependencies = new ArrayList();
            classPathsExamined = new ArrayList();
            swfsExamined = new ArrayList();

            classesNotFoundError = new ArrayList();
            createDirError = new ArrayList();
            copyFileError = new ArrayList();
            classPathNotFoundError = new ArrayList();
            swfsNotFoundError = new ArrayList();
        }

        /// <summary>
        /// Returns null if WriteLog has not run yet, otherwise the path of the most recent log.
        /// </summary>
        public string StrFileLog
        {
            get { return strFileLog; }
        }

        public int ErrorCount
        {
            // Sum of the five error lists. Exported classes and examined items are not counted.
            get { return classesNotFoundError.Count + createDirError.Count + copyFileError.Count + classPathNotFoundError.Count + swfsNotFoundError.Count; }
        }

        /// <summary>
        /// The strings are stored unchanged. Escaping happens only when WriteLog writes them.
        /// </summary>
        public void AddExportedClassItem( string asPath, string srcFile, string destFile )
        {
            ExportedClass ec = new ExportedClass( asPath, srcFile, destFile );
            exportedClasses.Add(ec);
        }

        /// <summary>
        /// Only the reference is stored, so later changes to the object's CompiledClasses affect
        /// both later not-found lookups and the written log.
        /// </summary>
        public void AddSwfDependencyItem( SwfObjectData swfData )
        {
            swfDependencies.Add(swfData);
        }

        /// <summary>
        /// Replaces the list rather than appending to it. The caller's ArrayList is kept by
        /// reference, so later changes to it show up in the log.
        /// </summary>
        public void AddClassPathExaminedList( ArrayList classPath )
        {
            // Passing null here makes WriteLog throw NullReferenceException when it reaches the
            // classPathsExamined loop.
            classPathsExamined = classPath;
        }

        public void AddSwfExamined( string file )
        {
            swfsExamined.Add(file);
        }

        /// <summary>
        /// Links the missing class to every swf already recorded by AddSwfDependencyItem that
        /// compiles it. Swfs added later are not linked, so dependencies must be recorded first.
        /// </summary>
        public void AddClassNotFoundError( string classPath )
        {
            // If no recorded swf lists the class, this stays empty and the log shows an empty
            // dependentSwfs element.
            ArrayList relevantSwfs = new ArrayList();
            for (int i = 0; i < swfDependencies.Count; i++)
            {
                SwfObjectData swfData = (SwfObjectData) swfDependencies[i];
                if ( swfData.CompiledClasses.Contains(classPath) )
                {
                    relevantSwfs.Add( swfData.File );
                }
            }
            // Nothing is deduplicated, so reporting the same class twice gives two entries and
            // adds two to ErrorCount.
            classesNotFoundError.Add( new ASClassNotFoundError(classPath, relevantSwfs) );
        }

        public void AddSwfNotFoundError( string file )
        {
            // Duplicates are kept here as well, and each one counts toward ErrorCount.
            swfsNotFoundError.Add( file );
        }

        public void AddClassPathNotFoundError( string cp )
        {
            classPathNotFoundError.Add( cp );
        }

        public void AddCopyFileError( string file, string error )
        {
            // The error text is kept as given, for example an exception message, and escaped only
            // on output.
            copyFileError.Add( new CopyFileError(file, error) );
        }

        public void AddCreateDirError( string file, string error )
        {
            createDirError.Add( new CreateDirError(file, error) );
        }

        public void WriteLog()
        {
            // A single clock reading supplies both the file name and the date attribute, so the
            // two describe the same moment.
            DateTime dt = DateTime.Now;
            // Fields are not zero-padded, e.g. 9:05:03 becomes "9.5.3". Two logs written within
            // the same second get the same name.
            string dateStr = dt.Year + "." + dt.Month + "." + dt.Day + "-" + dt.Hour + "." + dt.Minute + "." + dt.Second;
            StringBuilder sb = new StringBuilder();
            string tab = "\t";
            string enter = "\r\n";

            // The declared utf-8 encoding matches what StreamWriter uses when no encoding is
            // given.
            sb.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>" + enter);
            // The date attribute uses DateTime.ToString in the current culture, unlike the file
            // name.
            sb.Append("<log date=\"" + dt.ToString() + "\">" + enter);
            sb.Append(tab + "<exportedClasses>" + enter);
            for (int i = 0; i < exportedClasses.Count; i++)
            {
                ExportedClass cls = (ExportedClass)exportedClasses[i];
                // SecurityElement.Escape replaces <, >, &, " and ' with entities, so a path
                // holding any of them cannot break the attribute or element.
                sb.Append(tab + tab + "<class path=\"" + SecurityElement.Escape(cls.asPath) + "\">" + enter);
                sb.Append(tab + tab + tab + "<sourceFile>" + SecurityElement.Escape(cls.srcFile) + "</sourceFile>" + enter);
                sb.Append(tab + tab + tab + "<destFile>" + SecurityElement.Escape(cls.destFile) + "</destFile>" + enter);
                sb.Append(tab + tab + "</class>" + enter);
            }
            sb.Append(tab + "</exportedClasses>" + enter);
            sb.Append(tab + "<swfDependencies>" + enter);
            for (int j = 0; j < swfDependencies.Count; j++)
            {
                SwfObjectData swf = (SwfObjectData)swfDependencies[j];
                sb.Append(tab + tab + "<swf file=\"" + SecurityElement.Escape(swf.File) + "\">" + enter);
                for (int k = 0; k < swf.CompiledClasses.Count; k++)
                {
                    // Convert.ToString turns each compiled-class entry into text before it is
                    // escaped.
                    sb.Append(tab + tab + tab + "<class path=\"" + SecurityElement.Escape(Convert.ToString(swf.CompiledClasses[k])) + "\" />" + enter);
                }
                sb.Append(tab + tab + "</swf>" + enter);
            }
            sb.Append(tab + "</swfDependencies>" + enter);
            sb.Append(tab + "<statusInfo>" + enter);
            sb.Append(tab + tab + "<swfsExamined>" + enter);
            for (int j = 0; j < swfsExamined.Count; j++)
            {
                sb.Append(tab + tab + tab + "<swf file=\"" + SecurityElement.Escape((string)swfsExamined[j]) + "\" />" + enter);
            }
            sb.Append(tab + tab + "</swfsExamined>" + enter);

            sb.Append(tab + tab + "<classPathsExamined>" + enter);
            for (int i = 0; i < classPathsExamined.Count; i++)
            {
                // A non-string element in the shared class path list throws InvalidCastException
                // here, before any file is written.
                sb.Append(tab + tab + tab + "<class path=\"" + SecurityElement.Escape((string)classPathsExamined[i]) + "\" />" + enter);
            }
            sb.Append(tab + tab + "</classPathsExamined>" + enter);

            // Errors are grouped by kind, not listed in the order they were recorded.
            sb.Append(tab + tab + "<errors>" + enter);
            for (int i = 0; i < swfsNotFoundError.Count; i++)
            {
                sb.Append(tab + tab + tab + "<swfNotFoundError file=\"" + SecurityElement.Escape((string) swfsNotFoundError[i]) + "\" />" + enter);
            }
            for (int i = 0; i < classPathNotFoundError.Count; i++)
            {
                sb.Append(tab + tab + tab + "<classPathNotFoundError path=\"" + SecurityElement.Escape((string)classPathNotFoundError[i]) + "\" />" + enter);
            }
            for (int i = 0; i < classesNotFoundError.Count; i++)
            {
                // The dependent swfs are the ones recorded at the moment the error was added, not
                // at the moment the log is written.
                ASClassNotFoundError cnfEx = (ASClassNotFoundError) classesNotFoundError[i];
                sb.Append(tab + tab + tab + "<classNotFound path=\"" + SecurityElement.Escape(cnfEx.classPath) + "\">" + enter);

                sb.Append(tab + tab + tab + tab + "<dependentSwfs>" + enter);
                for (int j = 0; j < cnfEx.swfs.Count; j++)
                {
                    sb.Append(tab + tab + tab + tab + tab + "<swf file=\"" + SecurityElement.Escape((string)cnfEx.swfs[j]) + "\" />" + enter);
                }
                sb.Append(tab + tab + tab + tab + "</dependentSwfs>" + enter);

                sb.Append(tab + tab + tab + "</classNotFound>" + enter);
            }
            for (int i = 0; i < copyFileError.Count; i++)
            {
                CopyFileError cfEx = (CopyFileError) copyFileError[i];
                sb.Append(tab + tab + tab + "<copyFileError>" + enter);
                sb.Append(tab + tab + tab + tab + "<target>" + SecurityElement.Escape(cfEx.target) + "</target>" + enter);
                sb.Append(tab + tab + tab + tab + "<exception>" + SecurityElement.Escape(cfEx.exception) + "</exception>" + enter);
                sb.Append(tab + tab + tab + "</copyFileError>" + enter);
            }
            for (int i = 0; i < createDirError.Count; i++)
            {
                CreateDirError cdEx = (CreateDirError) createDirError[i];
                sb.Append(tab + tab + tab + "<createDirError>" + enter);
                sb.Append(tab + tab + tab + tab + "<target>" + SecurityElement.Escape(cdEx.target) + "</target>" + enter);
                sb.Append(tab + tab + tab + tab + "<exception>" + SecurityElement.Escape(cdEx.exception) + "</exception>" + enter);
                sb.Append(tab + tab + tab + "</createDirError>" + enter);
            }
            sb.Append(tab + tab + "</errors>" + enter);
            sb.Append(tab + "</statusInfo>"  + enter);
            
            sb.Append("</log>" + enter);
            // The logs folder under the application directory must already exist, because
            // StreamWriter does not create directories. strFileLog is set before the file is
            // opened.
            strFileLog = Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "logs" + System.IO.Path.DirectorySeparatorChar + "log." + dateStr + ".xml";
            // false overwrites any existing file with the same name.
            StreamWriter writer = new StreamWriter( strFileLog, false );
            // Only Write is protected. If the StreamWriter constructor fails, for example because
            // the logs folder is missing or the file is locked, the exception leaves WriteLog with
            // strFileLog already set.
            try
            {
                // Any exception from Write is swallowed by the empty catch, so WriteLog returns
                // normally even if the file ends up empty or partial.
                writer.Write(sb);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Flush and Close run even when Write fails, which releases the file handle.
                writer.Flush();
                // Closing also disposes the writer, so the log file is released once WriteLog
                // returns.
                writer.Close();
            }
       }
    }
}
