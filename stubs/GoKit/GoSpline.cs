// Stand-in for GoKit's GoSpline: a path through its nodes, followed in straight lines at even speed.
using UnityEngine;

/// <summary>
/// Paths of three or more nodes run through straight segments here, whereas GoKit curves them with
/// a Bezier or Catmull-Rom solver.
/// </summary>
public class GoSpline
{
    private readonly Vector3[] nodes;
    private readonly float[] lengths;
    private readonly float totalLength;

    public GoSpline(Vector3[] nodes)
    {
        this.nodes = (Vector3[])nodes.Clone();
        lengths = new float[this.nodes.Length];
        for (int i = 1; i < this.nodes.Length; i++)
        {
            lengths[i] = Vector3.Distance(this.nodes[i - 1], this.nodes[i]);
            totalLength += lengths[i];
        }
    }

    internal Vector3 GetPoint(float t)
    {
        if (nodes.Length == 1 || totalLength <= 0f)
        {
            return nodes[0];
        }
        float distance = t * totalLength;
        for (int i = 1; i < nodes.Length; i++)
        {
            if (distance <= lengths[i] || i == nodes.Length - 1)
            {
                float k = lengths[i] > 0f ? distance / lengths[i] : 1f;
                return nodes[i - 1] + (nodes[i] - nodes[i - 1]) * k;
            }
            distance -= lengths[i];
        }
        return nodes[nodes.Length - 1];
    }
}
