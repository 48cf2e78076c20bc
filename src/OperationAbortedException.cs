namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Thrown when the builder refuses an operation. It is thrown in the builder's AppDomain,
    /// so it is serializable and reaches the caller in its own.
    /// </summary>
    [Serializable]
    public class OperationAbortedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OperationAbortedException"/> class
        /// </summary>
        /// <param name="operation">Name of the aborted operation</param>
        /// <param name="message">Why it was aborted</param>
        public OperationAbortedException(string operation, string message)
            : base(message)
        {
            this.Operation = operation;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationAbortedException"/> class from serialized data
        /// </summary>
        /// <param name="info">Serialized data</param>
        /// <param name="context">Streaming context</param>
        protected OperationAbortedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.Operation = info.GetString("Operation");
        }

        /// <summary>
        /// Gets the name of the aborted operation
        /// </summary>
        public string Operation { get; private set; }

        /// <summary>
        /// Adds the operation name to the serialized data
        /// </summary>
        /// <param name="info">Serialized data</param>
        /// <param name="context">Streaming context</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Operation", this.Operation);
        }
    }
}
