using System;

namespace CALBEREL.EBCPatterns.flow
{
    /// <summary>
    /// Base interface for the fully generic ready to use type <see cref="Join{TInput1,TInput2}"/>.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    public interface IJoin<TInput1, TInput2>
    {
        /// <summary>
        /// Consumes the arg a_input1.
        /// </summary>
        void Input1(TInput1 a_input1);
        /// <summary>
        /// Consumes the arg a_input2.
        /// </summary>
        void Input2(TInput2 a_input2);
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<CALBERELTuple<TInput1, TInput2>> Output;
    }

    /// <summary>
    /// Base interface for the fully generic ready to use type <see cref="Join{TInput1,TInput2, TOutput}"/>.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public interface IJoin<TInput1, TInput2, TOutput>
    {
        /// <summary>
        /// Consumes the arg a_input1.
        /// </summary>
        void Input1(TInput1 a_input1);
        /// <summary>
        /// Consumes the arg a_input2.
        /// </summary>
        void Input2(TInput2 a_input2);

        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<TOutput> Output;
    }

    /// <summary>
    /// Base interface for the fully generic ready to use type <see cref="Join{TInput1,TInput2,TInput3, TOutput}"/>.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TInput3">The third input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public interface IJoin<TInput1, TInput2,TInput3, TOutput>
    {
        /// <summary>
        /// Consumes the arg a_input1.
        /// </summary>
        void Input1(TInput1 a_input1);

        /// <summary>
        /// Consumes the arg a_input2.
        /// </summary>
        void Input2(TInput2 a_input2);

        /// <summary>
        /// Consumes the arg a_input3.
        /// </summary>
        void Input3(TInput3 a_input3);
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<TOutput> Output;
    }

    /// <summary>
    /// Base interface for the fully generic ready to use type <see cref="Join{TInput1,TInput2, TInput3, TInput4, TOutput}"/>.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TInput3">The third input message type.</typeparam>
    /// <typeparam name="TInput4">The fourth input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public interface IJoin<TInput1, TInput2, TInput3, TInput4, TOutput>
    {
        /// <summary>
        /// Consumes the arg a_input1.
        /// </summary>
        void Input1(TInput1 a_input1);

        /// <summary>
        /// Consumes the arg a_input2.
        /// </summary>
        void Input2(TInput2 a_input2);

        /// <summary>
        /// Consumes the arg a_input3.
        /// </summary>
        void Input3(TInput3 a_input3);

        /// <summary>
        /// Consumes the arg a_input4.
        /// </summary>
        void Input4(TInput4 a_input4);
        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<TOutput> Output;
    }

    /// <summary>
    /// Base interface for the fully generic ready to use type <see cref="Join{TInput1,TInput2, TInput3, TInput4, TInput5, TOutput}"/>.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TInput3">The third input message type.</typeparam>
    /// <typeparam name="TInput4">The fourth input message type.</typeparam>
    /// <typeparam name="TInput5">The fifth input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public interface IJoin<TInput1, TInput2, TInput3, TInput4, TInput5, TOutput>
    {
        /// <summary>
        /// Consumes the arg a_input1.
        /// </summary>
        void Input1(TInput1 a_input1);

        /// <summary>
        /// Consumes the arg a_input2.
        /// </summary>
        void Input2(TInput2 a_input2);

        /// <summary>
        /// Consumes the arg a_input3.
        /// </summary>
        void Input3(TInput3 a_input3);

        /// <summary>
        /// Consumes the arg a_input4.
        /// </summary>
        void Input4(TInput4 a_input4);

        /// <summary>
        /// Consumes the arg a_input5.
        /// </summary>
        void Input5(TInput5 a_input5);

        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        event Action<TOutput> Output;
    }
}
