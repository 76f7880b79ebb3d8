/*
 * PropertyAttribute holding one text string, fixed once construction sets it.
 */
using UnityEngine;

public class TooltipAttribute : PropertyAttribute
{
    public readonly string text;

    public TooltipAttribute(string text)
    {
        this.text = text;
    }
}
