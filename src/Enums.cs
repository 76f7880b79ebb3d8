using UnityEngine;
using UnityEngine.UI;

public class Enums
{
}
