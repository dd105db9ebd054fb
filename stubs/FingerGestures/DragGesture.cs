// Stand-in for FingerGestures' DragGesture (sent with the OnDrag message).
using UnityEngine;

public class DragGesture : Gesture
{
    public Vector2 DeltaMove { get; set; }
}
