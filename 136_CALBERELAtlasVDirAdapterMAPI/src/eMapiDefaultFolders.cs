namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
    /// <summary/>
    public enum eMapiDefaultFolders
    {
        /// <summary/>
        None = 0,
        /// <summary/>
        // the appointments folder of the current user
        Appointments,
        /// <summary/>
        // the Contacts folder of the current user
        Contacts,
        /// <summary/>
        // the journal folder of the current user
        Journal,
        /// <summary/>
        // the Notes folder of the current user
        Notes,
        /// <summary/>
        // Max index is Notes
        Max = Notes
    }
}
