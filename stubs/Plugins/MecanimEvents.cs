// Stand-in for the MecanimEvents script: MecanimEvents, which reports when an Animator enters or leaves the states
// registered with it. The registrations are kept; the stand-in Animator plays no states, so no event is sent.
using System.Collections.Generic;
using UnityEngine;

public class MecanimEvents : MonoBehaviour
{
    private readonly List<string> m_States = new List<string>();

    public Animator animator { get; set; }

    public void AddStateForEvents(string stateName)
    {
        if (!m_States.Contains(stateName))
        {
            m_States.Add(stateName);
        }
    }
}
