/*
 * Deserialize and Serialize each run two nested try blocks. The outer one catches errors opening
 * or writing the file and sets the stream flag; the inner one catches XmlSerializer errors and
 * sets the serializer flag. Each failure is logged to a fixed error file and traced, and the
 * flags, message and any model are returned in a result object. GetFileVersion pulls the text
 * between the first Version tags by plain string search instead of XML parsing.
 */
using Belrador.Logging;
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;

namespace Belrador.MVVM.Utils.Serialization
{
    /// <summary>
    /// Reads and writes one model type as XML and reports failures through result objects rather
    /// than exceptions. The serializer is built once per model type, on first use, and shared by all instances.
    /// </summary>
    public sealed class BelradorFileSerializationHelper<TModel> where TModel : class, new()
    {
        #region Private Field(s)

        private const string ERROR_LOG_PATH = @"C:\ZennoNor\Data\ErrorLogs\BelradorFileSerializationHelperErrorLog.txt";
        /// <summary>
        /// Static in a generic class, so each closed TModel type has its own field.
        /// </summary>
        private static XmlSerializer _Serializer = null;

        #endregion Private Field(s)

        #region Public Constructor(s)

        public BelradorFileSerializationHelper()
        {
            
        }

        #endregion Public Constructor(s)

        #region Public Method(s)

        /// <summary>
        /// Returns null for a missing or blank file, a file without the begin tag, or any
        /// exception, which is logged. For "&lt;M&gt;&lt;Version&gt;3&lt;/Version&gt;&lt;/M&gt;",
        /// startIndex is 3 + 9 = 12 and endIndex is 13, giving length 1 and the result "3".
        /// </summary>
        public string GetFileVersion(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }

            try
            {
                using (StreamReader streamReader = new StreamReader(path))
                {
                    string beginTag = "<Version>";
                    string endTag = "</Version>";
                    string xmlString = streamReader.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(xmlString))
                    {
                        return null;
                    }
                    if (!xmlString.Contains(beginTag))
                    {
                        return null;
                    }

                    int beginTagLength = beginTag.Length;
                    int startIndex = xmlString.IndexOf(beginTag) + beginTagLength;
                    int endIndex = xmlString.IndexOf(endTag);

                    int length = Math.Abs(startIndex - endIndex);
                    return xmlString.Substring(startIndex, length);
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.WriteToFile($"GetFileVersion: Data Model Type is {typeof(TModel).Name}. Path is {path}", exception, ERROR_LOG_PATH);
                Trace.WriteLine(exception.Message);
                Trace.WriteLine(exception.StackTrace);
            }

            return null;
        }

        public DeserializeResult<TModel> Deserialize(string path)
        {
            bool wasSuccessful = false;
            TModel resultingModel = default(TModel);
            string errorMessage = "";
            bool wasStreamWriterError = false;
            bool wasXmlSerializerError = false;
            
            if(!File.Exists(path))
            {
                errorMessage = $"File does not exist for path: {path}";
                return new DeserializeResult<TModel>(wasSuccessful, errorMessage, wasStreamWriterError, wasXmlSerializerError, resultingModel);
            }

            GetFileVersion(path);

            try
            {
                // FileShare.ReadWrite lets the file open even while another handle has it open for
                // writing.
                using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    try
                    {
                        //get back our object
                        resultingModel = GetSerializer().Deserialize(fileStream) as TModel;
                        // A null result leaves the attempt failed, with an empty message and both
                        // error flags false.
                        if(resultingModel != null)
                        {
                            wasSuccessful = true;
                        }
                    }
                    catch (Exception exception)
                    {
                        ExceptionLogger.WriteToFile($"Deserialize: Data Model Type is {typeof(TModel).Name}. Path is {path}", exception, ERROR_LOG_PATH);
                        // Content and format errors raised by XmlSerializer while reading land in
                        // this inner catch.
                        wasXmlSerializerError = true;
                        errorMessage = exception.Message;
                        System.Diagnostics.Trace.WriteLine(errorMessage);
                        System.Diagnostics.Trace.WriteLine(exception.StackTrace);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.WriteToFile($"Deserialize: Data Model Type is {typeof(TModel).Name}. Path is {path}", exception, ERROR_LOG_PATH);
                // Errors opening the file land here, flagged as stream errors even though this is
                // a read.
                wasStreamWriterError = true;
                errorMessage = exception.Message;
                Trace.WriteLine(errorMessage);
                Trace.WriteLine(exception.StackTrace);
            }

            return new DeserializeResult<TModel>(wasSuccessful, errorMessage, wasStreamWriterError, wasXmlSerializerError, resultingModel);
        }

        /// <summary>
        /// Uses the same two-stage error split as Deserialize. The model is serialized in memory
        /// first, so a failure during serialization leaves the file at path as it was.
        /// </summary>
        public SerializeResult Serialize(string path, TModel model)
        {
            bool wasSuccessful = false;
            string errorMessage = "";
            bool wasStreamWriterError = false;
            bool wasXmlSerializerError = false;

            try
            {
                byte[] serializedBytes = null;
                // Disposing the writer also disposes the MemoryStream, so the bytes must be copied
                // out inside this block.
                using (StreamWriter streamWriter = new StreamWriter(new MemoryStream()))
                {
                    try
                    {
                        GetSerializer().Serialize(streamWriter, model);
                        // Without Flush, buffered characters would still be in the writer and the
                        // array would come out short.
                        streamWriter.Flush();
                        serializedBytes = ((MemoryStream)streamWriter.BaseStream).ToArray();
                    }
                    catch (Exception exception)
                    {
                        ExceptionLogger.WriteToFile($"Serialize: Data Model Type is {typeof(TModel).Name}. Path is {path}", exception, ERROR_LOG_PATH);
                        wasXmlSerializerError = true;
                        errorMessage = exception.Message;
                        Trace.WriteLine(errorMessage);
                        Trace.WriteLine(exception.StackTrace);
                    }
                }

                if (serializedBytes != null)
                {
                    // Creates or overwrites the file. Write errors such as a missing folder reach
                    // the outer catch and are flagged as stream errors.
                    File.WriteAllBytes(path, serializedBytes);
                    wasSuccessful = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.WriteToFile($"Serialize: Data Model Type is {typeof(TModel).Name}. Path is {path}", exception, ERROR_LOG_PATH);
                wasStreamWriterError = true;
                errorMessage = exception.Message;
                Trace.WriteLine(errorMessage);
                Trace.WriteLine(exception.StackTrace);
            }

            return new SerializeResult(wasSuccessful, errorMessage, wasStreamWriterError, wasXmlSerializerError);
        }

        #endregion Public Method(s)

        #region Private Method(s)

        private XmlSerializer GetSerializer()
        {
            if (_Serializer == null)
            {
                // The framework does not cache serializers built with FromTypes, so keeping this
                // one avoids building a new one per call.
                _Serializer = XmlSerializer.FromTypes(new Type[] { typeof(TModel) })[0];
            }

            return _Serializer;
        }

        #endregion Private Method(s)
    }
}
