// Stand-in for FingerGestures' TapGesture (sent with the OnTap message).
public class TapGesture : Gesture
{
}
