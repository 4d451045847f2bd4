// Stand-in for Unity (the engine's input state, not part of Unity's API): what the host fed in
// (StandIns.Player.TouchDown/TouchMove/TouchUp/PressKey), turned into one frame's touch, mouse
// button 0 and keys: a touch begins on the frame after TouchDown, moves while held, ends on the
// frame after TouchUp; a key is down for exactly one frame.
using System.Collections.Generic;
using UnityEngine;

namespace StandIns
{
    internal sealed class InputState
    {
        internal Touch[] touches = new Touch[0];
        internal bool touching;
        internal bool held;
        internal TouchPhase phase;
        internal Vector3 position;
        internal HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        bool pendingDown;
        bool pendingUp;
        Vector2 target;

        internal void Down(float x, float y)
        {
            pendingDown = true;
            target = new Vector2(x, y);
        }

        internal void Move(float x, float y)
        {
            target = new Vector2(x, y);
        }

        internal void Up()
        {
            pendingUp = true;
        }

        internal void Key(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        internal void BeginFrame()
        {
            keysDown = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            touching = false;
            if (pendingDown && !held)
            {
                pendingDown = false;
                held = true;
                touching = true;
                phase = TouchPhase.Began;
            }
            else if (held && pendingUp)
            {
                pendingUp = false;
                held = false;
                touching = true;
                phase = TouchPhase.Ended;
            }
            else if (held)
            {
                touching = true;
                phase = TouchPhase.Moved;
            }
            else
            {
                pendingUp = false;
            }
            if (touching)
            {
                position = new Vector3(target.x, target.y, 0);
                touches = new[] { new Touch { m_phase = phase, m_position = target } };
            }
            else
            {
                touches = new Touch[0];
            }
        }
    }
}
