using System;

namespace CALBEREL.EBCPatterns.flow
{
    /// <summary>
    /// Base interface for the fully generic ready to use type <see cref="Split"/>.
    /// </summary>
    public interface ISplit
    {
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action Output1;
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action Output2;
        /// <summary>
        /// This port consumes no argument.
        /// Execution of this method yields the Out Ports Output1 and Output2
        /// </summary>
        void Input();
    }

    /// <summary>
    /// Base interface for the fully generic ready to use type <see cref="Split{TInput,TOutput1,TOutput2}"/>.
    /// </summary>
    public interface ISplit<TInput,TOutput1,TOutput2>
    {
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<TOutput1> Output1;
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<TOutput2> Output2;
        /// <summary>
        /// This port consumes an argument of type TInput.
        /// Execution of this method yields the Out Ports Output1 and Output2
        /// </summary>
        /// <param name="a_input"></param>
        void Input(TInput a_input);
    }
}
