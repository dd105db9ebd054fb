// Stand-in for the IronSource ads SDK's IronSource class: the integration check is logged.
using UnityEngine;

public class IronSource
{
    private static readonly IronSource agent = new IronSource();

    public static IronSource Agent
    {
        get { return agent; }
    }

    public void validateIntegration()
    {
        Debug.Log("IronSource.Agent.validateIntegration");
    }
}
