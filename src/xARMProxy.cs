/*
 * An empty MonoBehaviour whose attribute also runs it in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class xARMProxy : MonoBehaviour 
{
}
