/*
 * A transition dialog that also carries one picked value and the list of unpicked values, as
 * strings.
 */
using System.Collections.Generic;
using UnityEngine;

public class PickRewardTransitionDialog : TransitionDialog
{
    public string PickedValue { get; set; }
    public List<string> UnpickedValue { get; set; }
}
