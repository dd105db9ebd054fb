// Stand-in for FingerGestures' DragRecognizer component (the game only holds a reference to it).
using UnityEngine;

public class DragRecognizer : MonoBehaviour
{
}
