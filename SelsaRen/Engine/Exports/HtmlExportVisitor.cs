/*
 * Produces an HTML export by letting the XML export base write to a temporary file named after the
 * target plus ".tmp.xml", then turning that file into HTML through an XSL stylesheet on Close. The
 * stylesheet is read from beside the executing assembly, gets the CSS text and product name
 * spliced in, and is saved as a dated temp copy before compiling. Close must run after all
 * operations are written, since it closes the base writer first and deletes the temporary XML
 * afterwards.
 */
using System;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using SelsaRen.Common.Logging;

namespace SelsaRen.Engine.Exports
{
    public class HtmlExportVisitor : XmlExportVisitor
    {
        public HtmlExportVisitor(string fileName, bool isServerUnderEvaluation, string productName, ExportVisitorColumns includedColumns)
            : base(fileName + TEMPORARY_XML_FILE_EXTENSION, isServerUnderEvaluation, productName, includedColumns)
        {
            // The requested name is kept for the HTML output; the base only sees the temporary XML
            // name.
            m_htmlFileName = fileName;
        }

        #region Members
        // Private readonly
        private readonly string m_xslPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "converter.xsl");

        // Private constants
        private const string VERBOSE_HTML_TRANSFORM = "Converting exported data to HTML...";
        private const string TEMPORARY_XML_FILE_EXTENSION = ".tmp.xml";

        // Private data members
        private string m_cssFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "styles.css");
        private string m_htmlFileName;

        #endregion
        #region Public helper methods

        /// <summary>
        /// Copies the file line by line into a new file whose name adds a fresh GUID, escaping
        /// every ampersand as "&amp;amp;" so the transform can parse it; the caller deletes the
        /// copy.
        /// </summary>
        private string FixXmlFile(string fileName)
        {
            string newFileName = String.Format("{0}.{1}", fileName, Guid.NewGuid());

            string line = null;

            using (TextReader tr = File.OpenText(fileName))
            {
                using (StreamWriter sw = StreamWriterCreator.Create(newFileName, false, Encoding.Unicode))
                {
                    while ((line = tr.ReadLine()) != null)
                    {
                        line = line.Replace("&", "&amp;");
                        sw.WriteLine(line);
                    }
                }
            }

            return newFileName;
        }
        #endregion

        #region Override methods

        public override void Close()
        {
            SelsaRen.Log.Engine.UserInterfaceObject?.StartingJob(SelsaRen.Log.EngineJob.LOGHTMLEXPORT, 1);
                // NOTE: Close the base's file.
            base.Close();
            SelsaRen.Log.Engine.ReleaseMemory();
            XslCompiledTransform xslCompiler = new XslCompiledTransform();
            var temporaryFilesDir = Path.Combine(Path.GetTempPath(), "SelsaRenLog");
            if (!Directory.Exists(temporaryFilesDir))
            {
                Directory.CreateDirectory(temporaryFilesDir);
            }
            // The timestamp goes down to the second, so two Close calls in the same second share
            // one stylesheet path.
            var tempXslFilePath = Path.Combine(temporaryFilesDir, String.Format("Converter{0}.xsl", DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)));
            string fixedFileName = string.Empty;
            try
            {
                Logger.Info(VERBOSE_HTML_TRANSFORM);
                var xslContent = File.ReadAllText(m_xslPath);
                string actualCssFile = File.ReadAllText(m_cssFile);
                // Placeholders are replaced as plain text: CSS_FILE becomes the whole stylesheet
                // contents, and APPLICATION_NAME becomes the product name held by the base.
                xslContent = xslContent.Replace("CSS_FILE", actualCssFile);
                xslContent = xslContent.Replace("APPLICATION_NAME", m_productName);
                File.WriteAllText(tempXslFilePath, xslContent, Encoding.Unicode);
                xslCompiler.Load(tempXslFilePath);
                using (StreamWriter sw = StreamWriterCreator.Create(m_htmlFileName, false, Encoding.Unicode))
                using (XmlWriter htmlWriter = XmlWriter.Create(sw))
                {
                    // The escaped copy of the base's XML output is transformed, not the file
                    // itself.
                    fixedFileName = FixXmlFile(FileName);
                    xslCompiler.Transform(fixedFileName, htmlWriter);
                }
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                throw;
            }
            finally
            {
                // fixedFileName stays empty if a failure happens before the copy exists, so only a
                // copy that was created is deleted.
                if (!string.IsNullOrEmpty(fixedFileName))
                {
                    File.Delete(fixedFileName);
                }

                File.Delete(FileName);
                File.Delete(tempXslFilePath);

                xslCompiler.TemporaryFiles.Delete();
                SelsaRen.Log.Engine.UserInterfaceObject?.FinishedJob(SelsaRen.Log.EngineJob.LOGHTMLEXPORT);
            }
        }
        #endregion

        #region Properties

        public string CssFile
        {
            get { return m_cssFile; }
            set { m_cssFile = value; }
        }
        #endregion
    }
}
