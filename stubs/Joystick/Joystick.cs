// Stand-in for the Joystick Pack's Joystick and VariableJoystick (on-screen stick), written for this project. Nothing is drawn and no touch is read:
// the host holds the stick by setting the internal instance field `Held` on the joystick(s) in the scene (`stick X Y`; `stick 0 0` = Vector2.zero lets go),
// and Direction reads it. The host also keeps Input.FingerDown on while held, as the game checks Input.anyKey.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    // The direction the finger holds this stick in; zero when let go.
    internal Vector2 Held;

    public Vector2 Direction
    {
        get { return Held; }
    }
}

public class VariableJoystick : Joystick
{
}
