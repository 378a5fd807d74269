using System;
using System.Xml;
using System.IO;
using System.Linq;
using ElnoVan;
using BRIROTO.BasicObjects;


namespace BRIROTO.DataModel.ConfigXml
{
	/// <summary>
	/// Wraps the root node of one configuration XML file after checking that it is an Information
	/// node with a supported ParserRev; instances come only from GetConfigFileData.
	/// </summary>
	internal class ConfigFileData
	{
        #region members

        /// <summary>
        /// The name of the tag that identifies the ConfigFileData information in all XML ConfigFileData files.
        /// </summary>
        internal const string m_strXmlTag_Information = "Information";

        /// <summary>
        /// The name of the tag that defines the Parser Code Revision
        /// </summary>
        private const string m_strXmlTag_ParserRev = "ParserRev";

        /// <summary>
        /// Version 1 of the Parser.
        ///  - Does not accept long text strings in Slots/Translators
        /// </summary>
        private const int m_v1ParserRev = 1;

        /// <summary>
        /// Version 2 of the Parser.
        ///  - Accepts long text strings in Slots/Translators
        /// </summary>
        private const int m_v2ParserRev = 2;
        #endregion members

        #region properties
        /// <summary>
        /// The full string of the ConfigFileData for a file
        /// </summary>
        public string XmlText { get; private set; }
        #endregion usedFields

        #region members
        /// <summary>
        /// The contents of the Parser Revision node in the XML ConfigFileData, defines what code parses an XML file correctly.
        /// </summary>
        public long ParserRev { get; private set; }
        #endregion members

        #region properties
        /// <summary>
        /// true if the ParserRev is valid by the application. False otherwise. (this also means the parser revision is incompatible)
        /// </summary>
        public bool IsValidParseRev
        {
            get
            {
                // Only revisions 1 and 2 are accepted; any other number, including 0, marks the
                // file as incompatible.
                return ((ParserRev == m_v1ParserRev)
                    || (ParserRev == m_v2ParserRev))
                    ;
            }
        }
        public XmlNode XmlNode { get; private set; }
        #endregion //properties

        #region memberMethods
        /// <summary>
        /// Constructor
        ///  - Allows access to private constructor
        /// </summary>
        private ConfigFileData()
        {
        }//end ctor

        /// <summary>
        /// Builds an ConfigFileData object from the specified file.
        /// </summary>
        /// <param name="fullPath"></param>
        /// <returns></returns>
        internal static ResponseMessage<ConfigFileData> GetConfigFileData(string fullPath)
        {
            ConfigFileData fileData = new ConfigFileData();

            try
            {
                // protect against a bad path
                if (!File.Exists(fullPath))
                {
                    // A missing file is not an error: callers get a successful response with null
                    // data and treat that level as having no file.
                    return new ResponseMessage<ConfigFileData>(null, DateTime.MinValue);
                }

                // FileShare.Read lets other readers open the same file while it is loading, but
                // not writers.
                using (FileStream fs = new FileStream(fullPath,FileMode.Open,FileAccess.Read,FileShare.Read))
                {
                    // create XML document (to parse) and check config information
                    XmlDocument doc = new XmlDocument();

                    doc.Load(fs);
                    // The full text is kept so callers can hold on to it after the stream is
                    // closed.
                    fileData.XmlText = doc.OuterXml;
                    // LastChild is used instead of DocumentElement, so a comment or processing
                    // instruction after the root element makes this check fail.
                    fileData.XmlNode = doc.LastChild;

                    // make sure this file is defined as the Extended information type
                    if( fileData.XmlNode.Name != m_strXmlTag_Information )
                    {
                        // no information node defined
                        return new ResponseMessage<ConfigFileData>(new ExceptionResult(new Exception("No Information Tag defined in Node file: " + fullPath)));
                    }

                    // fine the ParserRev Tag
                    long parserRev = 0;
                    // Only the first ParserRev child counts; the method returns as soon as it
                    // finds one, so later duplicates are ignored.
                    foreach( XmlNode node in fileData.XmlNode.ChildNodes )
                    {
                        if (node.Name == m_strXmlTag_ParserRev)
                        {
                            // A non-numeric revision fails the whole file rather than falling back
                            // to a default.
                            if (!Math2.TryParseInteger(node.InnerText, out parserRev))
                            {
                                if (ObjectCatalog.logger.IsErrorEnabled)
                                {
                                    ObjectCatalog.logger.Error("XML Revision does not evaluate to a valid number");
                                }
                                return new ResponseMessage<ConfigFileData>(new ExceptionResult(new Exception("XML Revision does not evaluate to a valid number")));
                            }
                            else
                            {
                                // set the parserRev
                                fileData.ParserRev = parserRev;

                                // see if the parse rev is invalid
                                if (!fileData.IsValidParseRev)
                                {
                                    if (ObjectCatalog.logger.IsErrorEnabled)
                                    {
                                        ObjectCatalog.logger.Error( "XML Revision is incompatible version." );
                                    }

                                    // not a valid parser rev, do not parse this file
                                    return new ResponseMessage<ConfigFileData>(new ExceptionResult(new Exception("XML Revision is incompatible version")));
                                }

                                // if we made it this far, the parse rev is valid
                                return new ResponseMessage<ConfigFileData>(fileData,DateTime.MinValue);
                            }
                        }
                    }//endforeach child of information nodes

                    // if we make it this far, there is no parse rev specified in the file
                    if (ObjectCatalog.logger.IsErrorEnabled)
                    {
                        ObjectCatalog.logger.Error("No XML/file Revision given in the file");
                    }

                    // A file with an Information node but no ParserRev child is rejected.
                    return new ResponseMessage<ConfigFileData>(new ExceptionResult(new Exception("No XML/file Revision given in the file")));
                }
            }
            catch (Exception ex)
            {
                if (ObjectCatalog.logger.IsErrorEnabled)
                {
                    ObjectCatalog.logger.Error("Unexpected exception: GetXmlFileData", ex);
                }
                // Parse errors from XmlDocument.Load and IO failures arrive here as a failed
                // response; nothing is thrown to the caller.
                return new ResponseMessage<ConfigFileData>(new ExceptionResult(ex));
            }
        }//end GetConfigFileData

        #endregion memberMethods
    }//end class ConfigFileData
}
