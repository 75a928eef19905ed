/*
 * Outcome of one serialization attempt: a success flag, an error message, and which stage failed.
 * Every property has a private setter, so a result does not change after construction.
 */
namespace Belrador.MVVM.Utils.Serialization
{
    public abstract class SerializationResultBase
    {
        #region Public Constructor(s)

        public SerializationResultBase(bool wasSuccessful, string errorMessage, bool wasStreamWriterError, bool wasXmlSerializerError)
        {
            WasSuccessful = wasSuccessful;
            ErrorMessage = errorMessage;
            WasStreamWriterError = wasStreamWriterError;
            WasXmlSerializerError = wasXmlSerializerError;
        }

        #endregion Public Constructor(s)

        #region Public Propert(ies)(y/ies)

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// True when opening or writing the file failed, for reads as well as writes.
        /// </summary>
        public bool WasStreamWriterError { get; private set; }

        public bool WasSuccessful { get; private set; }

        public bool WasVersionIncompatibleError { get; private set; }

        public bool WasXmlSerializerError { get; private set; }

        #endregion Public Propert(ies)(y/ies)
    }
}
