namespace CALBEREL.Atlas.CallCenter
{
    /// <summary>
    /// Static helper class to get resource strings
    /// </summary>
    
	public static class StringHelper
    {
        /// <summary>
        /// Returns resource string for error message if an agent does not have any device line configured
        /// </summary>
		public static Resource.ATResourceString AgentHasNoAnyDeviceLineResourceString
		{
			 // A new resource-string object is returned on every read, so the text is resolved for
			 // the current language when it is used, not when it is fetched.
			 get {return ResX.Ids_AgentNoAnyDeviceExceptionObj;}
		}

    }
}
