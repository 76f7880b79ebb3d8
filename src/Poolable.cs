/*
 * Abstract MonoBehaviour base whose subclasses each implement Remove.
 */
using UnityEngine;

public abstract class Poolable : MonoBehaviour
{
    public abstract void Remove();
}
