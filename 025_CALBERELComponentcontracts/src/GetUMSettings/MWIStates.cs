namespace CALBEREL.Component.contracts.GetUMSettings
{
	/// <summary>
	/// The indicator target state passed to IControlMWI.In_SetMWI.
	/// </summary>
	public enum MWIStates
	{
		On,
		Off
	}
}
