/*
 * Exposes the inherited Android-backed GZip compress and uncompress calls unchanged.
 */
using UnityEngine;

public class GZipUtil : GZipUtilPlugin
{
}
