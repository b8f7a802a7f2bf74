namespace CALBEREL.EBCPatterns
{
    /// <summary>
    /// Represents a 2-tuple, or pair.
    /// </summary>
    /// <typeparam name="TComponent1">The type of the first component of the tuple.</typeparam>
    /// <typeparam name="TComponent2">The type of the second component of the tuple.</typeparam>
    public class CALBERELTuple<TComponent1, TComponent2>
    {
        /// <summary>
        /// The value of the first component of the tuple.
        /// </summary>
        public TComponent1 Component1 { get; set; }

        /// <summary>
        /// The value of the second component of the tuple.
        /// </summary>
        public TComponent2 Component2 { get; set; }

        /// <summary>
        /// Create a new tuple instance.
        /// </summary>
        /// <param name="a_component1">The value of Component1 for the tuple.</param>
        /// <param name="a_component2">The value of Component2 for the tuple.</param>
        public CALBERELTuple(TComponent1 a_component1, TComponent2 a_component2)
        {
            // Components are assigned in parameter order, so a_component1 always ends up in
            // Component1. This is a class, so every receiver of one instance shares the same
            // object, and the public setters let any of them change it.
            Component1 = a_component1;
            Component2 = a_component2;
        }
    }

    /// <summary>
    /// Represents a 3-tuple, or triple.
    /// </summary>
    /// <typeparam name="TComponent1">The type of the first component of the tuple.</typeparam>
    /// <typeparam name="TComponent2">The type of the second component of the tuple.</typeparam>
    /// <typeparam name="TComponent3">The type of the third component of the tuple.</typeparam>
    public class CALBERELTuple<TComponent1, TComponent2, TComponent3>
    {
        /// <summary>
        /// The value of the first component of the tuple.
        /// </summary>
        public TComponent1 Component1 { get; set; }

        /// <summary>
        /// The value of the second component of the tuple.
        /// </summary>
        public TComponent2 Component2 { get; set; }

        /// <summary>
        /// The value of the third component of the tuple.
        /// </summary>
        public TComponent3 Component3 { get; set; }

        /// <summary>
        /// Create a new tuple instance.
        /// </summary>
        /// <param name="a_component1">The value of Component1 for the tuple.</param>
        /// <param name="a_component2">The value of Component2 for the tuple.</param>
        /// <param name="a_component3">The value of Component3 for the tuple.</param>
        public CALBERELTuple(TComponent1 a_component1, TComponent2 a_component2, TComponent3 a_component3)
        {
            // Same positional rule as the pair: the n-th constructor argument becomes Component n.
            // No component is checked, so null or default values are stored as given.
            Component1 = a_component1;
            Component2 = a_component2;
            Component3 = a_component3;
        }
    }

    /// <summary>
    /// Represents a 4-tuple, or quadruple.
    /// </summary>
    /// <typeparam name="TComponent1">The type of the first component of the tuple.</typeparam>
    /// <typeparam name="TComponent2">The type of the second component of the tuple.</typeparam>
    /// <typeparam name="TComponent3">The type of the third component of the tuple.</typeparam>
    /// <typeparam name="TComponent4">The type of the fourth component of the tuple.</typeparam>
    public class CALBERELTuple<TComponent1, TComponent2, TComponent3, TComponent4>
    {
        /// <summary>
        /// The value of the first component of the tuple.
        /// </summary>
        public TComponent1 Component1 { get; set; }

        /// <summary>
        /// The value of the second component of the tuple.
        /// </summary>
        public TComponent2 Component2 { get; set; }

        /// <summary>
        /// The value of the third component of the tuple.
        /// </summary>
        public TComponent3 Component3 { get; set; }

        /// <summary>
        /// The value of the fourth component of the tuple.
        /// </summary>
        public TComponent4 Component4 { get; set; }

        /// <summary>
        /// Create a new tuple instance.
        /// </summary>
        /// <param name="a_component1">The value of Component1 for the tuple.</param>
        /// <param name="a_component2">The value of Component2 for the tuple.</param>
        /// <param name="a_component3">The value of Component3 for the tuple.</param>
        /// <param name="a_component4">The value of Component4 for the tuple.</param>
        public CALBERELTuple(TComponent1 a_component1, TComponent2 a_component2, TComponent3 a_component3, TComponent4 a_component4)
        {
            // The four values are stored in declared order. Because the type is a mutable
            // reference type, a handler that changes a component changes it for every other holder
            // of the same instance.
            Component1 = a_component1;
            Component2 = a_component2;
            Component3 = a_component3;
            Component4 = a_component4;
        }
    }
}
