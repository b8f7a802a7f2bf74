using System;

namespace CALBEREL.XPhone.Model
{
    public static class XPServices
    {
        private static Func<bool> m_isInDesignModeFunc = null;

        /// <summary>
        /// Gets a <see langword="bool"/> indicating, whether the application is running current in WPF Designer or as Unit-Test.
        /// </summary>
        public static bool IsInDesignMode => m_isInDesignModeFunc?.Invoke() ?? false;

        /// <summary>
        /// Passing null resets the check so it reports false again.
        /// </summary>
        public static void InitIsInDesignMode( Func<bool> a_isInDesignModeFunc )
        {
            m_isInDesignModeFunc = a_isInDesignModeFunc;
        }
    }
}
