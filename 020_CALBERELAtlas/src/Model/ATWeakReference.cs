/*
 * Wraps delegates so that invoking them need not keep their target objects alive, or optionally
 * holds them strongly. A wrapper stores the delegate itself for static methods or when a_strong is
 * set. For instance methods it stores only the MethodInfo plus weak references to the delegate's
 * target and to a lifetime target, and calls through reflection while those objects still exist.
 * ATWeakFunc<TResult> holds the shared fields and lifetime checks; the one- and two-argument func
 * subclasses and ATWeakAction<T1,T2,T3> add their own strongly held delegate field and typed
 * Execute methods. AutoExecute maps one or two untyped arguments onto typed parameters, and
 * SmartDispose clears stored references.
 */
namespace CALBEREL.Atlas.Model
{
    using System;
    using System.Reflection;

    public class ATWeakAction<T1, T2, T3> : ATWeakAction
    {
        /// <summary>
        /// Strongly held delegate. It is set only for static methods or when a_strong is true;
        /// otherwise the Method and ActionReference path is used instead.
        /// </summary>
        private Action<T1, T2, T3> m_staticAction;

        /// <summary>
        /// Uses the stored delegate's method name when it is held strongly, otherwise the
        /// MethodInfo kept by the base.
        /// </summary>
        public override string MethodName
        {
            get
            {
                if (this.m_staticAction != null)
                {
                    return this.m_staticAction.Method.Name;
                }
                return base.Method.Name;
            }
        }

        /// <summary>
        /// With nothing stored, the wrapper is dead. With a stored delegate it is alive unless a
        /// lifetime target was recorded and has since been collected. On the reflective path it
        /// depends on Reference alone.
        /// </summary>
        public override bool IsAlive
        {
            get
            {
                if ((this.m_staticAction == null) && (base.Reference == null))
                {
                    return false;
                }
                if (this.m_staticAction != null)
                {
                    return ((base.Reference == null) || base.Reference.IsAlive);
                }
                return base.Reference.IsAlive;
            }
        }

        /// <summary>
        /// The delegate's own Target becomes the lifetime target; for a static method it is null,
        /// so no Reference is recorded and IsAlive stays true.
        /// </summary>
        public ATWeakAction(Action<T1, T2, T3> a_action, bool a_strong = false) : this((a_action == null) ? null : a_action.Target, a_action, a_strong)
        {
        }

        /// <summary>
        /// a_target lets the wrapper's lifetime follow an object other than the one the method runs
        /// on. A null a_action stores nothing, leaving IsAlive false.
        /// </summary>
        public ATWeakAction(object a_target, Action<T1, T2, T3> a_action, bool a_strong = false)
        {
            if (a_action != null)
            {
                // Static methods need no target, and a_strong asks for the delegate to be kept
                // reachable, so both cases keep the delegate itself.
                if (a_strong || a_action.Method.IsStatic)
                {
                    m_staticAction = a_action;
                    // A strong wrapper records no lifetime target, so IsAlive reports true for it.
                    if (!a_strong && (a_target != null))
                    {
                        Reference = new WeakReference(a_target);
                    }
                }
                else
                {
                    // Only the MethodInfo is held strongly; the invocation target and the lifetime
                    // target are both weak, so the wrapper does not stop their collection.
                    Method = a_action.Method;
                    ActionReference = new WeakReference(a_action.Target);
                    Reference = new WeakReference(a_target);
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty wrapper for a null action, so callers can test for
        /// absence.
        /// </summary>
        public static ATWeakAction<T1, T2, T3> AutoCreate(Action<T1, T2, T3> a_action, bool a_strong = false)
        {
            if (a_action == null)
            {
                return null;
            }
            return new ATWeakAction<T1, T2, T3>(a_action, a_strong);
        }

        public void Execute()
        {
            // Runs with default values for all three parameters.
            Execute(default(T1), default(T2), default(T3));
        }

        public void Execute(T1 a_parameter1, T2 a_parameter2, T3 a_parameter3)
        {
            // A strongly stored delegate is invoked without consulting IsAlive, so a collected
            // lifetime target does not suppress the call.
            if (m_staticAction != null)
            {
                m_staticAction?.Invoke(a_parameter1, a_parameter2, a_parameter3);
            }
            else
            {
                // The weak target is read once into a local, so it cannot be collected between the
                // null check and the reflective call.
                object target = ActionTarget;
                if ((IsAlive && (Method != null)) && ((ActionReference != null) && (target != null)))
                {
                    // If the target is gone the call is a silent no-op; exceptions from the method
                    // arrive wrapped in TargetInvocationException.
                    Method.Invoke(target, new object[] { a_parameter1, a_parameter2, a_parameter3 });
                }
            }
        }

        /// <summary>
        /// The single argument fills the first parameter, or the last one when a_reverseOrder is
        /// true, and the rest are defaulted. A mismatched argument type makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public override void AutoExecute(object a_argument, bool a_reverseOrder = false)
        {
            if (a_reverseOrder)
            {
                Execute(default(T1), default(T2), (T3)a_argument);
            }
            else
            {
                Execute((T1)a_argument, default(T2), default(T3));
            }
        }

        /// <summary>
        /// Two arguments fill the first two parameters. Reversed, they fill the last two with their
        /// order swapped: (a, b) becomes Execute(default, b, a).
        /// </summary>
        public override void AutoExecute(object a_argument1, object a_argument2, bool a_reverseOrder = false)
        {
            if (a_reverseOrder)
            {
                Execute(default(T1), (T2)a_argument2, (T3)a_argument1);
            }
            else
            {
                Execute((T1)a_argument1, (T2)a_argument2, default(T3));
            }
        }

        public override void SmartDispose()
        {
            // The strong delegate is dropped here because the base only clears the references it
            // owns.
            m_staticAction = null;
            base.SmartDispose();
        }
    }

    /// <summary>
    /// Non-generic base that lets callers check whether a func is static, alive or executable
    /// without knowing its type parameters.
    /// </summary>
    public abstract class ATWeakFunc : IATSmartDisposable
    {
        public abstract bool IsStatic { get; }
        public abstract bool CanExecute { get; }
        public abstract bool IsAlive { get; }

        public abstract void SmartDispose();
        /// <summary>
        /// Accepts null: returns false for a null wrapper or one whose CanExecute is false.
        /// </summary>
        public static bool VerifyCanExecute(ATWeakFunc a_func)
        {
            if (a_func == null)
            {
                return false;
            }
            if (!a_func.CanExecute)
            {
                return false;
            }
            return true;
        }

        protected ATWeakFunc()
        {
        }
    }

    /// <summary>
    /// Wrapper for parameterless funcs that also owns the Method, FuncReference and Reference state
    /// used by the one- and two-argument subclasses.
    /// </summary>
    public class ATWeakFunc<TResult> : ATWeakFunc
    {
        private Func<TResult> m_staticFunc;

        protected MethodInfo Method { get; set; }

        public override bool IsStatic { get { return m_staticFunc != null; } }
        /// <summary>
        /// A strongly held delegate counts as executable even when its lifetime target has died,
        /// because IsStatic ignores Reference.
        /// </summary>
        public override bool CanExecute { get { return IsStatic || IsAlive; } }

        public virtual string MethodName
        {
            get
            {
                if (m_staticFunc != null)
                {
                    return m_staticFunc.Method.Name;
                }
                return Method.Name;
            }
        }
        /// <summary>
        /// Weak reference to the object the reflected method is invoked on.
        /// </summary>
        protected WeakReference FuncReference { get; set; }
        /// <summary>
        /// Weak lifetime target; on the reflective path IsAlive follows it alone.
        /// </summary>
        protected WeakReference Reference { get; set; }

        /// <summary>
        /// Lets subclasses with other delegate types skip the Func&lt;TResult&gt; setup and store
        /// their own delegate.
        /// </summary>
        protected ATWeakFunc() { }
        public ATWeakFunc(Func<TResult> a_func, bool a_strong = false) : this((a_func == null) ? null : a_func.Target, a_func, a_strong)
        {
        }

        public ATWeakFunc(object a_target, Func<TResult> a_func, bool a_strong = false)
        {
            if (a_func != null)
            {
                if (a_strong || a_func.Method.IsStatic)
                {
                    m_staticFunc = a_func;
                    if (!a_strong && (a_target != null))
                    {
                        Reference = new WeakReference(a_target);
                    }
                }
                else
                {
                    Method = a_func.Method;
                    FuncReference = new WeakReference(a_func.Target);
                    Reference = new WeakReference(a_target);
                }
            }
        }

        public static ATWeakFunc<TResult> AutoCreate(Func<TResult> a_func, bool a_strong = false)
        {
            if (a_func == null)
            {
                return null;
            }
            return new ATWeakFunc<TResult>(a_func, a_strong);
        }

        /// <summary>
        /// Same rule as the action wrapper: a strong delegate is alive unless a recorded lifetime
        /// target was collected, and the reflective path follows Reference.
        /// </summary>
        public override bool IsAlive
        {
            get
            {
                if (m_staticFunc == null && Reference == null)
                {
                    return false;
                }
                if (m_staticFunc != null)
                {
                    return (Reference == null) || Reference.IsAlive;
                }
                return Reference.IsAlive;
            }
        }

        /// <summary>
        /// The lifetime target, or null if none was recorded or it was collected.
        /// </summary>
        public object Target
        {
            get { return Reference?.Target; }
        }
        protected object FuncTarget
        {
            get { return FuncReference?.Target; }
        }

        /// <summary>
        /// Returns default(TResult) when the target is gone, which callers cannot tell apart from a
        /// real default result.
        /// </summary>
        public TResult Execute()
        {
            if (m_staticFunc != null)
            {
                return m_staticFunc.Invoke();
            }
            else
            {
                object target = FuncTarget;
                if (IsAlive && Method != null && FuncReference != null && target != null)
                {
                    // Method.Invoke returns object, so the cast unboxes value-type results.
                    return (TResult)Method.Invoke(target, null);
                }
            }
            return default(TResult);
        }
        /// <summary>
        /// A parameterless func ignores every argument and a_reverseOrder, so AutoExecute can be
        /// called the same way for any number of parameters.
        /// </summary>
        public virtual TResult AutoExecute(object a_argument, bool a_reverseOrder = false)
        {
            return Execute();
        }

        public virtual TResult AutoExecute(object a_argument1, object a_argument2, bool a_reverseOrder = false)
        {
            return Execute();
        }

        /// <summary>
        /// After this, IsStatic, IsAlive and CanExecute are all false and Execute returns
        /// default(TResult).
        /// </summary>
        public override void SmartDispose()
        {
            Reference = null;
            FuncReference = null;
            Method = null;
            m_staticFunc = null;
        }
    }

    /// <summary>
    /// Keeps its own Func&lt;T, TResult&gt; field, shadowing the base field, so the base
    /// m_staticFunc stays null and every override here reads the subclass field.
    /// </summary>
    public class ATWeakFunc<T, TResult> : ATWeakFunc<TResult>
    {
        private Func<T, TResult> m_staticFunc;

        public override bool IsStatic { get { return m_staticFunc != null; } }

        public override string MethodName
        {
            get
            {
                if (m_staticFunc != null)
                {
                    return m_staticFunc.Method.Name;
                }
                return Method.Name;
            }
        }

        public override bool IsAlive
        {
            get
            {
                if ((m_staticFunc == null) && (Reference == null))
                {
                    return false;
                }
                if (m_staticFunc != null)
                {
                    return ((Reference == null) || Reference.IsAlive);
                }
                return Reference.IsAlive;
            }
        }

        public ATWeakFunc(Func<T, TResult> a_func, bool a_strong = false) : this((a_func == null) ? null : a_func.Target, a_func, a_strong)
        {
        }

        public ATWeakFunc(object a_target, Func<T, TResult> a_func, bool a_strong = false)
        {
            if (a_func != null)
            {
                if (a_strong || a_func.Method.IsStatic)
                {
                    m_staticFunc = a_func;
                    if (!a_strong && (a_target != null))
                    {
                        Reference = new WeakReference(a_target);
                    }
                }
                else
                {
                    Method = a_func.Method;
                    FuncReference = new WeakReference(a_func.Target);
                    Reference = new WeakReference(a_target);
                }
            }
        }

        public static ATWeakFunc<T, TResult> AutoCreate(Func<T, TResult> a_func, bool a_strong = false)
        {
            if (a_func == null)
            {
                return null;
            }
            return new ATWeakFunc<T, TResult>(a_func, a_strong);
        }

        /// <summary>
        /// Hides rather than overrides the base Execute, so a call through an
        /// ATWeakFunc&lt;TResult&gt; reference runs the base version; AutoExecute is the virtual
        /// entry point.
        /// </summary>
        public new TResult Execute()
        {
            return Execute(default(T));
        }

        public TResult Execute(T a_parameter)
        {
            if (m_staticFunc != null)
            {
                return m_staticFunc.Invoke(a_parameter);
            }
            else
            {
                object target = FuncTarget;
                if (IsAlive && Method != null && FuncReference != null && target != null)
                {
                    return (TResult)Method.Invoke(target, new object[] { a_parameter });
                }
                return default(TResult);
            }
        }

        /// <summary>
        /// a_reverseOrder has no effect with a single parameter.
        /// </summary>
        public override TResult AutoExecute(object a_argument, bool a_reverseOrder = false)
        {
            return Execute((T)a_argument);
        }

        /// <summary>
        /// Uses the second argument when reversed and the first otherwise; the other argument is
        /// discarded.
        /// </summary>
        public override TResult AutoExecute(object a_argument1, object a_argument2, bool a_reverseOrder = false)
        {
            if (a_reverseOrder)
            {
                return Execute((T)a_argument2);
            }
            else
            {
                return Execute((T)a_argument1);
            }
        }

        public override void SmartDispose()
        {
            // The base SmartDispose cannot see this subclass field, so it is cleared here first.
            m_staticFunc = null;
            base.SmartDispose();
        }
    }

    /// <summary>
    /// Two-argument func wrapper following the same strong-or-reflective storage as its
    /// one-argument sibling.
    /// </summary>
    public class ATWeakFunc<T1, T2, TResult> : ATWeakFunc<TResult>
    {
        private Func<T1, T2, TResult> m_staticFunc;

        public override bool IsStatic { get { return m_staticFunc != null; } }

        public override string MethodName
        {
            get
            {
                if (m_staticFunc != null)
                {
                    return m_staticFunc.Method.Name;
                }
                return Method.Name;
            }
        }

        public override bool IsAlive
        {
            get
            {
                if ((m_staticFunc == null) && (Reference == null))
                {
                    return false;
                }
                if (m_staticFunc != null)
                {
                    return ((Reference == null) || Reference.IsAlive);
                }
                return Reference.IsAlive;
            }
        }

        public ATWeakFunc(Func<T1, T2, TResult> a_func, bool a_strong = false) : this((a_func == null) ? null : a_func.Target, a_func, a_strong)
        {
        }

        public ATWeakFunc(object a_target, Func<T1, T2, TResult> a_func, bool a_strong = false)
        {
            if (a_func != null)
            {
                if (a_strong || a_func.Method.IsStatic)
                {
                    m_staticFunc = a_func;
                    if (!a_strong && (a_target != null))
                    {
                        Reference = new WeakReference(a_target);
                    }
                }
                else
                {
                    Method = a_func.Method;
                    FuncReference = new WeakReference(a_func.Target);
                    Reference = new WeakReference(a_target);
                }
            }
        }

        public static ATWeakFunc<T1, T2, TResult> AutoCreate(Func<T1, T2, TResult> a_func, bool a_strong = false)
        {
            if (a_func == null)
            {
                return null;
            }
            return new ATWeakFunc<T1, T2, TResult>(a_func, a_strong);
        }

        /// <summary>
        /// Also hides the base Execute; it passes defaults for both parameters.
        /// </summary>
        public new TResult Execute()
        {
            return Execute(default(T1), default(T2));
        }

        public TResult Execute(T1 a_parameter1, T2 a_parameter2)
        {
            if (m_staticFunc != null)
            {
                return m_staticFunc.Invoke(a_parameter1, a_parameter2);
            }
            else
            {
                object target = FuncTarget;
                if (IsAlive && Method != null && FuncReference != null && target != null)
                {
                    return (TResult)Method.Invoke(target, new object[] { a_parameter1, a_parameter2 });
                }
                return default(TResult);
            }
        }

        /// <summary>
        /// One argument goes to the first parameter, or to the second when reversed, and the other
        /// is defaulted.
        /// </summary>
        public override TResult AutoExecute(object a_argument, bool a_reverseOrder = false)
        {
            if (a_reverseOrder)
            {
                return Execute(default(T1), (T2)a_argument);
            }
            else
            {
                return Execute((T1)a_argument, default(T2));
            }
        }

        /// <summary>
        /// Arguments are always mapped in order here; a_reverseOrder is not consulted, unlike the
        /// two-argument overload of ATWeakAction.
        /// </summary>
        public override TResult AutoExecute(object a_argument1, object a_argument2, bool a_reverseOrder = false)
        {
            return Execute((T1)a_argument1, (T2)a_argument2);
        }

        public override void SmartDispose()
        {
            m_staticFunc = null;
            base.SmartDispose();
        }
    }
}
