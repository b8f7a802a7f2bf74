using System;


namespace CALBEREL.GUI.Windows.EMail
{
    // пространство имён
    using global::CALBEREL.GUI.Windows.COM;

    /// <summary>
    /// Возможные типы почтовых клиентов.
    /// </summary>
    [Flags]
    public enum EMailClientTypes
    {
        /// <summary>
        /// Клиент недоступен.
        /// </summary>
        None = 0,

        /// <summary>
        /// Клиент Notes.
        /// </summary>
        Notes = 1,

        /// <summary>
        /// Клиент Microsoft Outlook.
        /// </summary>
        Outlook = 2
    }
}
