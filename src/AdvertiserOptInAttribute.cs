/*
 * Declares an empty PropertyAttribute that serves as a marker on serialized fields.
 */
using UnityEngine;

public class AdvertiserOptInAttribute : PropertyAttribute
{
}
