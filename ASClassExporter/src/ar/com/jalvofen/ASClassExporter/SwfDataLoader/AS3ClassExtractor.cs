/*
 * Copies an swf into a temp folder under dumpFolder, runs an external executable on that copy in
 * the background, and, when the process exits, reads the ".il" text file it leaves beside the copy
 * to collect class and interface names. ExtractClasses only starts the work and returns; results
 * arrive later through OnExtract or OnError, raised from the process's Exited handler. One Process
 * object and the per-run path fields are shared by all calls, so a new ExtractClasses call should
 * not start before the previous run has dispatched.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections;
using System.Diagnostics;
using ar.com.jalvofen.ASClassExporter.Events;

namespace ar.com.jalvofen.ASClassExporter.SwfDataLoader
{
    /// <summary>
    /// Decompiles an swf and parses it to obtain all the class definitions.
    /// </summary>
    public class AS3ClassExtractor
    {
        public delegate void ClassExtractorEventHandler(object sender, ClassExtractedEventArgs e);
        /// <summary>
        /// Both events carry the original swf path; OnExtract fills classesList, OnError fills
        /// error, and each leaves the other null.
        /// </summary>
        public event ClassExtractorEventHandler OnExtract;
        public event ClassExtractorEventHandler OnError;

        private string decompExe;
        private string dumpFolder;
        private string tmpSwf;
        private string swfFile;
        private string decompiledFile;
        private Process externalProc;

        private void dispatchOnExtract( string file, ArrayList classes )
        {
            if (OnExtract != null) OnExtract( this, new ClassExtractedEventArgs(file, classes,null) );
        }

        private void dispatchOnError(string file, string error)
        {
            if (OnError != null) OnError(this, new ClassExtractedEventArgs(file, null, error));
        }

        public AS3ClassExtractor( string dumpFolder, string exeFile )
        {
            this.dumpFolder = dumpFolder;
            // The executable must sit directly inside dumpFolder; for example dumpFolder "d" and
            // exeFile "x.exe" give "d\x.exe" on Windows.
            this.decompExe = dumpFolder + System.IO.Path.DirectorySeparatorChar + exeFile;
            this.externalProc = new Process();
            // Without this, Exited never fires and no result is ever dispatched.
            externalProc.EnableRaisingEvents = true;
            externalProc.Exited += new EventHandler(externalProc_Exited);
        }

        public void ExtractClasses( string file )
        {
            swfFile = file;
            // The copy keeps only the swf's file name, so two swfs with the same name from
            // different folders map to the same temp path.
            tmpSwf = dumpFolder + System.IO.Path.DirectorySeparatorChar + "temp" + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(swfFile);

            try
            {
                // Overwrites any earlier copy; a missing temp folder or a failed copy is reported
                // through OnError by the outer catch.
                File.Copy(file, this.tmpSwf, true);
                // The tool is expected to write its output beside the copy with ".il" appended, so
                // "a.swf" gives "a.swf.il".
                this.decompiledFile = this.tmpSwf + ".il";

                try
                {
                    // Quoting keeps a path containing spaces as a single argument.
                    externalProc.StartInfo = new System.Diagnostics.ProcessStartInfo( decompExe, "\"" + tmpSwf + "\"" );
                    externalProc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // Start returns at once; parsing happens later in ProcessFile, which Process
                    // may raise on another thread.
                    externalProc.Start();
               }
               catch (Exception e)
               {
                   // No process will exit to clean up, so the copy is removed here.
                   this.DeleteTempFiles( tmpSwf, "" );
                   dispatchOnError(swfFile, "error iniciando decompiler para procesar " + tmpSwf + " :: " + e.ToString());
               }
            }
            catch (Exception ex)
            {
                dispatchOnError(swfFile, "error copiando swf para procesar de " + swfFile + " a " + tmpSwf + " :: " + ex.ToString()); 
            }
        }

        /// <summary>
        /// Fires on every exit, including a failing tool; a missing ".il" file then lands in
        /// ProcessFile's catch.
        /// </summary>
        private void externalProc_Exited(object sender, EventArgs e)
        {
            this.ProcessFile();
        }

        private void ProcessFile()
        {
            // Dispatching starts the next swf, whose temp files may have these same names, so this
            // run's files are kept here and deleted before it hands on.
            string swf = this.tmpSwf, decomp = this.decompiledFile;
            try
            {
                ArrayList classes = new ArrayList();
                StreamReader reader = System.IO.File.OpenText( this.decompiledFile );
                string strDecomp = reader.ReadToEnd();
                // After a newline, tab or space, takes the keyword and then characters up to the
                // next space or question mark; "\nclass a::B extends" matches "\nclass a::B".
                Regex exp = new Regex("(\n|\r|\t| )(class|interface) *([^? ])*");
                foreach (Match match in exp.Matches(strDecomp))
                {
                    string strClassDef = match.Value;
                    Regex mainTimelineExp = new Regex("(MainTimeline)");
                    // Removing the keyword and Trim leave "a::B", which the "::" replacement turns
                    // into "a.B".
                    strClassDef = strClassDef.Replace("class ", "");
                    strClassDef = strClassDef.Replace("interface ", "");
                    strClassDef = strClassDef.Trim();
                    strClassDef = strClassDef.Replace("::", ".");
                    // Names containing MainTimeline are left out of the list.
                    if (!mainTimelineExp.IsMatch(strClassDef))
                    {
                        classes.Add(strClassDef);
                    }
                }
                reader.Close();
                this.DeleteTempFiles(swf, decomp);
                this.dispatchOnExtract( this.swfFile, classes );
            }
            catch (Exception e)
            {
                // Any failure, such as a missing ".il" file, still cleans up and is reported
                // through OnError instead of escaping the Exited callback.
                this.DeleteTempFiles(swf, decomp);
                this.dispatchOnError(this.swfFile, "error analizando " + this.decompiledFile + " :: " + e.ToString());
            }
        }

        /// <summary>
        /// Each file is deleted only when present, so a run that produced no output still removes
        /// its copy.
        /// </summary>
        private void DeleteTempFiles( string swf, string decomp )
        {
            if (File.Exists(swf)) File.Delete(swf);
            if (File.Exists(decomp)) File.Delete(decomp);
        }
    }
}
