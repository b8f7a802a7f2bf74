using System;

namespace CALBEREL.EBCPatterns.flow
{
    /// <summary>
    /// Maps an input message forwards to the subscribed output port.
    /// </summary>
    /// <typeparam name="TInput">The message type.</typeparam>
    public class Map<TInput>
    {
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        public event Action Output;

        /// <summary>
        /// This in port consumes an argument of type TInput. It yields output out port <see cref="Output"/>
        /// on every call.
        /// </summary>
        /// <param name="a_input"></param>
        public void Input(TInput a_input)
        {
            // The input value is ignored; only the fact that a message arrived is forwarded.
            // Output is invoked without a null check, so it needs a subscriber.
            Output();
        }
    }

    /// <summary>
    /// Maps an input message of type TInput to an output message of type TOutput.
    /// By passing a factory method to the .Ctor the output message is configurable.
    /// </summary>
    /// <typeparam name="TInput">The input message type.</typeparam>
    /// <typeparam name="TOutput">The output message type.</typeparam>
    public class Map<TInput,TOutput>
    {
        private readonly Func<TInput, TOutput> _converter;
        /// <summary>
        /// The private parameterless constructor makes the converter the only way to create this
        /// part.
        /// </summary>
        private Map() { }

        public Map(Func<TInput, TOutput> a_converter)
        {
            // The converter is not checked here. A null converter only surfaces when Input is
            // first called.
            _converter = a_converter;
        }

        /// <summary>
        /// This in port consumes an argument of type TInput. Forges the input into an output of type TOutput
        /// via the factory passed to the .Ctor, and yields in the out port Output the 
        /// forged argument of type TOutput.
        /// </summary>
        /// <param name="a_input"></param>
        public void Input(TInput a_input)
        {
            // The converter runs before any handler, and a converter exception stops the Output
            // call.
            Output(_converter(a_input));
        }

        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        public event Action<TOutput> Output;
    }
}
