using System;
using System.IO;
using System.Xml.Serialization;
using Belrador.Logging;

namespace Belrador.Common.Modules.Serialization
{
    /// <summary>
    /// This class is used to serialize and de-serialize objects to/from memory and save/load them
    /// to disk. The payload to be serialized/deserialized must have a default constructor in addition to
    /// the instantiated constructor. 
    /// </summary>
    /// <typeparam name="TPayload">The class type of the payload to be serialized/deserialized. This type
    /// must have a default constructor in addition to an instantiated constructor.</typeparam>
    public sealed class BelradorXMLSerializer<TPayload> : ISerializer<TPayload> where TPayload : class, new()
    {
        /// <summary>
        /// Writes an error if encountered during serialzation action to this location on disk.
        /// </summary>
        private const string ERROR_LOG_PATH = @"C:\SmartLabs\Data\ErrorLogs\BelradorXMLSerializerErrorLog.txt";

        /// <summary>
        /// The internal instance of the XmlSerializer.
        /// </summary>
        private XmlSerializer _Serializer;

        /// <summary>
        /// This method is used to deserialize an XML file to a specific object type. The path parameter contains the
        /// path to the XML file. This method returns a DeserializeResult object with a generic type TPayload
        /// that is used to access the deserialized object as well as to glean useful information about the 
        /// result of the serialization action. This method can only deserialize classes which have a
        /// public, default constructor. 
        /// </summary>
        /// <param name="path">
        /// This is the file system path to the file that shall be deserialized.
        /// </param>
        /// <returns>
        /// DeserializeResult object with a generic type of TPayload the has the deserialized object,
        /// if the operation was successful, an error message if the operation was not successful, information
        /// about the type of error encountered by the method during deserialization and a bool that 
        /// indicates the success of the serialization action.
        /// </returns>
        public DeserializeResult<TPayload> Deserialize(string path)
        {
            // Every failure path returns with wasSuccessful still false. Only a non-null
            // deserialized object of type TPayload sets it to true.
            var wasSuccessful = false;
            TPayload result = null;
            var errorMessage = "";
            var wasStreamFileError = false;
            var wasSerializationError = false;

            // A missing file is reported through ErrorMessage only, with both error flags left
            // false.
            if (File.Exists(path) == false)
            {
                errorMessage = $"File does not exist for path: {path}";
                return new DeserializeResult<TPayload>(wasSuccessful, errorMessage,
                    wasStreamFileError, wasSerializationError, result);
            }

            // The returned version is discarded. The call only reads the file once more and logs
            // any read error.
            GetFileVersion(path);

            try
            {
                // The inner try separates XmlSerializer failures (wasSerializationError) from
                // failures opening the file (wasStreamFileError).
                using (var fileStreamObject = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    try
                    {
                        // The `as` cast gives null on a type mismatch, which leaves wasSuccessful
                        // false without setting an error flag or message.
                        result = GetSerializer().Deserialize(fileStreamObject) as TPayload;
                        if (result != null)
                        {
                            wasSuccessful = true;
                        }
                    }
                    catch (Exception exception)
                    {
                        ExceptionLogger.WriteToFile($"Deserialize: Payload Type is {typeof(TPayload).Name}. Path is {path}", exception, ERROR_LOG_PATH, true, false);
                        wasSerializationError = true;
                        errorMessage = exception.Message;
                        System.Diagnostics.Trace.WriteLine(errorMessage);
                        System.Diagnostics.Trace.WriteLine(exception.StackTrace);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.WriteToFile($"Deserialize: Payload Type is {typeof(TPayload).Name}. Path is {path}", exception, ERROR_LOG_PATH, true, false);
                wasStreamFileError = true;
                errorMessage = exception.Message;
                System.Diagnostics.Trace.WriteLine(errorMessage);
                System.Diagnostics.Trace.WriteLine(exception.StackTrace);
            }

            return new DeserializeResult<TPayload>(wasSuccessful, errorMessage, 
                wasStreamFileError, wasSerializationError, result);
        }

        /// <summary>
        /// Returns the text between the first &lt;Version&gt; and the first &lt;/Version&gt;.
        /// Returns null if the file is missing, blank, lacks the tag, or cannot be read.
        /// </summary>
        public string GetFileVersion(string path)
        {
            if (File.Exists(path) == false)
            {
                return null;
            }
            try
            {
                // ReSharper disable once UsingStatementResourceInitialization
                using (var reader = new StreamReader(path))
                {
                    var ver_open = "<Version>";
                    var ver_close = "</Version>";
                    var xml = reader.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(xml))
                    {
                        return null;
                    }

                    if (xml.Contains(ver_open) == false)
                    {
                        return null;
                    }

                    // For "<Version>1.2</Version>", start is the index just after the opening tag,
                    // and end is the index of the closing tag, so len is 3.
                    var start = xml.IndexOf(ver_open) + ver_open.Length;
                    var end = xml.IndexOf(ver_close);
                    // Math.Abs keeps len non-negative when the closing tag comes before the
                    // opening one. If no closing tag exists, end is -1, and Substring may then
                    // throw, with the catch below returning null.
                    var len = Math.Abs(start - end);
                    var ver = xml.Substring(start, len);
                    return ver;
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.WriteToFile($"GetFileVersion: Payload Type is {typeof(TPayload).Name}. Path is {path}", exception, ERROR_LOG_PATH, true, false);
                System.Diagnostics.Trace.WriteLine(exception.Message);
                System.Diagnostics.Trace.WriteLine(exception.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// This method is used to serialize an TPayload type object to an XML file.  The path parameter contains the 
        /// path to the desired location of the XML file. This method returns a SerializeResult object
        /// that is used to glean useful information about the result of the serialization action. This method
        /// can only serialize classes which have a public, default constructor and public properties.
        /// </summary>
        /// <param name="path">
        /// This is the file system path that the serialized object shall be written to.
        /// </param>
        /// <param name="payload">
        /// This is the object that shall be serialized.
        /// </param>
        /// <returns>
        /// SerializeResult object that has information about the result of the serialization action.
        /// </returns>
        public SerializeResult Serialize(string path, TPayload payload)
        {
            // The outer catch covers writing the file (for example a bad path or denied
            // access). The inner catch covers XmlSerializer failures.
            var wasSuccessful = false;
            var errorMessage = "";
            var wasStreamFileError = false;
            var wasSerializationError = false;
            try
            {
                byte[] serializedBytes = null;
                // ReSharper disable once UsingStatementResourceInitialization
                using (var streamWriterObject = new StreamWriter(new MemoryStream()))
                {
                    try
                    {
                        GetSerializer().Serialize(streamWriterObject, payload);
                        streamWriterObject.Flush();
                        serializedBytes = ((MemoryStream)streamWriterObject.BaseStream).ToArray();
                    }
                    catch (Exception exception)
                    {
                        ExceptionLogger.WriteToFile($"Serialize: Payload Type is {typeof(TPayload).Name}. Path is {path}", exception, ERROR_LOG_PATH, true, false);
                        wasSerializationError = true;
                        errorMessage = exception.Message;
                        System.Diagnostics.Trace.WriteLine(errorMessage);
                        System.Diagnostics.Trace.WriteLine(exception.StackTrace);
                    }
                }

                if (serializedBytes != null)
                {
                    File.WriteAllBytes(path, serializedBytes);
                    wasSuccessful = true;
                }
            }
            catch (Exception exception)
            {
                ExceptionLogger.WriteToFile($"Serialize: Payload Type is {typeof(TPayload).Name}. Path is {path}", exception, ERROR_LOG_PATH, true, false);
                wasStreamFileError = true;
                errorMessage = exception.Message;
                System.Diagnostics.Trace.WriteLine(errorMessage);
                System.Diagnostics.Trace.WriteLine(exception.StackTrace);
            }

            return new SerializeResult(wasSuccessful, errorMessage, wasStreamFileError,  wasSerializationError);
        }

        /// <summary>
        /// Built lazily once per instance and reused. Creating an XmlSerializer generates code,
        /// which is costly. The null check is not synchronized, so concurrent first calls may each
        /// build one.
        /// </summary>
        private XmlSerializer GetSerializer()
        {
            if (_Serializer == null)
            {
                // FromTypes returns one serializer per given type, and with a single type index 0
                // is the TPayload serializer.
                _Serializer = (XmlSerializer.FromTypes(new[] {typeof(TPayload)})[0]);
            }
            return _Serializer;
        }
    }
}
