/*
 * Reduces touches and the left mouse button to one tracked pointer: started is true only for the
 * Update call in which a press began, holding stays true until the tracked pointer lifts or
 * ClearCurrentHold runs, and position follows the tracked pointer. A new touch or mouse press
 * always takes over from the current one.
 */
using UnityEngine;


namespace Gameplay {
public class GameInput : Singleton<GameInput>{
    /// <summary>
    /// The two sentinels are distinct, so an idle state is never mistaken for a mouse hold.
    /// </summary>
    const int UNUSED_FINGER_ID = -2;
    const int MOUSE_FINGER_ID = -1;

    public bool started{ get { return fingerStarted; } }
    public bool holding{ get { return fingerHold; } }
    public Vector2 position{ get { return lastFingerPosition; }}
	
	Vector2 lastFingerPosition;
	bool fingerStarted = false;
	bool fingerHold = false;
	int lastFingerId = UNUSED_FINGER_ID;

    public void Update()
	{
        fingerStarted = false;
        
        foreach(var touch in Input.touches)
		{
            // When several touches begin in one frame, the last one in Input.touches becomes the
            // tracked finger.
            if (touch.phase == TouchPhase.Began)
            {
                fingerStarted = true;
                fingerHold = true;
                lastFingerId = touch.fingerId;
                lastFingerPosition = touch.position;
            }

            else if(touch.fingerId == lastFingerId)
            {
                if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    ClearCurrentHold();
                }

                else if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
                {
                    lastFingerPosition = touch.position;
                }
            }
		}

        // Checked after the touches, so a mouse press in the same frame takes over from any touch.
        if(Input.GetMouseButtonDown(0))
        {
            fingerStarted = true;
            fingerHold = true;
            lastFingerId = MOUSE_FINGER_ID;
            lastFingerPosition = Input.mousePosition;
        }

        if(Input.GetMouseButton(0))
        {
            if(lastFingerId == MOUSE_FINGER_ID)
                lastFingerPosition = Input.mousePosition;
        }

        if(Input.GetMouseButtonUp(0))
        {
            if (lastFingerId == MOUSE_FINGER_ID)
                ClearCurrentHold();
        }
	}

    public void ClearCurrentHold()
    {
        // Only the hold and the tracked id are cleared; position keeps its last value.
        fingerHold = false;
        lastFingerId = UNUSED_FINGER_ID;
    }
}

}
