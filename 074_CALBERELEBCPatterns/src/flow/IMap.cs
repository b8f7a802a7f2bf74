using System;

namespace CALBEREL.EBCPatterns.flow
{
    /// <summary>
    /// Interface describing the ports of the type <see cref="Map{TInput}"/>.
    /// </summary>
    public interface IMap<TInput>
    {
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action Output;

        /// <summary>
        /// This port consumes an argument of type TInput.
        /// </summary>
        /// <param name="a_message">The consumed argument.</param>
        void Input(TInput a_message);
    }

    /// <summary>
    /// Interface describing the ports of the type <see cref="Map{TInput, TOutput}"/>.
    /// </summary>
    public interface IMap<TInput, TOutput>
    {
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<TOutput> Output;
        /// <summary>
        /// Consumes input of type TInput
        /// </summary>
        void Input(TInput a_input);
    }
}
