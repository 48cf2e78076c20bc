namespace Welbetor.IA.iPCS.CENTUMVP.HIS.Graphic.Builder.BuilderConnector.Plugin.Guard
{
    /// <summary>
    /// Starts the checks of an argument, which <see cref="Checks"/> then hand on to each other.
    /// </summary>
    public static class ArgumentGuard
    {
        /// <summary>
        /// Pairs an argument's value with its name
        /// </summary>
        /// <typeparam name="T">Argument type</typeparam>
        /// <param name="value">Argument value</param>
        /// <param name="name">Argument name, reported by a failed check</param>
        /// <returns>The argument to check</returns>
        public static Argument<T> Check<T>(T value, string name)
        {
            return new Argument<T>(value, name);
        }
    }

    /// <summary>
    /// An argument under check
    /// </summary>
    /// <typeparam name="T">Argument type</typeparam>
    public class Argument<T>
    {
        internal Argument(T value, string name)
        {
            this.Value = value;
            this.Name = name;
        }

        /// <summary>
        /// Gets the argument value
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// Gets the argument name
        /// </summary>
        public string Name { get; private set; }
    }
}
