using System;

namespace CALBEREL.EBCPatterns.flow
{
    /// <summary>
    /// Represents a void split.
    /// </summary>
    public class Split : ISplit
    {
        /// <summary>
        /// This in port consumes no argument. Yields output port 
        /// <see cref="Output1"/> and <see cref="Output2"/>.
        /// </summary>
        public void Input()
        {
            // Output1 handlers run to completion before Output2 starts. If one of them throws,
            // Output2 is not raised.
            Output1();
            Output2();
        }

        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        public event Action Output1;
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        public event Action Output2;
    }

    /// <summary>
    /// Splits an input of type TInput to the output port Output1 of type <typeparamref name="TOutput1"/>
    /// and to the output port Output2 of type <typeparamref name="TOutput2"/> by casting.
    /// If casting the input to the required out args types is not appopriate, 
    /// the output can be formed by working factories method passed to the .Ctors.
    /// </summary>
    /// <typeparam name="TInput">The input message type.</typeparam>
    /// <typeparam name="TOutput1">The output message type of the out port Output1.</typeparam>
    /// <typeparam name="TOutput2">The output message type of the out port Output2.</typeparam>
    public class Split<TInput, TOutput1, TOutput2> : ISplit<TInput, TOutput1, TOutput2>
    {
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        public event Action<TOutput1> Output1;
        public event Action<TOutput2> Output2;

        private readonly Func<TInput,TOutput1> _factoryOutput1;
        private readonly Func<TInput, TOutput2> _factoryOutput2;

        /// <summary>
        /// .Ctor using default factories {(TInput x) => (TOutput1) x } and {(TInput x) => (TOutput2) x }.
        /// </summary>
        public Split()
        {
            // The cast goes through object because the compiler rejects a direct cast between
            // unrelated type parameters. The check moves to run time: a mismatch throws
            // InvalidCastException when Input is called. For example, an int input cannot be
            // unboxed to long.
            _factoryOutput1 = (TInput x) => (TOutput1) (object) x;
            _factoryOutput2 = (TInput x) => (TOutput2) (object) x;
        }

        /// <summary>
        /// .Ctor with client defined formats for out ports Output1 and  Output2.
        /// </summary>
        public Split(Func<TInput, TOutput1> a_factoryOutput1, Func<TInput, TOutput2> a_factoryOutput2)
        {
            // The factories are stored unchecked. Each one receives the same input instance.
            _factoryOutput1 = a_factoryOutput1;
            _factoryOutput2 = a_factoryOutput2;
        }

        /// <summary>
        /// This in port consumes an argument of type TInput. Forges the input into arguments of types 
        /// TOutput1 and TOutput2, and yields that in the out ports Output1 and Output2.
        /// </summary>
        /// <param name="a_input"></param>
        public void Input(TInput a_input)
        {
            // The second factory runs only after all Output1 handlers have returned. If the first
            // factory or a handler throws, neither it nor Output2 runs. Both events are invoked
            // without a null check.
            Output1(_factoryOutput1(a_input));
            Output2(_factoryOutput2(a_input));
        }
    }
}
