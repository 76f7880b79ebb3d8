/*
 * Passes byte arrays to static compress and uncompress methods of a Java class through Unity's
 * Android bridge, returning the Java result; each call opens and disposes its own class handle.
 */
using UnityEngine;

public class GZipUtilPlugin
{
    public static byte[] Compress(byte[] data)
    {
        using (AndroidJavaClass javaClass = new AndroidJavaClass("com.tkyaji.gziputil.GZipUtil"))
        {
            return javaClass.CallStatic<byte[]>("compress", data);
        }
    }

    public static byte[] Uncompress(byte[] data)
    {
        using (AndroidJavaClass javaClass = new AndroidJavaClass("com.tkyaji.gziputil.GZipUtil"))
        {
            return javaClass.CallStatic<byte[]>("uncompress", data);
        }
    }
}
