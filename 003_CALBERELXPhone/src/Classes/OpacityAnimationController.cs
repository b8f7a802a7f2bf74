using System;
using System.Windows;
using System.Windows.Media.Animation;
using CALBEREL.XPhone.Extensions;
using GalaSoft.MvvmLight;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// Singleton that mirrors the shared animatable's opacity into a bindable property.
    /// </summary>
    public sealed class OpacityAnimationController : ObservableObject
    {
        private double m_opacity;

        /// <summary>
        /// Prevents instance creation
        /// </summary>
        private OpacityAnimationController()
        {
            if (s_instance != null)
            {
                throw new Exception("Cannot create singleton instance through reflection");
            }

            // Creating the controller also creates the animatable and starts the pulse. The
            // animatable singleton holds this lambda, so the controller lives as long as it does.
            OpacityControllerAnimatable.Instance.OpacityChangedEvent += a_newValue => Opacity = a_newValue;
        }

        /// <summary>
        /// The instance of our singleton object
        /// </summary>
        public static OpacityAnimationController GetInstance()
        {
            return s_instance ?? (s_instance = new OpacityAnimationController());
        }

        public double Opacity
        {
            get => m_opacity;
            set
            {
                // Only differences below Double.Epsilon are skipped, so each animation tick with a
                // new value raises PropertyChanged.
                if (Math.Abs(m_opacity - value) < Double.Epsilon)
                    return;

                m_opacity = value;
                RaisePropertyChanged(() => Opacity);
            }
        }

        private static OpacityAnimationController s_instance;
    }


    /// <summary>
    /// Helper class to create an Animatable for OpacityAnimation
    /// </summary>
    internal sealed class OpacityControllerAnimatable : Animatable
    {
        /// <summary>
        /// Prevents instance creation
        /// </summary>
        private OpacityControllerAnimatable()
        {
            try
            {
                if (s_instance != null)
                {
                    throw new Exception("Cannot create singleton instance through reflection");
                }

                // With reduced rendering no animation runs and no change callback fires, so the
                // controller's Opacity stays at its initial 0.
                if (RenderEnvironment.IsReducedRendering)
                {
                    return;
                }

                // Fades from 1 to 0.1 in one second and back in another, so one full pulse takes 2
                // s and repeats forever.
                var animation = new DoubleAnimation
                {
                    RepeatBehavior = RepeatBehavior.Forever,
                    AutoReverse = true,
                    From = 1,
                    To = MinOpacity,
                    Duration = new Duration(TimeSpan.FromSeconds(1))
                };

                // animations that are not touched will not be executed, but leave the proeprty
                // in a undefined state. The Animation might be removed by the GC.
                animation.TryFreeze();

                // This runs inside the constructor, before s_instance is assigned. ChangedCallback
                // drops any change raised synchronously here.
                BeginAnimation(m_opacityProperty, animation);
            }
            catch (Exception)
            {
                // running of a machine without dotnet 4.0 will result in a error
            }
        }

        /// <summary>
        /// The static instance, that can be used through-out the application
        /// </summary>
        internal static OpacityControllerAnimatable Instance
        {
            // No locking: the first access creates the instance.
            get { return s_instance ?? (s_instance = new OpacityControllerAnimatable()); }
        }

        // ---------------------------------
        // Implementation of the animatable
        // ---------------------------------
        protected override Freezable CreateInstanceCore()
        {
            // Returns the shared instance instead of a new object.
            return Instance;
        }

        private static OpacityControllerAnimatable s_instance;

        /// <summary>
        /// The default is MinOpacity. The callback fires only when the animated value differs from
        /// it.
        /// </summary>
        private static readonly DependencyProperty m_opacityProperty =
            DependencyProperty.Register("Opacity",
                                        typeof(Double),
                                        typeof(OpacityControllerAnimatable),
                                        new UIPropertyMetadata(MinOpacity, ChangedCallback));

        private const double MinOpacity = 0.1;

        internal event OpacityChangedHandler OpacityChangedEvent;

        private static void ChangedCallback(DependencyObject a_o, DependencyPropertyChangedEventArgs a_e)
        {
            // since we cannot access our property from a member function we have to go back to static methods here.
            var newValue = (Double)a_e.NewValue;

            // The callback is static, so it can only forward through the singleton. Changes before
            // the singleton is assigned are dropped.
            if (s_instance == null)
                return;

            s_instance.OpacityChangedEvent?.Invoke(newValue);
        }

        /// <summary>
        /// delegate definition for our controller, so we can send events form our reduced animatable to the controller
        /// </summary>
        /// <param name="a_opacityNewValue"></param>
        internal delegate void OpacityChangedHandler(double a_opacityNewValue);
    }
}
