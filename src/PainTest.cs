/*
 * Declares an empty MonoBehaviour component that adds no behaviour when attached.
 */
using UnityEngine;

public class PainTest : MonoBehaviour
{
	
}
