/*
 * Names four states; INITIAL is 0 and therefore the default value.
 */
using UnityEngine;

public enum State
{
  INITIAL,
  DISPLAY,
  SWITCH,
  REVERSE
}
