// Stand-in for FingerGestures' Gesture base class and GestureRecognitionState.
using UnityEngine;

public enum GestureRecognitionState
{
    Started,
    InProgress,
    Ended
}

public class Gesture
{
    public Vector2 Position { get; set; }
    public GestureRecognitionState State { get; set; }
}
