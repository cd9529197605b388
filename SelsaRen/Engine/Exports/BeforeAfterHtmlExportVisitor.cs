using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Xsl;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// This visitor implements converting exported data to HTML
    /// </summary>
    public class BeforeAfterHtmlExportVisitor : BeforeAfterXmlExportVisitor
    {
        #region Protected Constants

        /// <summary>
        /// Progres message when converting XML to HTML
        /// </summary>
        private const string VERBOSE_HTML_TRANSFORM = "Converting exported data to HTML...";

        /// <summary>
        /// Temporary XML file extension
        /// </summary>
        private const string TEMPORARY_XML_FILE_EXTENSION = ".tmp.xml";

        #endregion
        #region Protected Fields

        /// <summary>
        /// Holds the file name for the target HTML file
        /// </summary>
        private string m_htmlFileName;

        /// <summary>
        /// Holds the name of the path where the xsl(formatting) file is located
        /// </summary>
        private readonly string m_xslPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
	        "\\converterBeforeAfter.xsl";

        /// <summary>
        /// Local Css file name
        /// </summary>
        private string m_cssFile = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) +
                                  "\\styles.css";

        #endregion Protected Fields

        #region Constructor

        /// <summary>
        /// The base class writes its XML to the given name plus ".tmp.xml", so "report.html" gives
        /// "report.html.tmp.xml". The HTML itself is written to the given name in Close.
        /// </summary>
        public BeforeAfterHtmlExportVisitor(string fileName, bool isServerUnderEvaluation, string productName,
            ExportVisitorColumns includedColumns)
            : base(fileName + TEMPORARY_XML_FILE_EXTENSION, isServerUnderEvaluation, productName, includedColumns) =>
            m_htmlFileName = fileName;

        #endregion

        #region Public Properties
        /// <summary>
        /// Local Css file name
        /// </summary>
        public string CssFile
        {
            get { return m_cssFile; }
            // This is read only in Close, so a new value must be set before Close runs.
            set { m_cssFile = value; }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Writes a copy of the XML file with every '&amp;' replaced by '&amp;amp;'
        /// </summary>
        /// <param name="fileName">Path to XML (temporary) file that should be treated</param>
        /// <returns>Path to treated file with '&amp;' instead of &amp;</returns>
        private string FixXmlFile(string fileName)
        {
            //we must replace the character '&' with the string '&amp;'
            var newFileName = $"{fileName}.{Guid.NewGuid()}";
            // The copy gets a GUID suffix, for example "report.html.tmp.xml.<guid>", so it is a
            // separate file from its input. The caller deletes it.
            string line;
            using (var reader = File.OpenText(fileName))
            {
                using (var writer = StreamWriterCreator.Create(newFileName, false, System.Text.Encoding.Unicode))
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        // WriteLine ends every line with the writer's newline, so line endings in
                        // the copy are normalised and a final newline is always present.
                        line = line.Replace("&", "&amp;");
                        writer.WriteLine(line);
                    }
                }
            }
            return newFileName;
        }

        #endregion Private Methods

        #region Public Methods

        /// <summary>
        /// Coverts the produced XML file to a HTML file
        /// </summary>
        public override void Close()
        {
            //The HTML transform can take more than a second so it must be reportable
            Engine.UserInterfaceObject?.StartingJob(EngineJob.HtmlTransform, 1);

            // The base Close must run first so the XML file is complete and closed before
            // FixXmlFile reads it.
            base.Close();
            Engine.ReleaseMemory();
       
            var xslt = new XslCompiledTransform();

            //create the log folder in the temp folder
            var logFileDirectoryPath = Path.Combine(Path.GetTempPath(), "SelsaRenLog");
            if (!Directory.Exists(logFileDirectoryPath))
                Directory.CreateDirectory(logFileDirectoryPath);

            //create a copy of the xsl file in temp folder(it may be write protected)
            var xsltFilePath =
                Path.Combine(logFileDirectoryPath,
                    $"ConverterBeforeAfter{DateTime.Now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)}.xsl");
            //set temporary file that make update on
            string fixedFileName = string.Empty;
            try
            {
                Common.Logging.Logger.Info(VERBOSE_HTML_TRANSFORM);

                // The style sheet's CSS_FILE and APPLICATION_NAME placeholders are replaced as
                // plain text, so the CSS is inlined into the style sheet rather than referenced.
                var xslFileText = File.ReadAllText(m_xslPath);
                var cssText = File.ReadAllText(m_cssFile);
                xslFileText = xslFileText.Replace("CSS_FILE", cssText);
                xslFileText = xslFileText.Replace("APPLICATION_NAME", m_productName);

                // Unicode here is UTF-16 with a byte-order mark, which lets Load detect the
                // encoding.
                File.WriteAllText(xsltFilePath, xslFileText, System.Text.Encoding.Unicode);
                xslt.Load(xsltFilePath);

                // The XmlWriter is closed before the stream writer beneath it, so its buffered
                // output reaches the file first; both are closed when the transform fails too.
                using (var fileWriter = StreamWriterCreator.Create(m_htmlFileName, false, System.Text.Encoding.Unicode))
                using (var writer = XmlWriter.Create(fileWriter))
                {
                    fixedFileName = FixXmlFile(FileName);

                    xslt.Transform(fixedFileName, writer);
                }
            }
            catch (Exception ex)
            {
                Common.Logging.Logger.Exception(ex);
                // The exception is rethrown after logging so callers still see it. The finally
                // block still runs its cleanup.
                throw;
            }
            finally
            {
                // fixedFileName is still empty if the failure came before FixXmlFile, so there is
                // nothing to delete. The temporary XML and the XSL copy are removed whether or not
                // the transform succeeded, and FinishedJob always pairs with StartingJob.
                if (!string.IsNullOrEmpty(fixedFileName))
                    File.Delete(fixedFileName);
                File.Delete(FileName);
                File.Delete(xsltFilePath);
                xslt.TemporaryFiles.Delete();
                Engine.UserInterfaceObject?.FinishedJob(EngineJob.HtmlTransform);
            }
        }

        #endregion Public Methods
    }
}
