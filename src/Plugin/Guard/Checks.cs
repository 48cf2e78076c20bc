namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin.Guard
{
    using System;
    using System.IO;

    /// <summary>
    /// Argument checks. Each one throws when the argument fails it, and otherwise hands the
    /// argument on, so that checks nest.
    /// </summary>
    public static class Checks
    {
        /// <summary>
        /// Refuses null
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null</exception>
        public static Argument<T> IsNotNull<T>(Argument<T> argument)
        {
            if (argument.Value == null)
            {
                throw new ArgumentNullException(argument.Name);
            }

            return argument;
        }

        /// <summary>
        /// Refuses a null or empty string
        /// </summary>
        /// <exception cref="ArgumentNullException">The value is null</exception>
        /// <exception cref="ArgumentException">The value is empty</exception>
        public static Argument<string> IsNotNullOrEmpty(Argument<string> argument)
        {
            if (IsNotNull(argument).Value.Length == 0)
            {
                throw new ArgumentException("The value must not be empty.", argument.Name);
            }

            return argument;
        }

        /// <summary>
        /// Refuses text that forms no Uri, and an absolute Uri that is not a file.
        /// A relative path passes.
        /// </summary>
        /// <exception cref="ArgumentException">The value is no file path</exception>
        public static Argument<string> IsValidFileUri(Argument<string> argument)
        {
            Uri uri;
            if (!Uri.TryCreate(argument.Value, UriKind.RelativeOrAbsolute, out uri) || (uri.IsAbsoluteUri && !uri.IsFile))
            {
                throw new ArgumentException("The value is not a valid file path.", argument.Name);
            }

            return argument;
        }

        /// <summary>
        /// Refuses a value that the predicate does not accept
        /// </summary>
        /// <param name="argument">Argument to check</param>
        /// <param name="predicate">The condition</param>
        /// <param name="message">Message of the exception</param>
        /// <exception cref="ArgumentException">The predicate refused the value</exception>
        public static Argument<T> MeetThisCondition<T>(Argument<T> argument, Func<T, bool> predicate, string message)
        {
            if (!predicate(argument.Value))
            {
                throw new ArgumentException(message, argument.Name);
            }

            return argument;
        }

        /// <summary>
        /// Refuses the path of an existing read-only file, which must not be written over
        /// </summary>
        /// <exception cref="ArgumentException">The file is read-only</exception>
        public static Argument<string> IsGraphicNotReadOnly(Argument<string> argument)
        {
            if (File.Exists(argument.Value) && new FileInfo(argument.Value).IsReadOnly)
            {
                throw new ArgumentException("The graphic file is read-only.", argument.Name);
            }

            return argument;
        }
    }
}
