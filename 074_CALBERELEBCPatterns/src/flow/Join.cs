using System;
using System.Reflection;

namespace CALBEREL.EBCPatterns.flow
{
    /// <summary>
    /// Synchronises two input messages into one output message forged to a tuple.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    public class Join<TInput1,TInput2> : IJoin<TInput1,TInput2>
    {
        /// <summary>
        /// A stored input value is never cleared. A second Input1 before any Input2 overwrites the
        /// first, so the last value wins.
        /// </summary>
        private TInput1 _input1;
        private TInput2 _input2;
        private bool _isInput1Set;
        private bool _isInput2Set;

        /// <summary>
        /// This in port consumes an argument of type TInput1. It yields output out port and output arg
        /// in case in_Input2 had already been called.
        /// </summary>
        /// <param name="a_input1"></param>
        public void Input1(TInput1 a_input1)
        {
            _input1 = a_input1;
            _isInput1Set = true;

            // The tuple is produced only when the other input has arrived since the last output.
            // For example, Input1(a), Input1(b), Input2(c) yields one tuple (b, c).
            if (_isInput2Set)
                FireOutputAndResetFields();
        }

        /// <summary>
        /// This in port consumes an argument of type TInput2. It yields output out port and output arg
        /// in case in_Input1 had already been called.
        /// </summary>
        /// <param name="a_input2"></param>
        public void Input2(TInput2 a_input2)
        {
            _input2 = a_input2;
            _isInput2Set = true;

            if (_isInput1Set)
                FireOutputAndResetFields();
        }

        /// <summary>
        /// The flags are cleared before Output is raised. A handler that feeds new inputs back in
        /// therefore starts a fresh round instead of re-firing with the same pair.
        /// </summary>
        private void FireOutputAndResetFields()
        {
            _isInput1Set = false;
            _isInput2Set = false;
            // Output is invoked without a null check, so a subscriber must be attached before both
            // inputs arrive.
            Output(new CALBERELTuple<TInput1,TInput2>(_input1, _input2));
        }

        /// <summary>
        /// This out port yields a tuple after in_Input1 and in_Input2 had been called in any order, 
        /// each of them only once. 
        /// </summary>
        public event Action<CALBERELTuple<TInput1, TInput2>> Output;
    }

    /// <summary>
    /// Synchronizes two consecutive input messages to an instance of TOutput. TOutput shall have a 
    /// public .Ctor taking arguments of the following types {TInput1, TInput2} ordered as declared.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public class Join<TInput1, TInput2,TOutput> : IJoin<TInput1, TInput2, TOutput>
    {
        private TInput1 _input1;
        private TInput2 _input2;
        private bool _isInput1Set;
        private bool _isInput2Set;
        /// <summary>
        /// This public field can be replaced from outside after construction. Whatever delegate it
        /// holds builds every output.
        /// </summary>
        public Func<TInput1, TInput2, TOutput> _outputCtor;

        /// <summary>
        /// Represents an out-port instance with a multicast delegate.
        /// The Out Port methods of the Part instance can be assigned to this delegate.
        /// </summary>
        public event Action<TOutput> Output;

        /// <summary>
        /// .Ctor.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// TOutput shall have a public .Ctor taking arguments of the following types {TInput1, TInput2} ordered as declared.
        /// </exception>
        public Join()
        {
            // GetConstructor looks only for a public instance constructor whose parameter types
            // match exactly and in this order. A constructor taking a base type or interface of an
            // input is not matched.
            var ctor = typeof(TOutput).GetConstructor(new[] { typeof(TInput1), typeof(TInput2) });

            // The check runs when the Join is constructed, so a missing constructor fails while
            // wiring, not on the first message.
            if (ctor == null)
                throw new InvalidOperationException(
                    $"Der Typ {typeof(TOutput)} benötigt einen Ctor mit Parametern des Typs {typeof(TInput1)} und {typeof(TInput2)}.");

            // Each call boxes both inputs into a fresh object array. ConstructorInfo.Invoke wraps
            // any exception thrown by the TOutput constructor in a TargetInvocationException.
            _outputCtor = (x, y) => (TOutput)ctor.Invoke(new object[] { x, y });
        }

        /// <summary>
        /// This in port consume Input1, which is one argument of type TInput1. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input1"></param>
        public void Input1(TInput1 a_input1)
        {
            _input1 = a_input1;
            _isInput1Set = true;

            // A result is produced only once both inputs have arrived since the last output.
            // Repeated calls to the same input overwrite its stored value.
            if (_isInput2Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input2, which is one argument of type TInput2. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input2"></param>
        public void Input2(TInput2 a_input2)
        {
            _input2 = a_input2;
            _isInput2Set = true;

            if (_isInput1Set)
                OutputResult();
        }

        private void OutputResult()
        {
            // Clearing the flags first means a handler that calls an input again begins a new
            // round.
            _isInput1Set = false;
            _isInput2Set = false;
            // The stored values stay in the fields after output. Only the flags decide whether a
            // later call fires.
            Output(_outputCtor(_input1, _input2));
        }
    }

    /// <summary>
    /// Synchronizes three consecutive input messages to an instance of TOutput. TOutput shall have a 
    /// public .Ctor taking arguments of the following types {TInput1, TInput2, TInput3} ordered as declared.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TInput3">The third input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public class Join<TInput1, TInput2, TInput3, TOutput> : IJoin<TInput1, TInput2, TInput3, TOutput>
    {
        private TInput1 _input1;
        private TInput2 _input2;
        private TInput3 _input3;
        private bool _isInput1Set;
        private bool _isInput2Set;
        private bool _isInput3Set;
        public Func<TInput1, TInput2,TInput3, TOutput> _outputCtor;

        public event Action<TOutput> Output;

        /// <summary>
        /// .Ctor.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// TOutput shall have a public .Ctor taking arguments of the following types {TInput1, TInput2, TInput3} ordered as declared.
        /// </exception>
        public Join()
        {
            // The constructor parameters must be exactly TInput1, TInput2 and TInput3, in that
            // order. Otherwise construction throws.
            var ctor = typeof(TOutput).GetConstructor(new[] { typeof(TInput1), typeof(TInput2), typeof(TInput3) });

            if (ctor == null)
                throw new InvalidOperationException(
                    $"Der Typ {typeof(TOutput)} benötigt einen Ctor mit Parametern des Typs {typeof(TInput1)}, {typeof(TInput2)}, {typeof(TInput3)}.");

            // Reflection invocation is used for every output, and constructor exceptions arrive
            // wrapped in TargetInvocationException.
            _outputCtor = (a, b, c) => (TOutput)ctor.Invoke(new object[] { a, b, c });
        }

        /// <summary>
        /// This in port consume Input1, which is one argument of type TInput1. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input1"></param>
        public void Input1(TInput1 a_input1)
        {
            _input1 = a_input1;
            _isInput1Set = true;

            // Output fires only on the call that completes the set, whichever input comes last.
            // Example: 3, 1, 1, 2 fires once, using the second value of input 1.
            if (_isInput2Set && _isInput3Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input2, which is one argument of type TInput2. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input2"></param>
        public void Input2(TInput2 a_input2)
        {
            _input2 = a_input2;
            _isInput2Set = true;

            if (_isInput1Set && _isInput3Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input3, which is one argument of type TInput3. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input3"></param>
        public void Input3(TInput3 a_input3)
        {
            _input3 = a_input3;
            _isInput3Set = true;

            if (_isInput1Set && _isInput2Set)
                OutputResult();
        }

        private void OutputResult()
        {
            // All three flags are reset before Output runs, so reentrant input calls from a
            // handler count toward the next result.
            _isInput1Set = false;
            _isInput2Set = false;
            _isInput3Set = false;
            Output(_outputCtor(_input1, _input2, _input3));
        }
    }

    /// <summary>
    /// Synchronizes four consecutive input messages to an instance of TOutput. TOutput shall have a 
    /// public .Ctor taking arguments of the following types {TInput1, TInput2, TInput3, TInput4} ordered as declared.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TInput3">The third input message type.</typeparam>
    /// <typeparam name="TInput4">The fourth input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public class Join<TInput1, TInput2, TInput3, TInput4, TOutput> : IJoin<TInput1, TInput2, TInput3, TInput4, TOutput>
    {
        private TInput1 _input1;
        private TInput2 _input2;
        private TInput3 _input3;
        private TInput4 _input4;
        private bool _isInput1Set;
        private bool _isInput2Set;
        private bool _isInput3Set;
        private bool _isInput4Set;
        public Func<TInput1, TInput2, TInput3, TInput4, TOutput> _outputCtor;

        public event Action<TOutput> Output;

        /// <summary>
        /// .Ctor.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// TOutput shall have a public .Ctor taking arguments of the following types {TInput1, TInput2, TInput3, TInput4} ordered as declared.
        /// </exception>
        public Join()
        {
            // An exact, ordered match on the four input types is required. Otherwise the
            // constructor throws InvalidOperationException.
            var ctor = typeof(TOutput).GetConstructor(new[] { typeof(TInput1), typeof(TInput2), typeof(TInput3), typeof(TInput4) });

            if (ctor == null) 
                throw new InvalidOperationException(
                    $"Der Typ {typeof(TOutput)} benötigt einen Ctor mit Parametern des Typs {typeof(TInput1)}, {typeof(TInput2)}, {typeof(TInput3)} und {typeof(TInput4)}.");

            _outputCtor = (a, b, c, d) => (TOutput) ctor.Invoke(new object[] { a, b, c, d });
        }

        /// <summary>
        /// This in port consume Input1, which is one argument of type TInput1. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input1"></param>
        public void Input1(TInput1 a_input1)
        {
            _input1 = a_input1;
            _isInput1Set = true;

            // The last of the four inputs to arrive triggers the output. Earlier repeats of an
            // input just replace its stored value.
            if (_isInput2Set && _isInput3Set && _isInput4Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input2, which is one argument of type TInput2. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input2"></param>
        public void Input2(TInput2 a_input2)
        {
            _input2 = a_input2;
            _isInput2Set = true;

            if (_isInput1Set && _isInput3Set && _isInput4Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input3, which is one argument of type TInput3. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input3"></param>
        public void Input3(TInput3 a_input3)
        {
            _input3 = a_input3;
            _isInput3Set = true;

            if (_isInput1Set && _isInput2Set && _isInput4Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input4, which is one argument of type TInput4. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input4"></param>
        public void Input4(TInput4 a_input4)
        {
            _input4 = a_input4;
            _isInput4Set = true;

            if (_isInput1Set && _isInput2Set && _isInput3Set)
                OutputResult();
        }

        private void OutputResult()
        {
            // The flags are cleared ahead of Output, so a handler feeding inputs back starts a new
            // round rather than recursing with old values.
            _isInput1Set = false;
            _isInput2Set = false;
            _isInput3Set = false;
            _isInput4Set = false;
            Output(_outputCtor(_input1, _input2, _input3, _input4));
        }
    }

    /// <summary>
    /// Synchronizes five consecutive input messages to an instance of TOutput. TOutput shall have a 
    /// public .Ctor taking arguments of the following types {TInput1, TInput2, TInput3, TInput4, TInput5} ordered as declared.
    /// </summary>
    /// <typeparam name="TInput1">The first input message type.</typeparam>
    /// <typeparam name="TInput2">The second input message type.</typeparam>
    /// <typeparam name="TInput3">The third input message type.</typeparam>
    /// <typeparam name="TInput4">The fourth input message type.</typeparam>
    /// <typeparam name="TInput5">The fifth input message type.</typeparam>
    /// <typeparam name="TOutput">The synchronized output message.</typeparam>
    public class Join<TInput1, TInput2, TInput3, TInput4, TInput5, TOutput> : IJoin<TInput1, TInput2, TInput3, TInput4, TInput5, TOutput>
    {
        private TInput1 _input1;
        private TInput2 _input2;
        private TInput3 _input3;
        private TInput4 _input4;
        private TInput5 _input5;
        private bool _isInput1Set;
        private bool _isInput2Set;
        private bool _isInput3Set;
        private bool _isInput4Set;
        private bool _isInput5Set;
        public Func<TInput1, TInput2, TInput3, TInput4, TInput5, TOutput> _outputCtor;

        public event Action<TOutput> Output;

        /// <summary>
        /// .Ctor.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// TOutput shall have a public .Ctor taking arguments of the following types {TInput1, TInput2, TInput3, TInput4, TInput5} ordered as declared.
        /// </exception>
        public Join()
        {
            // Five parameter types must match exactly and in declared order, or the Join cannot be
            // created.
            var ctor = typeof(TOutput).GetConstructor(new[] { typeof(TInput1), typeof(TInput2), typeof(TInput3), typeof(TInput4), typeof(TInput5) });

            if (ctor == null)
                throw new InvalidOperationException(
                    $"Der Typ {typeof(TOutput)} benötigt einen Ctor mit Parametern des Typs {typeof(TInput1)}, {typeof(TInput2)}, {typeof(TInput3)}, {typeof(TInput4)} und {typeof(TInput5)}.");

            _outputCtor = (a, b, c, d, e) => (TOutput) ctor.Invoke(new object[] { a, b, c, d, e });
        }

        /// <summary>
        /// This in port consume Input1, which is one argument of type TInput1. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input1"></param>
        public void Input1(TInput1 a_input1)
        {
            _input1 = a_input1;
            _isInput1Set = true;

            // Output fires only when all five flags are set. Each input call checks the other
            // four.
            if (_isInput2Set && _isInput3Set && _isInput4Set && _isInput5Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input2, which is one argument of type TInput2. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input2"></param>
        public void Input2(TInput2 a_input2)
        {
            _input2 = a_input2;
            _isInput2Set = true;

            if (_isInput1Set && _isInput3Set && _isInput4Set && _isInput5Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input3, which is one argument of type TInput3. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input3"></param>
        public void Input3(TInput3 a_input3)
        {
            _input3 = a_input3;
            _isInput3Set = true;

            if (_isInput1Set && _isInput2Set && _isInput4Set && _isInput5Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input4, which is one argument of type TInput4. 
        /// It yields output out port Output in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input4"></param>
        public void Input4(TInput4 a_input4)
        {
            _input4 = a_input4;
            _isInput4Set = true;

            if (_isInput1Set && _isInput2Set && _isInput3Set && _isInput5Set)
                OutputResult();
        }

        /// <summary>
        /// This in port consume Input5, which is one argument of type TInput5. 
        /// It yields output out port <see cref="Output"/> in case this in-port had already been called in before.
        /// </summary>
        /// <param name="a_input5"></param>
        public void Input5(TInput5 a_input5)
        {
            _input5 = a_input5;
            _isInput5Set = true;

            if (_isInput1Set && _isInput2Set && _isInput3Set && _isInput4Set)
                OutputResult();
        }

        private void OutputResult()
        {
            // All five flags are reset before Output is raised, so reentrant calls begin a fresh
            // set. The stored values remain until overwritten.
            _isInput1Set = false;
            _isInput2Set = false;
            _isInput3Set = false;
            _isInput4Set = false;
            _isInput5Set = false;
            Output(_outputCtor(_input1, _input2, _input3, _input4, _input5));
        }
    }
}
