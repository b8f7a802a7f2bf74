/*
 * The observer side, which reports its source, tells whether it is weak and collects clean-up
 * actions.
 */
using System;

namespace CALBEREL.Atlas.Model
{
    public interface IATObservableObserver : IATSmartDisposable
    {
        #region Properties

        bool IsWeak { get; }

        #endregion

        #region Methods

        void AddCleanUpAction(Action a_action);
        object GetSource();

        #endregion
    }
}
