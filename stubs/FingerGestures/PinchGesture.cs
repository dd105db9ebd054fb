// Stand-in for FingerGestures' PinchGesture (sent with the OnPinch message).
public class PinchGesture : Gesture
{
    public float Delta { get; set; }
}
