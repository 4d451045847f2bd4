/*
 * Empty component with no behavior of its own.
 */
using UnityEngine;

public class HelpDialog : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {

    }
}
