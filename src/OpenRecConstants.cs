/*
 * Defines two public string constants, OPENREC_MIN and OPENREC_MAX, and nothing else.
 */
using UnityEngine;

public class OpenRecConstants
{
	public const string OPENREC_MIN = "min";
	public const string OPENREC_MAX = "max";
}
