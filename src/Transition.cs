/*
 * Pairs a transition type string with its link, both set by the constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public struct Transition
{
    public string Type;

    public string Link;

    public Transition(string type, string link)
    {
        Type = type;
        Link = link;
    }
}
