/*
 * iOS subclass that adds nothing, so all the base hooks stay as no-ops.
 */
using UnityEngine;

public class FacebookBehaviourIos : FacebookBehaviour
{
}
