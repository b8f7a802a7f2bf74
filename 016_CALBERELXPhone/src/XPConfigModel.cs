/*
 * Holds one shared XPhoneClient; Instance stays null until Init sets it.
 */
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone
{
	public static class XPConfigModel
	{
		public static XPhoneClient Instance { get; private set; }
		public static void Init(XPhoneClient a_model) { Instance = a_model; }
	}
}
