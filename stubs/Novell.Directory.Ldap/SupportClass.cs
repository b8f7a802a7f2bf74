// Stand-in for the Novell LDAP class library (not served): conversions between the signed byte arrays of its
// API and .NET byte arrays and strings (UTF-8, as LDAP strings are).
using System.Text;

public static class SupportClass
{
    public static byte[] ToByteArray(sbyte[] a_values)
    {
        if (a_values == null)
        {
            return null;
        }
        byte[] bytes = new byte[a_values.Length];
        System.Buffer.BlockCopy(a_values, 0, bytes, 0, a_values.Length);
        return bytes;
    }

    public static sbyte[] ToSByteArray(byte[] a_values)
    {
        if (a_values == null)
        {
            return null;
        }
        sbyte[] sbytes = new sbyte[a_values.Length];
        System.Buffer.BlockCopy(a_values, 0, sbytes, 0, a_values.Length);
        return sbytes;
    }

    public static sbyte[] ToSByteArray(string a_value)
    {
        return a_value == null ? null : ToSByteArray(Encoding.UTF8.GetBytes(a_value));
    }
}
