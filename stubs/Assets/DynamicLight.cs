// Stand-in for the 2D DDL asset's DynamicLight (not its code): the type only; the scripts keep a field of it.
using UnityEngine;

public class DynamicLight : MonoBehaviour
{
}
